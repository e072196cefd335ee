/*
 * Converts an array of bound values into one value of the requested target type, given an optional
 * parameter and culture.
 */
using System;
using System.Globalization;

namespace Garvanex.Mobile.Converters.MultibindingExtension
{
    [Obsolete("This interface is obsolete. Use the Xamarin.Forms IMultiValueConverter instead.")]
    public interface IMultiValueConverter
    {
        object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);
    }
}
