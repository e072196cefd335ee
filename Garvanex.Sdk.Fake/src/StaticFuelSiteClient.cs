/*
 * Serves a fixed list of fuel sites from the in-memory Context.PetrolStations after a five-second
 * delay, turning each station record into the SDK's projection shapes (position, pole sign,
 * address, services and product ids). The fixed data is treated as one page: the first request
 * gets every station and any later page gets an empty response. The productId and tier arrays play
 * no part in the result.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Garvanex.Sdk.FuelSites;
using Garvanex.Sdk.FuelSites.List;
using Garvanex.Sdk.Images;
using Garvanex.Sdk.Route;

namespace Garvanex.Sdk.Fake
{
    public class StaticFuelSiteClient : IFuelSitesClient
    {
        public async Task<ListFuelSitesResponse> ListAsync(
            ListFuelSitesRequest request,
            string[] productId,
            string[] tier,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // The five-second wait imitates a slow backend, so callers can exercise loading
            // states; a cancelled token ends it.
            await Task.Delay(5000, cancellationToken);

            // A positive Skip means a later page; because the first page already held every
            // station, an empty response ends paging, e.g. Skip 0 returns all stations and Skip 20
            // returns nothing.
            if (request.Skip > 0)
            {
                return new ListFuelSitesResponse();
            }

            // TotalCount counts every station, which matches the unpaged Sites list, so a caller
            // comparing loaded items to the total stops after one page.
            return new ListFuelSitesResponse
            {
                Sites = Context.PetrolStations.Select(x => new FuelSiteProjection
                {
                    Id = x.Id,
                    Position = new LatLng(x.Latitude, x.Longitude),
                    PoleSign = new PoleSignImageProjection { ImageUrl = x.PoleSign.ImageUrl },
                    Name = x.Name,
                    Address = new AddressProjection
                    {
                        Line1 = x.Line1,
                        Line2 = x.Line2,
                        Town = x.Town,
                        County = x.County,
                        Postcode = x.Postcode
                    },
                    Services = new ServicesProjection
                    {
                        HgvFriendly = x.HGVFriendly,
                        HasCCSDCConnectors = x.HasCCSDCConnectors,
                        HasType1Connectors = x.HasType1Connectors,
                        HasType2ACConnectors = x.HasType2ACConnectors,
                        HasCHAdeMODCConnectors = x.HasCHAdeMODCConnectors,
                        SlowChargePoints = x.SlowChargePoints,
                        RapidChargePoints = x.RapidChargePoints,
                        FastChargePoints = x.FastChargePoints,
                        UltraRapidChargePoints = x.UltraRapidChargePoints
                    },
                    ProductIds = x.Products.Select(y => new ProductIdsProjection
                    {
                        Id = y.Id
                    }).ToList(),
                    Open24Hours = x.Open24Hours
                }),
                TotalCount = Context.PetrolStations.Count()
            };
        }
    }
}
