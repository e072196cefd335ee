/*
 * Hand-made test doubles for the app's services. Each client records its arguments in a list and
 * answers through a Reply function that the test sets, so a test can both script the answers and
 * check the calls that were made. The image caches return the url they were given, and the dialogs
 * record alert titles and settings openings in a single list. TestPlatform.Ensure must run before
 * any code that needs Device.PlatformServices when the app itself is not started.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Garvanex.Mobile.Core;
using Garvanex.Mobile.Core.Services;
using Garvanex.Mobile.Host;
using Garvanex.Mobile.ViewModels.Shared;
using Garvanex.Sdk.FuelSites;
using Garvanex.Sdk.FuelSites.List;
using Garvanex.Sdk.Products;
using Garvanex.Sdk.Products.List;
using Garvanex.Sdk.Route;
using Prism.Services;
using Xamarin.Forms;

namespace Garvanex.Tests
{
    /// <summary>Device.PlatformServices for tests that use the app's parts without starting it.</summary>
    public static class TestPlatform
    {
        /// <summary>
        /// Each call installs a new PlatformServices, replacing the one set before.
        /// </summary>
        public static void Ensure() => Device.PlatformServices = new PlatformServices(new MainLoop(), _ => { });
    }

    /// <summary>Answers each call with Reply and keeps the calls.</summary>
    public class FakeFuelSitesClient : IFuelSitesClient
    {
        /// <summary>
        /// Keeps the arrays exactly as passed, with no copy, so a later change by the caller shows
        /// here too.
        /// </summary>
        public List<(ListFuelSitesRequest Request, string[] ProductIds, string[] Tiers)> Calls { get; } = new List<(ListFuelSitesRequest, string[], string[])>();
        public Func<ListFuelSitesRequest, ListFuelSitesResponse> Reply { get; set; } = _ => new ListFuelSitesResponse();

        public Task<ListFuelSitesResponse> ListAsync(ListFuelSitesRequest request, string[] productId, string[] tier, CancellationToken cancellationToken = default)
        {
            Calls.Add((request, productId, tier));
            // Reply sees only the request; the product ids and tiers are recorded but do not
            // affect the answer.
            return Task.FromResult(Reply(request));
        }
    }

    public class FakeProductsClient : IProductsClient
    {
        public List<int> Skips { get; } = new List<int>();
        /// <summary>
        /// Unlike FakeFuelSitesClient, Reply has no default, so it must be set before ListAsync is
        /// called.
        /// </summary>
        public Func<int, int, ListProductsResponse> Reply { get; set; }

        public Task<ListProductsResponse> ListAsync(int skip, int take, CancellationToken cancellationToken = default)
        {
            Skips.Add(skip);
            return Task.FromResult(Reply(skip, take));
        }
    }

    public class FakeFuelSiteService : IFuelSiteService
    {
        public List<(int Skip, double Radius)> Calls { get; } = new List<(int, double)>();
        public Func<int, ListFuelSitesResponse> Reply { get; set; }

        /// <summary>
        /// The location, filter, take and token are ignored. Only skip and radius are recorded, and
        /// Reply is given skip alone, so a test can answer page by page.
        /// </summary>
        public Task<ListFuelSitesResponse> GetFuelSitesAroundLocationAsync(LatLng location, FuelSiteFilter filter, double radius, int skip, int take, CancellationToken cts = default)
        {
            Calls.Add((skip, radius));
            return Task.FromResult(Reply(skip));
        }
    }

    /// <summary>Gives each url back as the image's file, so a test sees which url was chosen.</summary>
    public class FakeImageCaches : IPinImageCache, ICardImageCache
    {
        /// <summary>
        /// Serves IPinImageCache as an ImageSource made from the url itself, so the url chosen
        /// shows up as the file.
        /// </summary>
        public Task<ImageSource> GetFilePathForUriAsync(string url) => Task.FromResult(ImageSource.FromFile(url));
        /// <summary>
        /// The ICardImageCache form returns the url string unchanged.
        /// </summary>
        Task<string> ICardImageCache.GetFilePathForUriAsync(string url) => Task.FromResult(url);
        /// <summary>
        /// Pre-caching and clearing do nothing, so no files are touched.
        /// </summary>
        public Task CacheImages() => Task.CompletedTask;
        public Task ClearCache() => Task.CompletedTask;
    }

    /// <summary>Keeps the alerts shown and the openings of the app's settings.</summary>
    public class FakeDialogs : IPageDialogService, IAppSettingsHelper
    {
        public List<string> Shown { get; } = new List<string>();

        public Task DisplayAlertAsync(string title, string message, string cancelButton)
        {
            // Only the title is kept, so tests match alerts by title alone.
            Shown.Add(title);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Goes into the same list as the alerts, so a test sees an opening of settings in its
        /// order among them.
        /// </summary>
        public void OpenAppSettings() => Shown.Add("settings");
    }
}
