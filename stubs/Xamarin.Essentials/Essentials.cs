// Stand-in for Xamarin.Essentials' FileSystem and DeviceDisplay, the members the app calls.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>A folder on this machine: GARVANEX_CACHE_DIR, else garvanex-cache in the temp folder.</summary>
        public static string CacheDirectory
            => Environment.GetEnvironmentVariable("GARVANEX_CACHE_DIR") ?? Path.Combine(Path.GetTempPath(), "garvanex-cache");
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double density) => Density = density;

        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>The screen of the phone this stands for; a caller may set another.</summary>
        public static DisplayInfo MainDisplayInfo { get; set; } = new DisplayInfo(2);
    }
}
