/*
 * Blue map pin for a fuel site on a route, optionally tied to the cluster pin that contains it.
 * When a URL is given, the factory uses FFImageLoading to load that image as a PNG stream. With no
 * URL, or on any error, it returns the pin without a custom image.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading;
using Garvanex.Mobile.Controls.CustomUnifiedMaps.Annotations;
using Garvanex.Mobile.Infrastructure.Extensions;
using Garvanex.Mobile.Models.FuelSites;
using Xamarin.Forms;

namespace Garvanex.Mobile.Controls.Pins
{
    public class FuelSiteWaypointPin : MapPin, IFuelSitePin
    {
        public FuelSite FuelSite { get; }
        public ClusteredFuelSitePin Cluster { get; }

        public FuelSiteWaypointPin(FuelSite fuelSite, ClusteredFuelSitePin cluster = null)
        {
            Id = fuelSite.Id;
            Color = Color.Blue;
            Location = new CustomUnifiedMaps.Position(fuelSite.Latitude, fuelSite.Longitude);
            Draggable = false;
            Cluster = cluster;

            FuelSite = fuelSite;

            // An attached cluster is moved onto this site's location, so the cluster pin and the
            // waypoint pin sit at the same spot.
            if (Cluster != null)
            {
                Cluster.Location = Location;
            }
        }

        public static async Task<FuelSiteWaypointPin> GenerateFuelSitePinAsync(FuelSite fuelSite,
            ClusteredFuelSitePin cluster = null, string pinUrl = null)
        {
            // A null URL skips the download entirely.
            if (pinUrl == null)
            {
                return new FuelSiteWaypointPin(fuelSite, cluster);
            }

            try
            {
                var stream = await FFImageLoading.ImageService.Instance.LoadUrl(pinUrl).AsPNGStreamAsync();
                return new FuelSiteWaypointPin(fuelSite, cluster)
                {
                    Image = ImageSource.FromStream(() => stream)
                };
            }
            catch (Exception)
            {
                return new FuelSiteWaypointPin(fuelSite, cluster);
            }
        }
    }
}
