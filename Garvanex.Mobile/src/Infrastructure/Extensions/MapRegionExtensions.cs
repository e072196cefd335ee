/*
 * Haversine distances on a sphere of radius 6371 km, used to turn a region into the distance from
 * its centre to its north-west corner.
 */
using System;
using Garvanex.Mobile.Controls.CustomUnifiedMaps;
using MapExtensions = Garvanex.Mobile.Controls.CustomUnifiedMaps.Extensions;

namespace Garvanex.Mobile.Infrastructure.Extensions
{
    public static class MapRegionExtensions
    {
        private const double EarthRadiusKilometres = 6371.0;

        /// <summary>Kilometres from the centre of the region to its corners.</summary>
        public static double ToRadiusOfBoundingBox(this MapRegion region)
            => DistanceTo(region.Center.Latitude, region.Center.Longitude, region.TopLeft.Latitude, region.TopLeft.Longitude, 'K');

        /// <summary>Great-circle distance between two points: kilometres for unit 'K', else miles.</summary>
        public static double DistanceTo(double lat1, double lng1, double lat2, double lng2, char unit)
        {
            var dLat = MapExtensions.ToRadians(lat2 - lat1);
            var dLng = MapExtensions.ToRadians(lng2 - lng1);
            // Example: two equator points one degree of longitude apart give a ≈ 0.0000762 and a
            // distance of about 111.19 km.
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                    Math.Cos(MapExtensions.ToRadians(lat1)) * Math.Cos(MapExtensions.ToRadians(lat2)) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            // Math.Min(1, ...) stops rounding from pushing the root above 1, where Asin would give
            // NaN.
            var kilometres = 2 * EarthRadiusKilometres * Math.Asin(Math.Min(1, Math.Sqrt(a)));
            // Any unit other than 'K' gives miles, at 1.609344 km each, so 16.09344 km becomes 10.
            return unit == 'K' ? kilometres : kilometres / 1.609344;
        }
    }
}
