using System.Linq;
using Garvanex.Mobile.Models.FuelSites;
using Garvanex.Sdk.FuelSites.List;

namespace Garvanex.Mobile.Infrastructure.Extensions
{
    public static class FuelSiteProjectionExtensions
    {
        /// <summary>The app's site for a site of the API; the pole sign is its 1x image, else its plain url.</summary>
        public static FuelSite ToMobileFuelSite(this FuelSiteProjection site)
            => new FuelSite(
                site.Id,
                site.Position.Latitude,
                site.Position.Longitude,
                site.Name,
                new Address(site.Address.Line1, site.Address.Line2, site.Address.Town, site.Address.Postcode),
                site.Open24Hours,
                site.Services,
                site.ProductIds?.Select(x => x.Id).ToList(),
                site.PoleSign?.One ?? site.PoleSign?.ImageUrl,
                site.Tier);
    }
}
