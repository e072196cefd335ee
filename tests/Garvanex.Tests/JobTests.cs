/*
 * End-to-end tests that each start a fresh Phone, drive it through text commands with Do and
 * dispose of it when done. Do returns the lines printed during the commands, such as ALERT, OPEN
 * and the "show" dump of the current page. Tests assert on those lines, on the page on top, on
 * view models read from the Phone and on the map's pins and visible region. The Phone's optional
 * arguments set the permission answer and the device position. One test changes the static
 * Api.EnvironmentName and restores it.
 */
using System.IO;
using System.Linq;
using Garvanex.Mobile;
using Garvanex.Mobile.Controls.Pins;
using Garvanex.Mobile.Models.FuelSites;
using Garvanex.Mobile.ViewModels;
using Garvanex.Mobile.Views;
using Garvanex.Sdk.Route;
using Xamarin.Forms;
using Xunit;

namespace Garvanex.Tests
{
    /// <summary>The jobs of the app, each from the start, as a user reaches them on the phone.</summary>
    public class JobTests
    {
        [Fact]
        public void StartShowsFindStationsPageInANavigationPage()
        {
            using var phone = new Phone();
            Assert.IsType<FindStationsPage>(phone.Host.CurrentPage);
            Assert.IsType<NavigationPage>(phone.Host.App.MainPage);
            Assert.IsType<FindStationsViewModel>(phone.Host.CurrentPage.BindingContext);
            // The Phone's output records each page shown together with the page that holds it.
            Assert.Contains("PAGE FindStationsPage (in NavigationPage)", phone.Output);
        }

        [Fact]
        public void SearchByPlaceOpensTheMapAroundIt()
        {
            using var phone = new Phone();
            // An empty search only alerts. The place-name search follows once a term is typed.
            Assert.Contains("ALERT Please enter a search term", phone.Do("tap Search"));

            phone.Do("type LocationEntry Sheffield", "tap Search");

            Assert.IsType<ShowStationsPage>(phone.Host.CurrentPage);
            var viewModel = phone.ViewModel<ShowStationsPageViewModel>();
            Assert.Equal("Sheffield", viewModel.LocationFrom);
            Assert.Equal(new LatLng(53.377301, -1.465584), viewModel.InitialFromCoordinates);
            // The map is centred on the geocoded point, compared to 5 decimal places.
            Assert.Equal(53.377301, phone.Map.VisibleRegion.Center.Latitude, 5);
        }

        [Fact]
        public void CurrentLocationSearchesAroundTheDeviceAndARefusalOpensSettings()
        {
            using (var phone = new Phone("granted", "53.38,-1.47"))
            {
                // With permission granted and a device position set, this tap puts "Current
                // Location" in the entry, and the search then uses the position 53.38,-1.47.
                phone.Do("tap <U+F1AC>");
                Assert.Equal("Current Location", phone.ViewModel<FindStationsViewModel>().LocationText);
                phone.Do("tap Search");
                Assert.Equal(new LatLng(53.38, -1.47), phone.ViewModel<ShowStationsPageViewModel>().InitialFromCoordinates);
            }

            using (var phone = new Phone("denied"))
            {
                // The "\n" is the two characters backslash and n, not a newline. It completes the
                // entry in place of a Search tap, as in the other typed commands that end with it.
                var printed = phone.Do("type LocationEntry here\\n");
                Assert.Contains("ALERT Location Access Required", printed);
                Assert.Contains("OPEN APP SETTINGS", printed);
                // After the refusal the app offers settings and stays on the search page.
                Assert.IsType<FindStationsPage>(phone.Host.CurrentPage);
            }

            using (var phone = new Phone("granted").SearchSheffield())
            {
                // Permission is granted but the Phone was given no position, so this tap only
                // alerts and the map keeps the Sheffield centre.
                Assert.Contains("ALERT Location not available", phone.Do("tap <U+F1AC>"));
                Assert.Equal(53.377301, phone.Map.VisibleRegion.Center.Latitude, 5);
            }
        }

