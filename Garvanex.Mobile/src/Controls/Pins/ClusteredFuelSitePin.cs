/*
 * Builds one map pin that stands for a group of fuel sites. The constructor places it at the mean
 * of the sites' coordinates with the default station marker. The async factory then swaps in a
 * cluster image chosen by group size and resolves it to a local file through the pin image cache.
 * Any failure while choosing or fetching the image keeps the default marker.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Garvanex.Mobile.Controls.CustomUnifiedMaps.Annotations;
using Garvanex.Mobile.Core.Services;
using Garvanex.Mobile.Models.FuelSites;
using System.Linq;
using System.Collections.ObjectModel;
using Garvanex.Sdk.Images;
using Garvanex.Sdk.Route;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garvanex.Mobile.Controls.Pins
{
    public class ClusteredFuelSitePin : MapPin
    {
        public ObservableCollection<FuelSite> FuelSites { get; private set; }

        public ClusteredFuelSitePin(List<FuelSite> pins)
        {
            FuelSites = new ObservableCollection<FuelSite>(pins);
            // The Id joins each site Id with commas, e.g. "a,b,c"; Aggregate with no seed throws
            // on an empty list, so at least one site is required.
            Id = pins.Select(x => x.Id).Aggregate((a, b) => $"{a},{b}");
            var centroid = ComputeCentroid(pins.Select(x => new LatLng(x.Latitude, x.Longitude)).ToList());
            Location = new CustomUnifiedMaps.Position(centroid.Latitude, centroid.Longitude);
            Draggable = false;
            Image = ImageSource.FromFile("petrolStationMarker.png");
            Anchor = new Point(0.5, 1);
        }

        public static async Task<ClusteredFuelSitePin> GenerateFuelSitePinAsync(List<FuelSite> pins, IPinImageCache imageCache, FindImagesResponse images)
        {
            var count = pins.Count;
            var returnVal = new ClusteredFuelSitePin(pins);

            // Single sites and a missing image set keep the default marker.
            if (count >= 2 && images != null)
            {
                try
                {
                    var clusters = images.Clusters.ToList();
                    // Groups of nine or more use the image with the highest cluster Id. Smaller
                    // groups need an Id equal to the count, e.g. five sites use Id 5, and First
                    // throws into the catch when none matches.
                    if (count >= 9)
                    {
                        var projection = clusters.OrderByDescending(x => x.Id).First();
                        returnVal.Image = await imageCache.GetFilePathForUriAsync(DetermineImageUrl(projection));
                    }
                    else
                    {
                        var projection = clusters.First(x => x.Id == count);
                        returnVal.Image = await imageCache.GetFilePathForUriAsync(DetermineImageUrl(projection));
                    }
                }
                catch (Exception)
                {
                    return returnVal;
                }
            }

            return returnVal;
        }

        private static string DetermineImageUrl(ClusterImageProjection projection)
        {
            var density = DeviceDisplay.MainDisplayInfo.Density;
            // On iOS, or at a density above 2, the Two URL is used, elsewhere the One URL;
            // ImageUrl is used when the chosen URL is null.
            return (Device.RuntimePlatform == Device.iOS || density > 2 ? projection?.Two : projection.One) ??
                   projection?.ImageUrl;
        }

        private LatLng ComputeCentroid(List<LatLng> points)
        {
            var pointCount = points.Count;
            // Dividing each coordinate before summing gives the plain mean, e.g. latitudes 10 and
            // 20 give 5 + 10 = 15.
            var lat = points.Sum(x => x.Latitude / pointCount);
            var lng = points.Sum(x => x.Longitude / pointCount);
            return new LatLng(lat, lng);
        }
    }
}
