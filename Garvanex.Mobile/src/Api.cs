/*
 * Holds build-wide configuration as mutable static fields and offers checks that compare the
 * selected environment name with three known names. Feature flags are kept as text, so each check
 * either matches exact text or hands the raw string back.
 */
namespace Garvanex.Mobile
{
    public static class Api
    {
        public const string Allstar = "allstar";
        public const string Keyfuels = "keyfuels";
        public const string TFCC = "fuelcards";

        /// <summary>
        /// With this default the name equals TFCC, so IsTFCC returns true while IsAllstar and
        /// IsKeyfuels return false.
        /// </summary>
        public static string EnvironmentName = "fuelcards";
        public static string ApiKey = "YOUR_API_KEY";
        public static string ApiUrl = "https://api.fuelsites.example/";


        public static string AppCenterSecret = "YOUR_APP_CENTER_SECRET";
        public static string SetHGVFriendlyDefaultValue = "false";
        public static string FeatureIsEVEnabled = "true";

        public static string DefaultPin = "https://images.fuelsites.example/polesigns/allstar_default.png";

        public static bool IsAllstar()
        {
            return EnvironmentName == Api.Allstar;
        }

        public static bool IsKeyfuels()
        {
            return EnvironmentName == Api.Keyfuels;
        }

        public static bool IsTFCC()
        {
            return EnvironmentName == Api.TFCC;
        }

        public static bool IsKeyfuel => IsKeyfuels();

        public static bool IsHGVFriendlyDefaultValue()
        {
            // Ordinal, case-sensitive match, so "True" or "TRUE" yields false.
            return SetHGVFriendlyDefaultValue == "true";
        }

        public static string IsFeatureIsEvEnabled()
        {
            return FeatureIsEVEnabled;
        }
    }
}