        [Fact]
        public void BrandLinksOpenTheBrandsPagesAndKeyfuelsHasNoFacebook()
        {
            using (var phone = new Phone())
            {
                Assert.Contains("OPEN https://www.facebook.com/BrandThreeExample", phone.Do("tap Facebook"));
                Assert.Contains("OPEN https://www.brand-three.example/privacy-policy/", phone.Do("tap \"Privacy Policy\""));
            }

            // Api.EnvironmentName is static, so the finally block puts back TFCC, even when an
            // assert fails, for the tests that come after.
            Api.EnvironmentName = Api.Keyfuels;
            try
            {
                using var phone = new Phone();
                // In this environment no Facebook link is shown at all.
                Assert.DoesNotContain("Facebook", phone.Do("show"));
                Assert.Contains("OPEN https://www.brand-two.example/terms-of-use/", phone.Do("tap \"Terms of Use\""));
            }
            finally
            {
                Api.EnvironmentName = Api.TFCC;
            }
        }

        [Fact]
        public void MapLoadsTheCardsAndDrawsTheSitesAsPinsOrAsOneClusterFromFarOut()
        {
            using var phone = new Phone().SearchSheffield();
            var viewModel = phone.ViewModel<ShowStationsPageViewModel>();

            // Five cards are loaded and exactly one of them starts selected.
            Assert.Equal(5, viewModel.FuelSiteFilter.Products.Count);
            Assert.Single(viewModel.FuelSiteFilter.Products, x => x.IsSelected);
            Assert.Equal("noImage.png", viewModel.ProductList.First().ImageUri);
            Assert.Equal(new[] { "2", "3", "4" }, viewModel.VisibleFuelSites.Select(x => x.Id).OrderBy(x => x));
            // Near Sheffield each of the three sites is drawn as a pin of its own.
            Assert.Equal(new[] { "FuelSitePin", "FuelSitePin", "FuelSitePin" }, phone.PinKinds);

            phone.Do("pan 53.5 -1.5 500");
            // After panning to 53.5,-1.5 with 500, the same three sites are merged into one
            // clustered pin.
            Assert.Equal(new[] { "ClusteredFuelSitePin" }, phone.PinKinds);
            Assert.Equal(3, ((ClusteredFuelSitePin)phone.Map.Pins.Single()).FuelSites.Count);
        }

        [Fact]
        public void TappingOrHoldingPinsSelectsASiteTheMapClearsItAndAClusterZoomsIn()
        {
            using var phone = new Phone().SearchSheffield();
            var viewModel = phone.ViewModel<ShowStationsPageViewModel>();
            // The pin for site 4 is found by id, and its index in Pins is what the "pin" and
            // "hold" commands take.
            var pin = (FuelSitePin)phone.Map.Pins.First(x => x.Id == "4");
            var index = phone.Map.Pins.ToList().IndexOf(pin);

            var shown = phone.Do($"pin {index}", "show");
            Assert.Same(pin.FuelSite, viewModel.SelectedFuelSite);
            Assert.Contains("text: ESSO Chapeltown", shown);
            Assert.Contains("text: Burncross Road, Sheffield, WF2 8AE", shown);
            Assert.Contains("text: Dorvonia Supermarket Blue", shown);

            phone.Do("map");
            // A tap on the map itself clears the selection, and the site's card disappears from
            // the dump.
            Assert.Null(viewModel.SelectedFuelSite);
            Assert.DoesNotContain("ESSO", phone.Do("show"));
            // Holding the pin selects the site as a tap does.
            Assert.Contains("text: ESSO Chapeltown", phone.Do($"hold {index}", "show"));

            phone.Do("pan 53.5 -1.5 500", "pin 0");
            // Tapping the cluster zooms in to a span of about 0.19 to 0.25 degrees of latitude, so
            // the three sites show as separate pins again.
            Assert.InRange(viewModel.VisibleRegion.LatitudeDegrees, 0.19, 0.25);
            Assert.Equal(3, phone.Map.Pins.Count());
        }

        [Fact]
        public void SearchThisAreaAndANewSearchFromTheMap()
        {
            using var phone = new Phone("granted", "53.7,-1.5").SearchSheffield();
            var viewModel = phone.ViewModel<ShowStationsPageViewModel>();

            // Two pans away from the search point bring up the "Search this area" button.
            Assert.Contains("button: Search this area", phone.Do("pan 53.65 -1.5 30", "pan 53.6 -1.5 30", "show"));
            phone.Do("tap \"Search this area\"");
            Assert.False(viewModel.ShowSearchArea);
            // The new search is centred on the last pan, 53.6, and the button is hidden again.
            Assert.Equal(53.6, viewModel.VisibleRegion.Center.Latitude, 5);
            Assert.Equal(3, viewModel.VisibleFuelSites.Count);

            phone.Do("type LocationFromEntry Leeds\\n");
            // Leeds centres the map on 53.377301, the point Sheffield gave too, matching the
            // sample geocoder's single answer for any name.
            Assert.Equal(53.377301, phone.Map.VisibleRegion.Center.Latitude, 5);

            phone.Do("tap <U+F1AC>");
            Assert.Equal("Current Location", viewModel.LocationFrom);
            Assert.Equal(new LatLng(53.7, -1.5), viewModel.InitialFromCoordinates);
            // With the device at 53.7,-1.5, the location button on the map searches from there and
            // recentres the map.
            Assert.Equal(53.7, phone.Map.VisibleRegion.Center.Latitude, 5);
        }

