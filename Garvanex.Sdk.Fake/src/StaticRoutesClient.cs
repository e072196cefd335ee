/*
 * Answers route calls with fixed data whatever the inputs: geocoding always yields one set of
 * coordinates, and directions come from the first entry in Context.Routes.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Garvanex.Sdk.Route;
using Garvanex.Sdk.Route.FindRouteDirections;

namespace Garvanex.Sdk.Fake
{
    public class StaticRoutesClient : IRouteClient
    {
        public async Task<GeocodeLocationResponse> GeocodeLocationNameAsync(
            string query,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            await Task.Delay(0, cancellationToken);

            // The query text is not read; every name geocodes to the same point.
            return new GeocodeLocationResponse
            {
                Position = new LatLng(53.377301, -1.465584)
            };
        }

        public async Task<FindRouteDirectionsResponse> FindRouteDirectionsAsync(FindRouteDirectionsRequest request,
            string[] productId,
            string[] tier,
            string[] waypoint,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            await Task.Delay(0, cancellationToken);

            // Yields the default value when Context.Routes is empty; the request and filter arrays
            // are not consulted.
            return Context.Routes.FirstOrDefault();
        }
    }
}
