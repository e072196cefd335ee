/*
 * Persists the fuel site filter as indented JSON in the Xamarin.Forms application properties,
 * using the property name as the key, and reads it back tolerantly. Reading returns the default
 * value, which is null for a class, when there is no running app, no entry, an entry that is
 * neither T nor a string, or a parse error.
 */
using System;
using Garvanex.Mobile.ViewModels.Shared;
using Newtonsoft.Json;

namespace Garvanex.Mobile
{
    public static class AppSettings
    {
        public static FuelSiteFilter FuelSiteFilter
        {
            get => DeserialiseIfPossible<FuelSiteFilter>(nameof(FuelSiteFilter));
            set => Serialise(nameof(FuelSiteFilter), value);
        }

        /// <summary>
        /// Overwrites any earlier value under the key, and Application.Current must not be null
        /// here.
        /// </summary>
        public static void Serialise<T>(string key, T data)
            => Xamarin.Forms.Application.Current.Properties[key] = JsonConvert.SerializeObject(data, Formatting.Indented);

        private static T DeserialiseIfPossible<T>(string propertyName) where T : new()
        {
            try
            {
                if (Xamarin.Forms.Application.Current == null ||
                    Xamarin.Forms.Application.Current.Properties == null ||
                    !Xamarin.Forms.Application.Current.Properties.ContainsKey(propertyName))
                    return default(T);

                var value = Xamarin.Forms.Application.Current.Properties[propertyName];
                // An entry already held as T in memory is returned without parsing.
                if (value is T)
                    return (T)value;

                return value is String ? JsonConvert.DeserializeObject<T>(value as string) : default(T);
            }
            catch (Exception) { return default(T); }
        }
    }
}
