/*
 * A binding converter that gives true for a null value and false for anything else.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Garvanex.Mobile.Converters
{
	public class IsNullConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value == null;
		}

		/// <summary>
		/// One-way only, so bind in OneWay mode.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A two-way binding with this converter throws when the target writes back.
			throw new NotImplementedException();
		}
	}
}
