/*
 * Declares the HTTP GET that lists fuel sites. The Refit client class in the implementation file
 * sends it and returns a ListFuelSitesResponse.
 */
using Garvanex.Sdk.FuelSites.List;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace Garvanex.Sdk.FuelSites
{
    public interface IFuelSitesClient
    {
        /// <summary>
        /// The request object's properties become query parameters. Each productId and tier element
        /// is sent under its own repeated key, so productId {"a","b"} gives
        /// productId=a&amp;productId=b.
        /// </summary>
        [Get("/sites/list")]
        Task<ListFuelSitesResponse> ListAsync(
            [Query] ListFuelSitesRequest request,
            [Query(CollectionFormat.Multi)] string[] productId,
            [Query(CollectionFormat.Multi)] string[] tier,
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