        [Fact]
        public void DirectionsToTheSelectedSiteOpenTheMapsApp()
        {
            using var phone = new Phone().SearchSheffield();
            var index = phone.Map.Pins.ToList().FindIndex(x => x.Id == "4");

            var printed = phone.Do($"pin {index}", "tap \"Get Directions\"");

            // The destination is site 4's position, with the travel mode fixed to driving.
            Assert.Contains("OPEN https://www.google.com/maps/dir/?api=1&travelmode=driving&destination=53.461984,-1.471362", printed);
        }

        [Fact]
        public void JourneyShowsTheRouteWithItsEndsAndSitesAndCloses()
        {
            using var phone = new Phone().SearchSheffield();
            var viewModel = phone.ViewModel<ShowStationsPageViewModel>();
            phone.Do("tap \"Plan journey\"");
            Assert.Contains("entry LocationToEntry [To]", phone.Do("show"));
            // Without a destination, Show route only alerts.
            Assert.Contains("ALERT No route specified: Please enter a route", phone.Do("tap \"Show route\""));

            phone.Do("type To Leeds", "tap \"Show route\"");

            Assert.True(viewModel.HasRoute);
            // The route is drawn as a single polyline of 978 points.
            Assert.Equal(978, viewModel.Overlays.OfType<Mobile.Controls.CustomUnifiedMaps.Annotations.PolylineOverlay>().Single().Count());
            // Two waypoint pins for the route's ends come before the three site pins. The second
            // one, at 53.80075, is the far end.
            Assert.Equal(new[] { "WaypointPin", "WaypointPin", "FuelSitePin", "FuelSitePin", "FuelSitePin" }, phone.PinKinds);
            Assert.Equal(53.80075, phone.Map.Pins.ElementAt(1).Location.Latitude, 5);
            // The region is fitted to take in both ends: its top lies north of 53.80075 and its
            // bottom south of the route's start at 53.38102.
            Assert.True(phone.Map.VisibleRegion.TopLeft.Latitude > 53.80075 && phone.Map.VisibleRegion.BottomRight.Latitude < 53.38102);

            phone.Do("tap Close");
            Assert.False(viewModel.HasRoute);
            Assert.Empty(viewModel.Overlays);
            // Closing the route removes its overlay and both end pins.
            Assert.DoesNotContain("WaypointPin", phone.PinKinds);

            var failed = phone.Do("tap \"Plan journey\"", "type LocationFromEntry Current Location", "type To Leeds", "tap \"Show route\"");
            Assert.Contains("ALERT Unable to plot route", failed);
            // The Phone here was given no device position, so a route from Current Location fails
            // with an alert, and the busy indicator must not be left on.
            Assert.False(viewModel.BusyIndicator.IsBusy);
        }

        [Fact]
        public void AWaypointJoinsTheRouteOpensInMapsAndLeavesIt()
        {
            using var phone = new Phone().SearchSheffield();
            var viewModel = phone.ViewModel<ShowStationsPageViewModel>();
            phone.Do("tap \"Plan journey\"", "type To Leeds\\n");
            var index = phone.Map.Pins.ToList().FindIndex(x => x.Id == "4");

            phone.Do($"pin {index}", "tap \"Set Waypoint\"");
            Assert.Equal("4", viewModel.WaypointFuelSite.Id);
            Assert.Contains("FuelSiteWaypointPin", phone.PinKinds);
            // The site chosen as waypoint goes into the maps link at its position,
            // 53.461984,-1.471362.
            Assert.Contains("waypoints=53.461984,-1.471362", phone.Do("tap \"Open in Maps\""));

            phone.Do("tap \"Remove Waypoint\"");
            Assert.Null(viewModel.WaypointFuelSite);
            Assert.DoesNotContain("FuelSiteWaypointPin", phone.PinKinds);
        }

