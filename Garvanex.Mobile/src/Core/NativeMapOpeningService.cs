/*
 * Builds a Google Maps driving-directions url and has Xamarin.Forms open it; both methods return a
 * completed task at once, as nothing is awaited.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Garvanex.Sdk.Route;
using Xamarin.Forms;

namespace Garvanex.Mobile.Core
{
    /// <summary>
    /// Opens the phone's maps app through a maps directions link, which the phone hands to its maps
    /// app.
    /// </summary>
    public class NativeMapOpeningService : INativeMapOpeningService
    {
        private const string DirectionsUrl = "https://www.google.com/maps/dir/?api=1&travelmode=driving";

        public Task OpenRouteAsync(LatLng start, LatLng end, List<LatLng> waypoints = null)
        {
            // Example: start 51.5,-0.1 and end 52,-1 add "&origin=51.5,-0.1&destination=52,-1" to
            // the base url.
            var url = $"{DirectionsUrl}&origin={Format(start)}&destination={Format(end)}";
            if (waypoints != null && waypoints.Any())
            {
                // Waypoints are joined in list order with %7C, the encoded pipe; a null or empty
                // list leaves the parameter out.
                url += "&waypoints=" + string.Join("%7C", waypoints.Select(Format));
            }

            Device.OpenUri(new Uri(url));
            return Task.CompletedTask;
        }

        public Task OpenMapsDirectionsToFuelSiteAsync(LatLng fuelSite)
        {
            // No origin is sent, so the start point is left to the maps service.
            Device.OpenUri(new Uri($"{DirectionsUrl}&destination={Format(fuelSite)}"));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Invariant culture keeps a dot as decimal point, since a comma would clash with the comma
        /// between the two numbers.
        /// </summary>
        private static string Format(LatLng position)
            => string.Format(CultureInfo.InvariantCulture, "{0},{1}", position.Latitude, position.Longitude);
    }
}
