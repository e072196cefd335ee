/*
 * These xUnit tests check the rules that the map, filter and cards view models, the map pins and
 * controls, the busy counter, the debounced command and the bool converter keep. Map view model
 * tests build a ShowStationsPageViewModel over fake product and fuel site services and run its
 * non-public loaders by reflection, then read the calls the fakes recorded. The other tests build
 * each object directly and check what it shows after navigation, property changes or repeated
 * calls. Tests that build controls call TestPlatform.Ensure first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Garvanex.Mobile.Controls;
using Garvanex.Mobile.Controls.Commands;
using Garvanex.Mobile.Controls.CustomUnifiedMaps;
using Garvanex.Mobile.Controls.Pins;
using Garvanex.Mobile.Converters;
using Garvanex.Mobile.Models.FuelSites;
using Garvanex.Mobile.ViewModels;
using Garvanex.Mobile.ViewModels.Shared;
using Garvanex.Sdk;
using Garvanex.Sdk.FuelSites.List;
using Garvanex.Sdk.Images;
using Garvanex.Sdk.Products.List;
using ProductProjection = Garvanex.Sdk.Products.List.ProductProjection;
using Prism.Navigation;
using Xamarin.Forms;
using Xunit;
using static Garvanex.Tests.ServiceRuleTests;

namespace Garvanex.Tests
{
    public class ViewModelRuleTests
    {
        /// <summary>
        /// Only the products client, the fuel site service and the image caches are supplied, and
        /// the same image fake fills both image slots; every other dependency is null.
        /// Application.Current is cleared first so the view model is built without a current
        /// application.
        /// </summary>
        private static ShowStationsPageViewModel MapViewModel(FakeProductsClient products = null, FakeFuelSiteService sites = null)
        {
            Xamarin.Forms.Application.Current = null;
            var images = new FakeImageCaches();
            return new ShowStationsPageViewModel(null, new GarvanexClient(products, null, null, null), sites, null, null, null, images, null, images);
        }

        /// <summary>
        /// Finds a non-public instance method by name and casts its result to Task. A wrong name
        /// makes GetMethod return null and the call fail, and an exception thrown inside the method
        /// arrives wrapped in a TargetInvocationException.
        /// </summary>
        private static Task Invoke(object target, string method, params object[] arguments)
            => (Task)target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, arguments);

        /// <summary>
        /// Ids run from `from` to from + count - 1 and Order is 1000 minus the id, so a higher id
        /// has a lower order. Among ids 0 to 229, id 229 has the lowest order, 771.
        /// </summary>
        private static ListProductsResponse Products(int from, int count)
            => new ListProductsResponse { Products = new ReadOnlyCollection<ProductProjection>(Enumerable.Range(from, count).Select(x => new ProductProjection { Id = x.ToString(), Order = 1000 - x }).ToList()) };

        [Fact]
        public async Task ProductsArePagedUntilAShortFirstPageOrAnEmptyPageAndTheLowestOrderIsSelected()
        {
            // The fake gives min(take, total - skip) products, never fewer than zero. For 230 the
            // pages at skips 0, 100 and 200 hold 100, 100 and 30, and skip 230 gets an empty page
            // that ends paging.
            async Task<(List<int> Skips, ShowStationsPageViewModel ViewModel)> Load(int total)
            {
                var client = new FakeProductsClient { Reply = (skip, take) => Products(skip, Math.Max(0, Math.Min(take, total - skip))) };
                var viewModel = MapViewModel(client);
                await Invoke(viewModel, "PopulateProductsAsync");
                return (client.Skips, viewModel);
            }

            var (skips, loaded) = await Load(230);
            // A short page after the first one does not stop paging, so skip 230 is still
            // requested.
            Assert.Equal(new[] { 0, 100, 200, 230 }, skips);
            Assert.Equal(230, loaded.ProductList.Count);
            Assert.Equal("229", loaded.FuelSiteFilter.Products.Single(x => x.IsSelected).Item.Id);
            // A first page of 30 is short, so no second page is asked for.
            Assert.Equal(new[] { 0 }, (await Load(30)).Skips);
            // A full first page of 100 is followed by one empty page at skip 100.
            Assert.Equal(new[] { 0, 100 }, (await Load(100)).Skips);

            // The first page holds three products and is short, so loading stops there.
            var unloaded = MapViewModel(new FakeProductsClient { Reply = (skip, take) => Products(skip, skip == 0 ? 3 : 0) });
            // ProductList must still fill when the filter has no product list.
            unloaded.FuelSiteFilter.Products = null;
            await Invoke(unloaded, "PopulateProductsAsync");
            Assert.Equal(3, unloaded.ProductList.Count);
        }

        [Fact]
        public async Task SitesArePagedByTwentyAndACollapsedRegionSearchesFiveKilometres()
        {
            // The fake returns up to 20 sites from 47 in all: 20, 20 and 7 at skips 0, 20 and 40,
            // then an empty page at skip 47.
            var service = new FakeFuelSiteService
            {
                Reply = skip => new ListFuelSitesResponse
                {
                    Sites = Enumerable.Range(skip, Math.Max(0, Math.Min(20, 47 - skip))).Select(x => new FuelSiteProjection
                    {
                        Id = x.ToString(), Address = new AddressProjection(), ProductIds = new List<Garvanex.Sdk.Images.ProductIdsProjection>()
                    }).ToList()
                }
            };
            var viewModel = MapViewModel(sites: service);
            await Invoke(viewModel, "ExecuteSearchAreaAsync");
            // After the search finishes, the busy indicator must be released again.
            Assert.False(viewModel.BusyIndicator.IsBusy);

            // A region of zero width and height is passed. The Task from Invoke is cast back to
            // its generic type to read the result.
            var found = await (Task<List<FuelSite>>)Invoke(viewModel, "FindFuelSitesInRegionAsync", new MapRegion(new Position(53, -1), 0, 0));

            Assert.Equal(47, found.Count);
            // Each call records its skip and the search distance. The zero-size region gives 5.0
            // on every call.
            Assert.Equal(new[] { (0, 5.0), (20, 5.0), (40, 5.0), (47, 5.0) }, service.Calls);
        }

        [Fact]
        public void DirectionsModeFollowsTheRouteAndTheWaypoint()
        {
            var viewModel = MapViewModel();
            var waypoint = Site("1", 53, -1);
            viewModel.SelectedFuelSite = waypoint;
            // With no route, selecting a site offers directions.
            Assert.Equal(ShowStationsPageViewModel.FuelSiteDirectionsMode.GetDirections, viewModel.FuelSiteDirectionMode);

            viewModel.HasRoute = true;
            viewModel.WaypointFuelSite = waypoint;
            // With a route, the site that is the waypoint offers removal.
            Assert.Equal(ShowStationsPageViewModel.FuelSiteDirectionsMode.RemoveFromRoute, viewModel.FuelSiteDirectionMode);

            // With a route, any other site offers to be added.
            viewModel.SelectedFuelSite = Site("2", 53, -1);
            Assert.Equal(ShowStationsPageViewModel.FuelSiteDirectionsMode.AddToRoute, viewModel.FuelSiteDirectionMode);
        }

        [Fact]
        public void CardSummaryNamesTheSelection()
        {
            // Cards get ids "0", "1", and so on, in the order of the flags, and each flag marks
            // its card as selected.
            string Summary(params bool[] selected)
            {
                var filter = new FuelSiteFilter();
                filter.Products.AddRange(selected.Select((x, i) => Card(i.ToString(), x)));
                var viewModel = new FilterPageViewModel(null);
                viewModel.OnNavigatingTo(new NavigationParameters { { "FuelSiteFilter", filter } });
                return viewModel.CardSummary;
            }

            Assert.Equal("All Cards", Summary(true, true));
            Assert.Equal("No cards selected", Summary(false, false));
            // Only the card with id "1" is selected, so that one card is named.
            Assert.Equal("Card 1", Summary(false, true, false));
            // Two of the three cards are selected, so the count is shown.
            Assert.Equal("2 cards", Summary(true, false, true));
        }

        [Fact]
        public void CardsPageKeepsOneCardSelected()
        {
            TestPlatform.Ensure();
            var filter = new FuelSiteFilter();
            // Card "b" has the lowest order, 1, and none of the cards starts selected.
            filter.Products.AddRange(new[] { Card("a", false, order: 2), Card("b", false, order: 1), Card("c", false, order: 3) });
            var viewModel = new CardsPageViewModel(null);

            viewModel.OnNavigatingTo(new NavigationParameters { { "FuelSiteFilter", filter } });
            // When nothing is selected on arrival, the card with the lowest order is selected.
            Assert.Equal(new[] { "b" }, filter.Products.Where(x => x.IsSelected).Select(x => x.Item.Id));

            // Selecting another card clears the previous one and makes it the page's
            // SelectedProduct.
            filter.Products[2].IsSelected = true;
            Assert.Equal(new[] { "c" }, filter.Products.Where(x => x.IsSelected).Select(x => x.Item.Id));
            Assert.Same(filter.Products[2], viewModel.SelectedProduct);
        }

        [Fact]
        public async Task ClusterPinImageFollowsTheNumberOfSites()
        {
            TestPlatform.Ensure();
            // Cluster images have ids 2 through 9. Each holds a plain file name and an @2x file
            // name.
            var images = new FindImagesResponse
            {
                Clusters = Enumerable.Range(2, 8).Select(x => new ClusterImageProjection { Id = x, One = $"c{x}.png", Two = $"c{x}@2x.png" }).ToList()
            };
            async Task<string> ImageFor(int sites, FindImagesResponse response)
            {
                var pin = await ClusteredFuelSitePin.GenerateFuelSitePinAsync(
                    Enumerable.Range(0, sites).Select(x => Site(x.ToString(), 53 + x, -1)).ToList(), new FakeImageCaches(), response);
                return ((FileImageSource)pin.Image).File;
            }

            // Three sites use the image with id 3.
            Assert.Equal("c3.png", await ImageFor(3, images));
            // Twelve sites have no image with id 12, and the result is c9, the highest id.
            Assert.Equal("c9.png", await ImageFor(12, images));
            // With id 2 removed, two sites have no image and fall back to the default marker.
            Assert.Equal("petrolStationMarker.png", await ImageFor(2, new FindImagesResponse { Clusters = images.Clusters.Skip(1).ToList() }));
            // With no image response, the default marker is used.
            Assert.Equal("petrolStationMarker.png", await ImageFor(3, null));
        }

        [Fact]
        public async Task AWaypointPinWithItsOwnImageStillMovesItsClusterOntoTheSite()
        {
            TestPlatform.Ensure();
            // The local server answers every request with status 200 and three PNG-typed bytes.
            using var server = new LocalHttpServer(r => (200, "image/png", new byte[] { 1, 2, 3 }));
            var site = Site("1", 53.1, -1);
            // The cluster holds two sites at latitudes 53.1 and 53.3.
            var cluster = new ClusteredFuelSitePin(new List<FuelSite> { site, Site("2", 53.3, -1) });

            var pin = await FuelSiteWaypointPin.GenerateFuelSitePinAsync(site, cluster, server.Url + "waypoint.png");

            // An image fetched from the URL becomes a stream image, yet the pin keeps the cluster
            // it was given.
            Assert.IsType<StreamImageSource>(pin.Image);
            Assert.Same(cluster, pin.Cluster);
            // The cluster's location is moved to the waypoint site at 53.1.
            Assert.Equal(53.1, cluster.Location.Latitude);
        }

        [Fact]
        public void ProductImageStackShowsTheSitesCardsWithTheirTier()
        {
            TestPlatform.Ensure();
            // Product 9 is not on the site, so it must get no card.
            var stack = new ProductImageStack
            {
                Products = new List<Product> { new Product("2", "Tiered", "t.png", true), new Product("4", "Plain", "p.png", false), new Product("9", "Elsewhere", "e.png", false) }
            };

            stack.FuelSite = Site("1", 53, -1, "2", "2", "4");
            // The cards sit in a StackLayout inside the stack's single ScrollView. In each card,
            // child 1 is the name label and child 2 is the tier label.
            var cards = ((StackLayout)((ScrollView)stack.Children.Single()).Content).Children.Cast<StackLayout>().ToList();
            Assert.Equal(new[] { "Tiered", "Plain" }, cards.Select(x => ((Label)x.Children[1]).Text));
            Assert.Equal("Tier 2", ((Label)cards[0].Children[2]).Text);
            // The plain product's card has no tier label, only two children.
            Assert.Equal(2, cards[1].Children.Count);

            // Compared with the first site, a blank value in place of "2" leaves the tiered
            // product's card with only two children.
            stack.FuelSite = Site("1", 53, -1, " ", "2");
            var untiered = ((StackLayout)((ScrollView)stack.Children.Single()).Content).Children.Cast<StackLayout>().Single();
            Assert.Equal(2, untiered.Children.Count);
        }

        [Fact]
        public void BusyIndicatorStaysOnUntilEveryCallerReleasesIt()
        {
            // The indicator counts callers. Two AddBusy calls need two RemoveBusy calls before
            // IsBusy turns false.
            var busy = new BusyIndicatorController();
            busy.AddBusy();
            busy.AddBusy();
            busy.RemoveBusy();
            Assert.True(busy.IsBusy);
            busy.RemoveBusy();
            Assert.False(busy.IsBusy);
            // A RemoveBusy with no caller left keeps IsBusy false.
            busy.RemoveBusy();
            Assert.False(busy.IsBusy);
        }

        [Fact]
        public void DebouncedCommandIgnoresRepeatsWithinItsWindow()
        {
            var runs = 0;
            // The window is 300 ms. A second Execute inside it does not run the action, and
            // CanExecute reports false.
            var command = new DebouncedDelegateCommand(() => runs++) { Timeout = 300 };
            command.Execute();
            command.Execute();
            Assert.Equal(1, runs);
            Assert.False(command.CanExecute());

            // After sleeping past the 300 ms window, the ICommand path can execute again.
            Thread.Sleep(350);
            Assert.True(((System.Windows.Input.ICommand)command).CanExecute(null));
            ((System.Windows.Input.ICommand)command).Execute(null);
            Assert.Equal(2, runs);
        }

        [Fact]
        public void MultipleBoolConverterCombinesOnlyTheBools()
        {
            var converter = new MultipleBoolConverter();
            // A null parameter combines the values with And. Non-bool values, nulls included, are
            // ignored.
            object Convert(object parameter, params object[] values) => converter.Convert(values, typeof(bool), parameter, CultureInfo.InvariantCulture);

            // The null is skipped, so only the two trues are combined.
            Assert.Equal(true, Convert(null, true, null, true));
            Assert.Equal(false, Convert(null, true, false));
            Assert.Equal(true, Convert(MultipleBoolConverter.MultipleBoolOperator.Or, false, true));
            // With no bool among the values, Or gives false.
            Assert.Equal(false, Convert(MultipleBoolConverter.MultipleBoolOperator.Or, "x", null));
            // With no values at all, And gives false rather than true.
            Assert.Equal(false, Convert(null));
        }
    }
}
