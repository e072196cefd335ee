/*
 * Returns the route as a sequence of points together with the fuel sites returned for it; either
 * is null if the JSON omits it.
 */
using Garvanex.Sdk.FuelSites.List;
using System.Collections.Generic;

namespace Garvanex.Sdk.Route
{
    public class FindRouteDirectionsResponse
    {
        public IReadOnlyCollection<LatLng> Points { get; set; }
        public IEnumerable<FuelSiteProjection> Sites { get; set; }
    }
}
