/*
 * Counts two fuel sites as equal when they are close relative to the size of the map region, so
 * grouping by it gathers nearby sites.
 */
using System.Collections.Generic;
using Garvanex.Mobile.Controls.CustomUnifiedMaps;
using Garvanex.Mobile.Infrastructure.Extensions;
using Garvanex.Mobile.Models.FuelSites;
using Xamarin.Forms;

namespace Garvanex.Mobile.Core.Services
{
    public class FuelSiteProximityComparer : IEqualityComparer<FuelSite>
    {
        private readonly double coefficient;
        private readonly MapRegion region;
        private readonly double mapRegionRadius;

        public FuelSiteProximityComparer(MapRegion region)
        {
            this.region = region;
            mapRegionRadius = region.ToRadiusOfBoundingBox();
            coefficient = Device.RuntimePlatform == Device.Android ? 0.08 : 0.1;
        }

        public bool Equals(FuelSite x, FuelSite y)
        {
            if (x == null || y == null)
            {
                return false;
            }

            var distance = MapRegionExtensions.DistanceTo(
                x.Latitude,
                x.Longitude,
                y.Latitude,
                y.Longitude,
                'K');

            // With a radius of 50, sites less than 5 apart are equal off Android (0.1) and less
            // than 4 apart on Android (0.08).
            return (distance / mapRegionRadius) < coefficient;
        }

        public int GetHashCode(FuelSite obj)
        {
            // A constant hash sends every pair to Equals, so proximity alone decides grouping.
            return 0;
        }
    }
}
