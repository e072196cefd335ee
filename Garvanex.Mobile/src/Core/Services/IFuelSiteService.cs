/*
 * Fetches fuel sites within a radius of a coordinate, narrowed by a filter and paged with skip and
 * take; the cancellation token defaults to none.
 */
using System.Threading;
using System.Threading.Tasks;
using Garvanex.Mobile.ViewModels.Shared;
using Garvanex.Sdk.FuelSites.List;
using Garvanex.Sdk.Route;

namespace Garvanex.Mobile.Core.Services
{
    public interface IFuelSiteService
    {
        Task<ListFuelSitesResponse> GetFuelSitesAroundLocationAsync(LatLng location, FuelSiteFilter filter, double radius, int skip, int take, CancellationToken cts = default(CancellationToken));
    }
}
