/*
 * Checks that each Refit client interface turns its arguments into the expected path and query,
 * and that it reads the reply JSON into SDK models. A LocalHttpServer answers by path from Reply
 * and records requests as they arrive. Each call is awaited before the next, so the recorded
 * queries are in call order, which the indexed asserts rely on.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Garvanex.Sdk.FuelSites;
using Garvanex.Sdk.FuelSites.List;
using Garvanex.Sdk.Images;
using Garvanex.Sdk.Products;
using Garvanex.Sdk.Route;
using Garvanex.Sdk.Route.FindRouteDirections;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Refit;
using Xunit;

namespace Garvanex.Tests
{
    /// <summary>
    /// AppSettings is also used by ReleaseTests, so both build clients that send camel-case names
    /// and write enums by name.
    /// </summary>
    public class SdkTests
    {
        // The settings GarvanexClientModule gives every client.
        internal static readonly RefitSettings AppSettings = new RefitSettings(new NewtonsoftJsonContentSerializer(new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            Converters = { new StringEnumConverter() }
        }));

        /// <summary>
        /// Canned reply for each request path. Anything unmatched, such as the geocode path
        /// /locations/find, gets the position reply.
        /// </summary>
        private static string Reply(string path) => path switch
        {
            "/sites/list" => "{\"sites\":[{\"id\":\"7\",\"name\":\"Site\",\"position\":{\"latitude\":53.5,\"longitude\":-1.5},\"poleSign\":{\"1x\":\"http://p/1.png\",\"2x\":\"http://p/2.png\"},\"productIds\":[{\"id\":\"2\"}],\"tier\":\"1\"}],\"totalCount\":1}",
            "/products/list" => "{\"products\":[{\"id\":\"2\",\"name\":\"Card\",\"hasTiers\":true,\"order\":3}],\"totalCount\":1}",
            "/images/list" => "{\"clusters\":[{\"id\":2,\"1x\":\"http://c/2.png\",\"2x\":\"http://c/2@2x.png\"}],\"poleSigns\":[],\"products\":[]}",
            "/directions/find" => "{\"points\":[{\"latitude\":1,\"longitude\":2},{\"latitude\":3,\"longitude\":4}],\"sites\":[]}",
            _ => "{\"position\":{\"latitude\":53.377301,\"longitude\":-1.465584}}"
        };

        [Fact]
        public async Task EachClientSendsItsDeclaredQueryAndReadsTheReply()
        {
            // Every request gets a 200 JSON reply chosen by its path alone. The query is checked
            // only afterwards, from server.Requests.
            using var server = new LocalHttpServer(r => LocalHttpServer.Json(Reply(r.Url.AbsolutePath)));
            var http = new HttpClient { BaseAddress = new Uri(server.Url) };

            var sites = await RestService.For<IFuelSitesClient>(http, AppSettings).ListAsync(
                new ListFuelSitesRequest { Query = "53.5,-1.5", Radius = 5, HgvFriendly = true, Skip = 20, Take = 20 },
                new[] { "1", "2" }, new[] { "1", "3" });
            var productsClient = RestService.For<IProductsClient>(http, AppSettings);
            // The client object is the type Refit generates, named from the interface's namespace
            // and name with the dots removed.
            Assert.Equal("GarvanexSdkProductsIProductsClient", productsClient.GetType().Name);
            var products = await productsClient.ListAsync(0, 100);
            var images = await RestService.For<IImagesClient>(http, AppSettings).ListImagesAsync();
            var route = await RestService.For<IRouteClient>(http, AppSettings).FindRouteDirectionsAsync(
                new FindRouteDirectionsRequest { Start = "A", Finish = "B" }, new[] { "2" }, new string[0], new[] { "53.1,-1.2", "53.3,-1.4" });
            var place = await RestService.For<IRouteClient>(http, AppSettings).GeocodeLocationNameAsync("Sheffield");

            // Path plus raw query for each request, in the order the five calls were made.
            var queries = server.Requests.Select(r => r.Url.AbsolutePath + r.Url.Query).ToList();
            Assert.StartsWith("/sites/list?", queries[0]);
            Assert.Contains("Query=53.5%2C-1.5", queries[0]);
            Assert.Contains("HgvFriendly=True", queries[0]);
            // HgvFriendly was set and LcvFriendly was not: an unset property is left out of the
            // query rather than sent empty.
            Assert.DoesNotContain("LcvFriendly", queries[0]);
            Assert.Contains("Skip=20&Take=20", queries[0]);
            // Array arguments become one repeated key per value, with product ids before tiers.
            Assert.Contains("productId=1&productId=2&tier=1&tier=3", queries[0]);
            // Plain method parameters keep their lower-case names, unlike the request object's
            // properties above.
            Assert.Equal("/products/list?skip=0&take=100", queries[1]);
            Assert.Equal("/images/list", queries[2]);
            Assert.Contains("Start=A&Finish=B", queries[3]);
            Assert.Contains("productId=2&waypoint=53.1%2C-1.2&waypoint=53.3%2C-1.4", queries[3]);
            Assert.Equal("/locations/find?query=Sheffield", queries[4]);

            // The rest checks the reply side: "2x" keys land in Two properties, and
            // latitude/longitude pairs in LatLng.
            var site = sites.Sites.Single();
            Assert.Equal(new LatLng(53.5, -1.5), site.Position);
            Assert.Equal("http://p/2.png", site.PoleSign.Two);
            Assert.Equal("2", site.ProductIds.Single().Id);
            Assert.True(products.Products.Single().HasTiers);
            Assert.Equal("http://c/2@2x.png", images.Clusters.Single().Two);
            Assert.Equal(new LatLng(3, 4), route.Points.Last());
            Assert.Equal(new LatLng(53.377301, -1.465584), place.Position);
        }
    }
}
