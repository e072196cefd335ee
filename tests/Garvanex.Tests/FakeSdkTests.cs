/*
 * Calls the sample clients of the fake SDK directly and checks the fixed data they return. That
 * data is three fuel sites on the first page only, five products, one geocoded point for any place
 * name, and one stored route that passes three sites.
 */
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Garvanex.Sdk.Fake;
using Garvanex.Sdk.FuelSites.List;
using Garvanex.Sdk.Route;
using Xunit;

namespace Garvanex.Tests
{
    public class FakeSdkTests
    {
        [Fact]
        public async Task SampleClientsAnswerAsTheDebugAppReadsThem()
        {
            var watch = Stopwatch.StartNew();
            var sites = await new StaticFuelSiteClient().ListAsync(new ListFuelSitesRequest(), new string[0], new string[0]);
            // The first listing must take at least 4.9 seconds of wall time, so this client
            // answers only after a delay.
            Assert.True(watch.ElapsedMilliseconds >= 4900);
            Assert.Equal(new[] { "2", "3", "4" }, sites.Sites.Select(x => x.Id));
            Assert.Equal(new[] { "2", "3", "4" }, sites.Sites.ElementAt(2).ProductIds.Select(x => x.Id));
            Assert.Equal(new LatLng(53.555449, -1.505055), sites.Sites.First().Position);
            Assert.Equal(21, sites.Sites.First().Services.UltraRapidChargePoints);
            // With Skip 1 the list is empty, so the three sites make up the first page only. Null
            // product ids and tiers are accepted.
            Assert.Empty((await new StaticFuelSiteClient().ListAsync(new ListFuelSitesRequest { Skip = 1 }, null, null)).Sites);

            var products = await new StaticProductsClient().ListAsync(0, 100);
            Assert.Equal(new[] { false, true, false, true, false }, products.Products.Select(x => x.HasTiers));
            // Skip 100 is past the five products, so the answer is empty.
            Assert.Empty((await new StaticProductsClient().ListAsync(100, 100)).Products);

            Assert.Equal(new LatLng(53.377301, -1.465584), (await new StaticRoutesClient().GeocodeLocationNameAsync("anywhere")).Position);
            var route = await new StaticRoutesClient().FindRouteDirectionsAsync(null, null, null, null);
            // Assert.Same requires the very route object held in Context.Routes, not an equal
            // copy.
            Assert.Same(Context.Routes.First(), route);
            Assert.Equal(new LatLng(53.381020, -1.470550), route.Points.First());
            Assert.Equal(3, route.Sites.Count());
        }
    }
}
