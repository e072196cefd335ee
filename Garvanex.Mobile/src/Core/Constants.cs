/*
 * Holds app-wide constant values; at present one display text string.
 */
namespace Garvanex.Mobile.Core
{
    public static class Constants
    {
        public const string CurrentLocationText = "Current Location";
    }
}
