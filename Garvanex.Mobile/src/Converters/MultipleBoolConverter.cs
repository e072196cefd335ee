/*
 * Combines several bound values into one bool. The parameter chooses the operator, and And is used
 * whenever the parameter is not a MultipleBoolOperator.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Garvanex.Mobile.Converters
{
	public class MultipleBoolConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			var executionType = parameter is MultipleBoolOperator ? (MultipleBoolOperator)parameter : MultipleBoolOperator.And;
			// Values that aren't bools are dropped. For example, {true, "x", false} gives false
			// under And and true under Or.
			var boolValues = values.Where(x => x is bool).Cast<bool>().ToList();

			// And needs at least one bool and all of them true. As a result, when no bools remain,
			// both And and Or give false.
			return executionType == MultipleBoolOperator.And
				? boolValues.Any() && boolValues.All(boolsAreTrue => boolsAreTrue)
				: boolValues.Any(x => x == true);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		public enum MultipleBoolOperator
		{
			And,
			Or
		}
	}
}
