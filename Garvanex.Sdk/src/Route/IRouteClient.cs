/*
 * Declares the route search and the place-name lookup. Both are HTTP GETs sent by the Refit client
 * class.
 */
using Garvanex.Sdk.Route.FindRouteDirections;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace Garvanex.Sdk.Route
{
    public interface IRouteClient
    {
        /// <summary>
        /// The request's properties become query parameters. productId, tier and waypoint each
        /// repeat their key per element rather than joining values into one parameter.
        /// </summary>
        [Get("/directions/find")]
        Task<FindRouteDirectionsResponse> FindRouteDirectionsAsync(
            [Query] FindRouteDirectionsRequest request,
            [Query(CollectionFormat.Multi)] string[] productId,
            [Query(CollectionFormat.Multi)] string[] tier,
            [Query(CollectionFormat.Multi)] string[] waypoint,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// query is not in the path template, so it is sent as query=&lt;text&gt;.
        /// </summary>
        [Get("/locations/find")]
        Task<GeocodeLocationResponse> GeocodeLocationNameAsync(
            string query,
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
