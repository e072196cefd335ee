/*
 * Tests single rules of the mobile services, with fakes or a LocalHttpServer in place of the
 * network. The rules are site clustering by zoom, the filter-to-request mapping and caching in
 * FuelSiteService, permission dialogs, image fallbacks, the saved filter, LatLng rounding and HTTP
 * logging. Some tests change process-wide state and put it back, inline or in a finally block: an
 * environment variable, a static field, Trace listeners, the current culture, the rationale flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Akavache;
using Garvanex.Mobile;
using Garvanex.Mobile.Controls.CustomUnifiedMaps;
using Garvanex.Mobile.Core;
using Garvanex.Mobile.Core.Services;
using Garvanex.Mobile.Models.FuelSites;
using Garvanex.Mobile.ViewModels.Shared;
using Garvanex.Sdk;
using Garvanex.Sdk.FuelSites.List;
using Garvanex.Sdk.Route;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xunit;

namespace Garvanex.Tests
{
    public class ServiceRuleTests
    {
        /// <summary>
        /// Builds a site at the given coordinates with a fixed address. Tier and product ids are
        /// the only other values tests vary.
        /// </summary>
        public static FuelSite Site(string id, double latitude, double longitude, string tier = null, params string[] productIds)
            => new FuelSite(id, latitude, longitude, "Site " + id, new Address("1 High St", null, "Leeds", "LS1"), false, new ServicesProjection(), productIds, null, tier);

        public static SelectableItemWrapper<Product> Card(string id, bool selected, bool hasTiers = false, int order = 0)
            => new SelectableItemWrapper<Product> { Item = new Product(id, "Card " + id, "card.png", hasTiers), IsSelected = selected, Order = order };

        [Fact]
        public void ClustersGroupOnlySitesCloseForTheZoom()
        {
            TestPlatform.Ensure();
            var manager = new FuelSiteClusterManager();
            var a = Site("a", 53.0, -1.0);
            var b = Site("b", 53.005, -1.0);
            var far = Site("far", 53.5, -1.0);

            // a and b are 0.005 degrees of latitude apart, and far is 0.5 away. With a MapRegion
            // size of 1.5 no sites are grouped; at 100, a and b form one cluster and far stays
            // alone.
            var close = manager.GenerateClusters(new MapRegion(new Position(53, -1), 1.5), new List<FuelSite> { a, b, far });
            Assert.Equal(3, close.Unclustered.Count);
            Assert.Empty(close.Clustered);

            // far sits between a and b in the input, yet the cluster holds a then b and leaves far
            // out.
            var wide = manager.GenerateClusters(new MapRegion(new Position(53, -1), 100), new List<FuelSite> { a, far, b });
            Assert.Equal(new[] { "a", "b" }, wide.Clustered.Single().FuelSites.Select(x => x.Id));
            Assert.Equal(new[] { "far" }, wide.Unclustered.Select(x => x.Id));

            Assert.Empty(manager.GenerateClusters(new MapRegion(new Position(53, -1), 100), new List<FuelSite>()).Unclustered);
        }

        [Fact]
        public async Task FuelSiteServiceSendsTheFilterCachesRepliesAndNotFailures()
        {
            var client = new FakeFuelSitesClient();
            var service = new FuelSiteService(new GarvanexClient(null, client, null, null), new InMemoryBlobCache());
            var filter = new FuelSiteFilter { Shop = true };
            var tiered = Card("7", true, hasTiers: true);
            // Card 7 has tiers 1 and 2, card 8 tier 2, card 9 sets tier 3 but has no tiers, and
            // card 10 is not selected. The expected request has products 7, 8, 9 and tiers 1, 2:
            // each tier once, none from an untiered card.
            tiered.Item.Tier2 = tiered.Item.Tier1 = true;
            var alsoTiered = Card("8", true, hasTiers: true);
            alsoTiered.Item.Tier2 = true;
            var untiered = Card("9", true);
            untiered.Item.Tier3 = true;
            filter.Products.AddRange(new[] { tiered, alsoTiered, untiered, Card("10", false) });

            // A failed fetch gives an empty result instead of throwing, and it is not cached,
            // since the next fetch still reaches the client.
            client.Reply = _ => throw new HttpRequestException("offline");
            var failed = await service.GetFuelSitesAroundLocationAsync(new LatLng(53, -1), filter, 5, 0, 20);
            Assert.Empty(failed.Sites);

            client.Reply = _ => new ListFuelSitesResponse { Sites = new[] { new FuelSiteProjection { Id = "1" } }, TotalCount = 1 };
            var first = await service.GetFuelSitesAroundLocationAsync(new LatLng(53, -1), filter, 5, 0, 20);
            var again = await service.GetFuelSitesAroundLocationAsync(new LatLng(53, -1), filter, 5, 0, 20);

            // Two calls reached the client, one failed and one successful. The third search was
            // answered from the cache with the same object.
            Assert.Equal(2, client.Calls.Count);
            Assert.Same(first, again);
            var (request, productIds, tiers) = client.Calls.Last();
            Assert.True(request.Shop);
            // Filter flags left unset are sent as null, not false.
            Assert.Null(request.ATM);
            Assert.Null(request.HgvFriendly);
            Assert.Equal("53,-1", request.Query);
            Assert.Equal(new[] { "7", "8", "9" }, productIds);
            Assert.Equal(new[] { "1", "2" }, tiers);
        }

        [Fact]
        public async Task PermissionsHandlerRefusalsAlertAndLocationOpensTheSettings()
        {
            TestPlatform.Ensure();
            var dialogs = new FakeDialogs();
            // Registered so that the open-settings step reaches the fake, which records it as
            // "settings".
            DependencyService.RegisterSingleton<Mobile.Core.IAppSettingsHelper>(dialogs);
            var handler = new PermissionsHandler(dialogs);
            var statuses = CrossPermissions.Current.Statuses;

            // Granted shows no dialog. Denied for location shows the alert, then opens the
            // settings.
            statuses[Permission.LocationAlways] = PermissionStatus.Granted;
            Assert.Equal(PermissionStatus.Granted, await handler.EnsureLocationPermissionsAsync());
            Assert.Empty(dialogs.Shown);

            statuses[Permission.LocationAlways] = PermissionStatus.Denied;
            Assert.Equal(PermissionStatus.Denied, await handler.EnsureLocationPermissionsAsync());
            Assert.Equal(new[] { "Location Access Required", "settings" }, dialogs.Shown);

            dialogs.Shown.Clear();
            statuses[Permission.Storage] = PermissionStatus.Denied;
            // With a rationale requested, a storage refusal shows the rationale before the revoked
            // alert. ShowRationale is turned back off because CrossPermissions.Current is shared.
            CrossPermissions.Current.ShowRationale = true;
            await handler.EnsureFileStoragePermissionsAsync();
            CrossPermissions.Current.ShowRationale = false;
            Assert.Equal(new[] { "Need file storage", "File Storage Access Revoked" }, dialogs.Shown);
        }

        [Fact]
        public async Task ImageCachesFallBackWhenAnImageCannotBeHad()
        {
            // Paths ending in missing.png get a 404. Other paths get a 200 whose body is the path
            // itself, so a saved file shows which URL was fetched.
            using var server = new LocalHttpServer(r => r.Url.AbsolutePath.EndsWith("missing.png")
                ? (404, "text/plain", new byte[0])
                : (200, "image/png", Encoding.UTF8.GetBytes(r.Url.AbsolutePath)));
            var cards = new CardImageCache(new HttpClient());
            // The card cache returns a reachable URI unchanged, and noImage.png for a 404 or for a
            // string that is not a URI.
            Assert.Equal(server.Url + "card.png", await cards.GetFilePathForUriAsync(server.Url + "card.png"));
            Assert.Equal("noImage.png", await cards.GetFilePathForUriAsync(server.Url + "missing.png"));
            Assert.Equal("noImage.png", await cards.GetFilePathForUriAsync("not a url"));

            var folder = Path.Combine(Path.GetTempPath(), "garvanex-tests", Guid.NewGuid().ToString());
            // Pin images are saved under this folder so the test can read the files. The variable
            // and Api.DefaultPin are restored in finally.
            Environment.SetEnvironmentVariable("GARVANEX_CACHE_DIR", folder);
            var defaultPin = Api.DefaultPin;
            try
            {
                var pins = new PinImageCache(new HttpClient(), null);
                Api.DefaultPin = server.Url + "default.png";
                var found = (FileImageSource)await pins.GetFilePathForUriAsync(server.Url + "brand.png");
                Assert.Equal("/brand.png", File.ReadAllText(found.File));
                // For a missing pin the cache fetches Api.DefaultPin instead and stores it in pins
                // under the requested file name.
                var fallback = (FileImageSource)await pins.GetFilePathForUriAsync(server.Url + "x/missing.png");
                Assert.Equal("/default.png", File.ReadAllText(Path.Combine(folder, "pins", "missing.png")));
                Assert.EndsWith("missing.png", fallback.File);

                Api.DefaultPin = server.Url + "also-missing.png";
                // When the default pin is missing as well, the bundled petrolStationMarker.png is
                // used.
                var none = (FileImageSource)await pins.GetFilePathForUriAsync(server.Url + "y/also-missing.png");
                Assert.Equal("petrolStationMarker.png", none.File);
            }
            finally
            {
                Api.DefaultPin = defaultPin;
                Environment.SetEnvironmentVariable("GARVANEX_CACHE_DIR", null);
            }
        }

        [Fact]
        public void SavedFilterComesBackAndAnUnreadableOneIsNone()
        {
            // The Phone starts the app, which provides Application.Current and the Properties that
            // AppSettings reads and writes.
            using var phone = new Phone();
            var filter = new FuelSiteFilter { Shop = true };
            filter.Products.Add(Card("2", true, hasTiers: true));

            AppSettings.FuelSiteFilter = filter;
            var read = AppSettings.FuelSiteFilter;
            Assert.True(read.Shop);
            Assert.Equal("2", read.Products.Single().Item.Id);
            Assert.True(read.Products.Single().IsSelected && read.Products.Single().Item.HasTiers);

            // A stored value that is not valid JSON reads back as null rather than throwing.
            Xamarin.Forms.Application.Current.Properties[nameof(AppSettings.FuelSiteFilter)] = "{ not json";
            Assert.Null(AppSettings.FuelSiteFilter);
        }

        [Fact]
        public void LatLngRoundsToSevenDecimalsAndComparesByValue()
        {
            // Rounding to seven decimals turns 51.123456789 into 51.1234568 and -1.50000001 into
            // -1.5, so both sides compare equal.
            Assert.Equal(new LatLng(51.1234568, -1.5), new LatLng(51.123456789, -1.50000001));
            Assert.True(new LatLng(51.12345671, 2) == new LatLng(51.1234567, 2));
            // Setting the properties by initializer skips the constructor's rounding, so these two
            // differ.
            Assert.NotEqual(new LatLng(51.1234568, 2), new LatLng { Latitude = 51.123456789, Longitude = 2 });
            Assert.True(new LatLng(1, 2) != new LatLng(2, 1));

            var culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, yet the string keeps dots, the form the search
            // query uses.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("53.5,-1.25", new LatLng(53.5, -1.25).ToString());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public async Task HttpLoggingHandlerWritesTheRequestAndTheResponse()
        {
            using var server = new LocalHttpServer(r => LocalHttpServer.Json("{\"sites\":[]}"));
            var log = new StringWriter();
            var listener = new TextWriterTraceListener(log);
            // HttpLoggingHandler writes through Trace. The listener is removed in finally, so it
            // captures only this request.
            Trace.Listeners.Add(listener);
            try
            {
                await new HttpClient(new HttpLoggingHandler(new HttpClientHandler())).GetAsync(server.Url + "sites/list?Skip=0");
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            Assert.Contains("GET /sites/list?Skip=0", log.ToString());
            // The log holds the method with the path and query, and the response body after its
            // label.
            Assert.Contains("- Response] {\"sites\":[]}", log.ToString());
        }
    }
}
