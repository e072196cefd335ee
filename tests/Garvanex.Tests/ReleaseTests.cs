/*
 * Checks the Release wiring end to end: the app's HttpClient handler, Refit clients and
 * FuelSiteService talk over real HTTP to a Garvanex API server built in-process. The server's
 * console log then shows that the API key header arrived. Whatever the outcome, the server is
 * stopped and Console.Out restored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Akavache;
using Garvanex.Mobile;
using Garvanex.Mobile.Core;
using Garvanex.Mobile.Core.Services;
using Garvanex.Mobile.Models.FuelSites;
using Garvanex.Mobile.ViewModels.Shared;
using Garvanex.Sdk;
using Garvanex.Sdk.FuelSites;
using Garvanex.Sdk.Images;
using Garvanex.Sdk.Products;
using Garvanex.Sdk.Route;
using GarvanexApi;
using Refit;
using Xunit;

namespace Garvanex.Tests
{
    public class ReleaseTests
    {
        /// <summary>
        /// Builds a filter with a single selected product, so the request carries only that
        /// productId.
        /// </summary>
        private static FuelSiteFilter FilterFor(string productId) => new FuelSiteFilter
        {
            Products = new List<SelectableItemWrapper<Product>>
            {
                new SelectableItemWrapper<Product> { Item = new Product(productId, "Card", "card.png", false), IsSelected = true }
            }
        };

        [Fact]
        public async Task TheAppsClientsSearchTheApiStandInOverHttpWithTheApiKey()
        {
            var console = Console.Out;
            var log = new StringWriter();
            // Port 0 leaves the choice of port to the system, and the client's base address is
            // read back from server.Urls.
            var server = GarvanexApiServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await server.StartAsync();
            try
            {
                // The server logs each request to the console, and capturing it lets the last
                // assertion check the header. Console.Out belongs to the whole process, and the
                // assembly-level CollectionBehavior keeps tests from running in parallel while it
                // is redirected.
                Console.SetOut(log);
                // The Release app's HttpClient: GarvanexHttpClientHandler, based at Api.ApiUrl.
                var http = new HttpClient(new GarvanexHttpClientHandler()) { BaseAddress = new Uri(server.Urls.Single()) };
                var client = new GarvanexClient(
                    RestService.For<IProductsClient>(http, SdkTests.AppSettings),
                    RestService.For<IFuelSitesClient>(http, SdkTests.AppSettings),
                    RestService.For<IRouteClient>(http, SdkTests.AppSettings),
                    RestService.For<IImagesClient>(http, SdkTests.AppSettings));
                // A fresh InMemoryBlobCache means every search here reaches the server.
                var service = new FuelSiteService(client, new InMemoryBlobCache());

                var place = await client.Routes.GeocodeLocationNameAsync("Sheffield");
                // The same place and card at radius 15, then at 5, then another card at 15. The
                // three replies show that radius and productId each narrow the results.
                var nearby = await service.GetFuelSitesAroundLocationAsync(place.Position, FilterFor("2"), 15, 0, 20);
                var close = await service.GetFuelSitesAroundLocationAsync(place.Position, FilterFor("2"), 5, 0, 20);
                var otherCard = await service.GetFuelSitesAroundLocationAsync(place.Position, FilterFor("1"), 15, 0, 20);
                var route = await client.Routes.FindRouteDirectionsAsync(new Sdk.Route.FindRouteDirections.FindRouteDirectionsRequest { Start = "Sheffield", Finish = "Leeds" }, new[] { "2" }, new string[0], new string[0]);

                Assert.Equal(new LatLng(53.461984, -1.471362), place.Position);
                Assert.Equal(new[] { "2", "4" }, nearby.Sites.Select(x => x.Id).OrderBy(x => x));
                Assert.Equal(new[] { "4" }, close.Sites.Select(x => x.Id));
                Assert.Empty(otherCard.Sites);
                Assert.Equal(978, route.Points.Count);
                // The comma in the coordinates is sent as %2C. The log line holds the X-ApiKey
                // value the handler added and the 200 status.
                Assert.Contains("GET /sites/list?Query=53.461984%2C-1.471362&Radius=15&Skip=0&Take=20&productId=2 X-ApiKey: " + Api.ApiKey + " -> 200", log.ToString());
            }
            finally
            {
                Console.SetOut(console);
                await server.StopAsync();
            }
        }
    }
}
