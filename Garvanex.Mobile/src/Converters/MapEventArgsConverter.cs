/*
 * Unwraps map event arguments to their Value so the receiver gets the annotation or position
 * itself rather than the wrapper. Only MapEventArgs<IMapAnnotation> and MapEventArgs<Position> are
 * recognized, and anything else, including null, converts to null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Garvanex.Mobile.Controls.CustomUnifiedMaps.Common;
using Garvanex.Mobile.Controls.CustomUnifiedMaps.Annotations;
using Garvanex.Mobile.Controls.CustomUnifiedMaps;

namespace Garvanex.Mobile.Converters
{
	public class MapEventArgsConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is MapEventArgs<IMapAnnotation>)
				return ((MapEventArgs<IMapAnnotation>)value).Value;
			else if (value is MapEventArgs<Position>)
				return ((MapEventArgs<Position>)value).Value;
			else
				return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way converter; ConvertBack throws.
			throw new NotImplementedException();
		}
	}
}
