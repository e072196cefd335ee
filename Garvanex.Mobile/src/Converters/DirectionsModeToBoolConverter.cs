/*
 * Binding converter that returns true only when the bound value and the converter parameter are
 * both FuelSiteDirectionsMode values and are equal. Any other value or parameter type, including
 * null, returns false, so the result is always a bool.
 */
using Garvanex.Mobile.ViewModels;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Garvanex.Mobile.Converters
{
	public class DirectionsModeToBoolConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			ShowStationsPageViewModel.FuelSiteDirectionsMode myState;
			if (value is ShowStationsPageViewModel.FuelSiteDirectionsMode)
				myState = (ShowStationsPageViewModel.FuelSiteDirectionsMode)value;
			else
				return false;

			ShowStationsPageViewModel.FuelSiteDirectionsMode expectedState;
			if (parameter is ShowStationsPageViewModel.FuelSiteDirectionsMode)
				expectedState = (ShowStationsPageViewModel.FuelSiteDirectionsMode)parameter;
			else
				return false;

			return myState == expectedState;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way only: a binding that writes from target back to source throws here.
			throw new NotImplementedException();
		}
	}
}
