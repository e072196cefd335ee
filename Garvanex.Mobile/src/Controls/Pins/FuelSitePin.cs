/*
 * Map pin for a single fuel site, placed at the site's coordinates and anchored at its bottom
 * centre. The async factory tries to show the site's pole sign image through the pin image cache
 * and keeps the default station marker if that fails.
 */
using System;
using System.Threading.Tasks;
using Garvanex.Mobile.Controls.CustomUnifiedMaps.Annotations;
using Garvanex.Mobile.Core.Services;
using Garvanex.Mobile.Infrastructure.Extensions;
using Garvanex.Mobile.Models.FuelSites;
using Xamarin.Forms;

namespace Garvanex.Mobile.Controls.Pins
{
    public class FuelSitePin : MapPin, IFuelSitePin
    {
        public FuelSite FuelSite { get; }

        public FuelSitePin(FuelSite fuelSite)
        {
            Id = fuelSite.Id;
            Location = new CustomUnifiedMaps.Position(fuelSite.Latitude, fuelSite.Longitude);
            Draggable = false;

            FuelSite = fuelSite;
            Image = ImageSource.FromFile("petrolStationMarker.png");
            Anchor = new Point(0.5, 1);
        }

        public static async Task<FuelSitePin> GenerateFuelSitePinAsync(FuelSite fuelSite, IPinImageCache imageCache)
        {
            try
            {
                var image = await imageCache.GetFilePathForUriAsync(fuelSite.PoleSignImageUrl);
                return new FuelSitePin(fuelSite)
                {
                    Image = image
                };
            }
            catch (Exception)
            {
                // Any exception from the cache falls back to the default marker, so the pin is
                // still created.
                return new FuelSitePin(fuelSite);
            }
        }
    }
}
