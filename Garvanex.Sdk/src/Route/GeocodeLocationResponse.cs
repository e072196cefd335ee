/*
 * Holds the single position found for a location name; a missing Position deserialises as (0,0).
 */
using Garvanex.Sdk.FuelSites.List;

namespace Garvanex.Sdk.Route
{
    public class GeocodeLocationResponse
    {
        public LatLng Position { get; set; }
    }
}