        [Fact]
        public void AppliedFiltersRunTheSearchAgainAndAreBackAtTheNextStart()
        {
            string properties;
            using (var phone = new Phone().SearchSheffield())
            {
                // The Phone's properties file path is kept so a second Phone can start from the
                // same saved state.
                properties = phone.PropertiesPath;
                phone.Do("tap Filters", "switch HGV", "switch Shop", "tap \"Apply Filters\"");

                var viewModel = phone.ViewModel<ShowStationsPageViewModel>();
                Assert.True(viewModel.FuelSiteFilter.HgvFriedly && viewModel.FuelSiteFilter.Shop);
                // The C# text matches HgvFriedly\": true, so in the file the filter is held as
                // escaped JSON inside a string value.
                Assert.Contains("HgvFriedly\\\": true", File.ReadAllText(properties));
            }

            // This Phone starts from the saved properties, so the switches come back as they were
            // applied: HGV and Shop on, LCV still off.
            using (var phone = new Phone(properties: properties).SearchSheffield())
            {
                var shown = phone.Do("tap Filters", "show");
                Assert.Contains("switch on  HGV", shown);
                Assert.Contains("switch on  Shop", shown);
                Assert.Contains("switch off LCV", shown);
            }
        }

        [Fact]
        public void CardsKeepOneSelectedAndTieredCardsShowTheirTiers()
        {
            using var phone = new Phone().SearchSheffield();
            phone.Do("tap Filters", "tap \"Choose a card\"");
            var cards = phone.ViewModel<CardsPageViewModel>();
            var filter = cards.FuelSiteFilter;

            // Switching one card on leaves it as the only selected card and turns Show All off.
            var shown = phone.Do("switch \"Dorvonia One Fuel\"", "show");
            Assert.Equal(new[] { "Dorvonia One Fuel" }, filter.Products.Where(x => x.IsSelected).Select(x => x.Item.Name));
            Assert.Contains("switch off Show All", shown);

            phone.Do("switch \"Show All\"");
            var card = filter.Products.Single(x => x.IsSelected).Item;
            // With Show All on, a single selected entry remains, and its card has all three tiers
            // set.
            Assert.True(card.Tier1 && card.Tier2 && card.Tier3);

            // Switching off the one selected card does not leave none selected: after half a
            // second it is still on.
            phone.Do("switch \"Dorvonia One Fuel\"", "wait 0.5");
            Assert.True(filter.Products.Single(x => x.Item.Name == "Dorvonia One Fuel").IsSelected);

            phone.Do("back");
            // Going back, the filters page shows the chosen card as its link.
            Assert.Contains("link: Dorvonia One Fuel", phone.Do("show"));

            phone.Do("tap \"Choose a card\"", "switch \"Dorvonia Monitor\"");
            // cards is the view model read before going back, so this checks that earlier
            // instance, whose selection is unchanged.
            Assert.Equal("Dorvonia One Fuel", cards.SelectedProduct.Item.Name);
        }

        [Fact]
        public void StationListShowsTheVisibleSitesWithTheirActions()
        {
            using var phone = new Phone().SearchSheffield();
            phone.Do("tap \"Plan journey\"", "type To Leeds\\n", "tap List");

            var shown = phone.Do("show");
            Assert.IsType<StationListPage>(phone.Host.CurrentPage);
            Assert.True(phone.ViewModel<StationListPageViewModel>().IsListVisible);
            Assert.DoesNotContain("No sites found", shown);
            Assert.Contains("text: JET petrol station", shown);
            Assert.Contains("text: Peel Ave, Durkar, Wakefield, WF2 7UA", shown);
            // Each of the three listed sites carries its own Set Waypoint link.
            Assert.Equal(3, shown.Split('\n').Count(x => x.Contains("link: Set Waypoint")));

            // The trailing 1 picks among the links that share this name, and the site it picks is
            // site 4.
            Assert.Contains("link: Remove Waypoint", phone.Do("tap \"Set Waypoint\" 1", "show"));
            // The list page sits on the modal stack, so the map page is still last on the
            // NavigationStack and its view model is read from there.
            var map = (ShowStationsPageViewModel)phone.Host.App.MainPage.Navigation.NavigationStack.Last().BindingContext;
            Assert.Equal("4", map.WaypointFuelSite.Id);

            phone.Do("tap \"Remove Waypoint\"");
            Assert.Null(map.WaypointFuelSite);

            phone.Do("back");
            // Back from the list returns to the map page.
            Assert.IsType<ShowStationsPage>(phone.Host.CurrentPage);
        }
    }
}
