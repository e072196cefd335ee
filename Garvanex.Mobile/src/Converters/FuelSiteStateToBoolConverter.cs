/*
 * Compares a bound FuelSiteButton.FuelSiteState with the state given as the converter parameter
 * and returns true only when they are equal. A value or parameter of any other type, including
 * null, returns false.
 */
using Garvanex.Mobile.Controls;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Garvanex.Mobile.Converters
{
	public class FuelSiteStateToBoolConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			FuelSiteButton.FuelSiteState myState;
			if (value is FuelSiteButton.FuelSiteState)
				myState = (FuelSiteButton.FuelSiteState)value;
			else
				return false;

			FuelSiteButton.FuelSiteState expectedState;
			if (parameter is FuelSiteButton.FuelSiteState)
				expectedState = (FuelSiteButton.FuelSiteState)parameter;
			else
				return false;

			return myState == expectedState;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only source-to-target conversion is supported, so ConvertBack throws.
			throw new NotImplementedException();
		}
	}
}
