/*
 * Opens a route between two coordinates with optional waypoints, null by default, or directions to
 * one fuel site.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Garvanex.Sdk.Route;

namespace Garvanex.Mobile.Core
{
    public interface INativeMapOpeningService
    {
        Task OpenRouteAsync(LatLng start, LatLng end, List<LatLng> waypoints = null);
        Task OpenMapsDirectionsToFuelSiteAsync(LatLng fuelSite);
    }
}
