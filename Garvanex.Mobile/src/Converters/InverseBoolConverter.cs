using System;
using System.Globalization;
using Xamarin.Forms;

namespace Garvanex.Mobile.Converters
{
	public class InverseBoolConverter : IValueConverter
	{
		/// <summary>
		/// True for false and false for true; a value that is not a bool counts as false.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(value is bool b && b);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Convert(value, targetType, parameter, culture);
		}
	}
}
