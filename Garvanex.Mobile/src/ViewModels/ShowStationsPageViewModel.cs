/*
 * Drives a map page that finds fuel sites around a searched place or the device's location, or
 * along a planned route, and shows them as pins grouped into clusters. Searches fill
 * VisibleFuelSites through paged service calls. Raising the static OnRenderingPins event feeds a
 * throttled stream whose handler clusters those sites for VisibleRegion and rebuilds Pins on the
 * main thread. A route request built from LocationFrom, LocationTo and the filter sets
 * CurrentRoutePoints, draws a polyline overlay and swaps in the route's sites; one selected site
 * can be made a waypoint and the route recalculated. A shared lock guards the site list and radius
 * buffer between the main thread and the render stream.
 */
using Autofac;
using Garvanex.Sdk;
using Garvanex.Sdk.FuelSites.List;
using Garvanex.Sdk.Products.List;
using Garvanex.Sdk.Products;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Garvanex.Mobile.Controls.Commands;
using Garvanex.Mobile.Controls.CustomUnifiedMaps;
using Garvanex.Mobile.Controls.CustomUnifiedMaps.Annotations;
using Garvanex.Mobile.Controls.Pins;
using Garvanex.Mobile.Core;
using Garvanex.Mobile.Core.Services;
using Garvanex.Mobile.Infrastructure;
using Garvanex.Mobile.Infrastructure.Extensions;
using Garvanex.Mobile.Models.FuelSites;
using Garvanex.Sdk.Route;
using Plugin.Geolocator;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Application = Xamarin.Forms.Application;
using Device = Xamarin.Forms.Device;
using Microsoft.AppCenter.Analytics;
using Garvanex.Sdk.Images;
using Microsoft.AppCenter.Crashes;
using Garvanex.Sdk.Route.FindRouteDirections;
using System.Reactive;
using Garvanex.Mobile.ViewModels.Shared;
using AppSettings = Garvanex.Mobile.AppSettings;
using MvvmHelpers;


namespace Garvanex.Mobile.ViewModels
{

    /// <summary>
    /// View model for the station map, bound by the page and also handed to the list page.
    /// Navigation callbacks set up location tracking and start searches, and commands run searches,
    /// routing and pin selection.
    /// </summary>
    public class ShowStationsPageViewModel : BindableBase, INavigatingAware, INavigatedAware
    {
        private readonly IGarvanexClient garvanexClient;
        private readonly IFuelSiteClusterManager fuelSiteClusterManager;
        private readonly IFuelSiteService fuelSiteService;
        private readonly IPinImageCache imageCache;
        private readonly ICardImageCache cardCache;
        private readonly INativeMapOpeningService mapOpener;
        private readonly INavigationService navigationService;
        private readonly IPageDialogService pageDialogs;
        private readonly IPermissionsHandler permissionsHandler;
        /// <summary>
        /// Throttled view of OnRenderingPins. A burst of render requests yields one callback, 250
        /// ms after the last request in the burst.
        /// </summary>
        private readonly IObservable<EventPattern<EventArgs>> pinRenderStream;

        private bool _gotLocation;
        private string _placeholderText;
        private bool _showDestinationEntry;
        private bool _showInAppButton;
        private bool _showLaunchInAppButton;
        private bool _showPetrolStationsButton;
        /// <summary>
        /// False until the first visible-region change; that first change only flips this flag and
        /// re-raises InitialFromCoordinates, with no rendering.
        /// </summary>
        private bool canFetchFuelSites;

        // Used for the native map opening service
        private List<LatLng> CurrentRoutePoints;

        private FuelSiteDirectionsMode fuelSiteDirectionMode;
        private FuelSiteFilter fuelSiteFilter;
        private bool hasRoute;
        /// <summary>
        /// Image list fetched on a normal navigation; it is passed to ClusteredFuelSitePin when
        /// building cluster pins and stays null if the fetch failed.
        /// </summary>
        private FindImagesResponse images;
        private LatLng initialFromCoordinates;
        /// <summary>
        /// Set once the first post-startup search has been triggered from a region change, so that
        /// automatic search happens only once.
        /// </summary>
        private bool initialLocationSet;
        /// <summary>
        /// Set in the finally of PopulateProductsAsync, even when loading failed, so region changes
        /// may start the first automatic search.
        /// </summary>
        private bool productsSet;
        private bool isEVFeatureEnabled;
        private string locationFrom;
        private string locationTo;
        /// <summary>
        /// Recent bounding-box radii used by RenderClusters to skip re-clustering when the zoom
        /// barely changed; ResetMapRadiusBuffer pushes a sentinel to force the next render.
        /// </summary>
        private readonly RingBuffer<double> mapRadiusBuffer;
        /// <summary>
        /// Recent visible regions; only the front entry is read, to tell whether the map moved
        /// since the last change.
        /// </summary>
        private readonly RingBuffer<MapRegion> mapRegionBuffer;
        private FuelSite selectedFuelSite;
        private bool showSearchArea;
        private bool canGetLocation;
        private ObservableCollection<FuelSite> visibleFuelSites;
        private MapRegion visibleRegion;
        private FuelSite waypointFuelSite;
        private List<Product> productList;
        private LatLng? coordinates;
        private BusyIndicatorController busyIndicator;
        /// <summary>
        /// Static lock taken by RenderClusters on the throttle's thread and by ReorderVisibleSites
        /// and ResetMapRadiusBuffer on the main thread.
        /// </summary>
        private static object _lockObject;

        /// <summary>
        /// Subscription to pinRenderStream, created on the first OnNavigatingTo and reused on later
        /// navigations so RenderClusters is not subscribed twice.
        /// </summary>
        internal protected IDisposable pinRenderSubscriptionToken;

        public ObservableCollection<FuelSite> VisibleFuelSites
        {
            get { return visibleFuelSites; }
            set { SetProperty(ref visibleFuelSites, value); }
        }

        public FuelSiteDirectionsMode FuelSiteDirectionMode
        {
            get => fuelSiteDirectionMode;
            set => SetProperty(ref fuelSiteDirectionMode, value);
        }

        public bool CanGetLocation
        {
            get => canGetLocation;
            set => SetProperty(ref canGetLocation, value);
        }

        public bool HasRoute
        {
            get { return hasRoute; }
            // The setter recomputes FuelSiteDirectionMode after the change, as do the
            // SelectedFuelSite and WaypointFuelSite setters, so the mode tracks all three values.
            set
            {
                SetProperty(ref hasRoute, value);
                SetDirectionsMode();
            }
        }

        public bool ShowSearchArea
        {
            get { return showSearchArea; }
            set { SetProperty(ref showSearchArea, value); }
        }

        public string PlaceholderText
        {
            get { return _placeholderText; }
            set { SetProperty(ref _placeholderText, value); }
        }

        public bool IsEVFeatureEnabled
        {
            get => isEVFeatureEnabled;
            set => SetProperty(ref isEVFeatureEnabled, value);
        }

        public FuelSite SelectedFuelSite
        {
            get => selectedFuelSite;
            set
            {
                SetProperty(ref selectedFuelSite, value);
                SetDirectionsMode();
            }
        }

        public FuelSite WaypointFuelSite
        {
            get => waypointFuelSite;
            set
            {
                SetProperty(ref waypointFuelSite, value);
                SetDirectionsMode();
            }
        }

        public bool ShowLaunchInAppButton
        {
            get => _showLaunchInAppButton;
            set => SetProperty(ref _showLaunchInAppButton, value);
        }

        public bool ShowPetrolStationsButton
        {
            get => _showPetrolStationsButton;
            set => SetProperty(ref _showPetrolStationsButton, value);
        }

        public bool ShowInAppButton
        {
            get => _showInAppButton;
            set => SetProperty(ref _showInAppButton, value);
        }

        public bool ShowDestinationEntry
        {
            get => _showDestinationEntry;
            set => SetProperty(ref _showDestinationEntry, value);
        }

        public string LocationFrom
        {
            get => locationFrom;
            set => SetProperty(ref locationFrom, value);
        }

        public string LocationTo
        {
            get => locationTo;
            set => SetProperty(ref locationTo, value);
        }

        public bool GotLocation
        {
            get => _gotLocation;
            set => SetProperty(ref _gotLocation, value);
        }

        public MapRegion VisibleRegion
        {
            get => visibleRegion;
            set => SetProperty(ref visibleRegion, value);
        }

        /// <summary>
        /// Raised when a cluster pin, or a waypoint pin that wraps a cluster, is tapped; the page
        /// receives the pin.
        /// </summary>
        public event ClusterClickedEventHandler OnClusterClicked;
        /// <summary>
        /// Raised with the full list of route points each time a route is calculated.
        /// </summary>
        public event RouteChangedEventHandler OnRouteChanged;
        /// <summary>
        /// Raised when the journey planner closes, with the field value of initialFromCoordinates
        /// as the position to return the map to.
        /// </summary>
        public event OnPlanJourneyRemovedEventHandler OnPlanJourneyRemoved;

        /// <summary>
        /// Static render request: every search, reorder or region change raises it, and
        /// RenderClusters runs from the throttled stream built over it.
        /// </summary>
        public static event EventHandler<EventArgs> OnRenderingPins;

        /// <summary>
        /// Pins currently on the map; PlotPins replaces its whole contents, while waypoint marking
        /// swaps single pins in place.
        /// </summary>
        public ObservableRangeCollection<MapPin> Pins { get; }
        public ObservableCollection<IMapOverlay> Overlays { get; }

     
        public FuelSiteFilter FuelSiteFilter
        {
            get => fuelSiteFilter;
            set => SetProperty(ref fuelSiteFilter, value);
        }

        public List<Product> ProductList
        {
            get => productList;
            set => SetProperty(ref productList, value);
        }

        public LatLng InitialFromCoordinates
        {
            get { return initialFromCoordinates; }
            set { SetProperty(ref initialFromCoordinates, value); }
        }

        public LatLng? Coordinates
        {
            get { return coordinates; }
            set { SetProperty(ref coordinates, value); }
        }

        public bool CanFetchFuelSites
        {
            get { return canFetchFuelSites; }
            set { SetProperty(ref canFetchFuelSites, value); }
        }

        public DebouncedDelegateCommand GetLocationCommand { get; }
        public DebouncedDelegateCommand OpenMapCommand { get; }
        public DebouncedDelegateCommand ShowRouteCommand { get; }
        /// <summary>
        /// Unlike the other commands this one has a public setter, so it can be replaced after
        /// construction.
        /// </summary>
        public DebouncedDelegateCommand PlanJourneyCommand { get; set; }
        public DebouncedDelegateCommand GetDirectionsToFuelSiteCommand { get; }
        public DebouncedDelegateCommand AddFuelSiteToRouteCommand { get; }
        public DebouncedDelegateCommand RemoveFuelSiteFromRouteCommand { get; }
        public DebouncedDelegateCommand FindPetrolStationsCommand { get; }
        public DebouncedDelegateCommand ShowFiltersCommand { get; }
        public DebouncedDelegateCommand CloseJourneyPlannerCommand { get; }
        public DebouncedDelegateCommand ShowListViewCommand { get; }
        public DebouncedDelegateCommand SearchAreaCommand { get; }
        public DelegateCommand<object> PinClickedCommand { get; }
        public DelegateCommand<object> PinLongClickedCommand { get; }
        public DelegateCommand<object> MapClickedCommand { get; }
        public Command<MapRegion> VisibleRegionChangedCommand { get; }
        public DebouncedDelegateCommand GoBackCommand { get; }
        public BusyIndicatorController BusyIndicator { get => busyIndicator; set => SetProperty(ref busyIndicator, value); }

        public ShowStationsPageViewModel(
            INavigationService navigationService,
            IGarvanexClient garvanexClient,
            IFuelSiteService fuelSiteService,
            INativeMapOpeningService mapOpener,
            IPageDialogService pageDialogs,
            IFuelSiteClusterManager fuelSiteClusterManager,
            IPinImageCache imageCache,
            IPermissionsHandler permissionsHandler,
            ICardImageCache cardCache)
        {
            this.navigationService = navigationService;
            this.garvanexClient = garvanexClient;
            this.fuelSiteService = fuelSiteService;
            this.mapOpener = mapOpener;
            this.pageDialogs = pageDialogs;
            this.fuelSiteClusterManager = fuelSiteClusterManager;
            this.imageCache = imageCache;
            this.permissionsHandler = permissionsHandler;
            this.cardCache = cardCache;

            // Initial visibility state: planner fields hidden, no location fix yet, and no "search
            // this area" prompt.
            ShowDestinationEntry = false;
            ShowLaunchInAppButton = false;
            GotLocation = false;
            ShowSearchArea = false;

            BusyIndicator = new BusyIndicatorController();

            // The predicate passed here and on PlanJourneyCommand, FindPetrolStationsCommand and
            // ShowRouteCommand is false while BusyIndicator reports busy.
            OpenMapCommand = new DebouncedDelegateCommand(ExecuteOpenMapCommand, (() => !BusyIndicator.IsBusy));
            ShowListViewCommand = new DebouncedDelegateCommand(ExecuteShowListViewCommand);
            ShowFiltersCommand = new DebouncedDelegateCommand(ExecuteShowFiltersCommand);
            PlanJourneyCommand = new DebouncedDelegateCommand(ExecutePlanJourneyCommand, () => !BusyIndicator.IsBusy);
            GetDirectionsToFuelSiteCommand = new DebouncedDelegateCommand(ExecuteGetDirectionsToFuelSiteCommand);
            AddFuelSiteToRouteCommand = new DebouncedDelegateCommand(ExecuteAddFuelSiteToRouteCommand);
            RemoveFuelSiteFromRouteCommand = new DebouncedDelegateCommand(ExecuteRemoveFuelSiteFromRouteCommand);
            FindPetrolStationsCommand = new DebouncedDelegateCommand(ExecuteFindPetrolStationsCommand, () => !BusyIndicator.IsBusy);
            ShowRouteCommand = new DebouncedDelegateCommand(ExecuteShowRouteCommand, () => !BusyIndicator.IsBusy);
            CloseJourneyPlannerCommand = new DebouncedDelegateCommand(ExecuteCloseJourneyPlannerCommand);
            GetLocationCommand = new DebouncedDelegateCommand(ExecuteGetLocationCommand);
            // Wraps the async search so the command can run it; callers that need to wait call
            // ExecuteSearchAreaAsync directly.
            SearchAreaCommand = new DebouncedDelegateCommand((async () => await ExecuteSearchAreaAsync()));
            PinClickedCommand = new DelegateCommand<object>((x => ExecutePinClickedCommand(x as MapPin)));
            // A long press is routed to the same handler as a tap.
            PinLongClickedCommand = new DelegateCommand<object>((x => ExecutePinClickedCommand(x as MapPin)));
            // Only Position arguments clear the selection; map clicks with any other payload are
            // ignored.
            MapClickedCommand = new DelegateCommand<object>(x =>
            {
                if (x is Position p)
                {
                    ExecuteMapClickedCommand(p);
                }
            });
            GoBackCommand = new DebouncedDelegateCommand(ExecuteGoBackCommand);
            VisibleRegionChangedCommand = new Command<MapRegion>(ExecuteVisibleRegionChanged);

            Pins = new ObservableRangeCollection<MapPin>();
            // Re-raises PropertyChanged for the Pins property itself on every collection change,
            // so bindings to the property refresh too.
            Pins.CollectionChanged += (sender, args) => RaisePropertyChanged(nameof(Pins));
            Overlays = new ObservableCollection<IMapOverlay>();

            PlaceholderText = "City, town, postcode";

            // Uses the filter saved in AppSettings when there is one, then clears its product
            // selection; OnNavigatingTo reloads products when Products is null or Clear is set.
            FuelSiteFilter = AppSettings.FuelSiteFilter ?? new FuelSiteFilter();
            FuelSiteFilter.ClearProducts();

            // Both buffers keep the three most recent values.
            mapRegionBuffer = new RingBuffer<MapRegion>(3);
            mapRadiusBuffer = new RingBuffer<double>(3);
            _lockObject = new object();
            CurrentRoutePoints = new List<LatLng>();
            // Hooks the static OnRenderingPins event into an observable and throttles it, so rapid
            // region changes cause one re-cluster instead of many.
            pinRenderStream = Observable.FromEventPattern<EventArgs>(
                x => OnRenderingPins += x,
                x => OnRenderingPins -= x).Throttle(TimeSpan.FromMilliseconds(250));

            // bool.Parse accepts only "True" or "False" (case-insensitive, surrounding whitespace
            // allowed) and throws on any other string, which would fail construction.
            IsEVFeatureEnabled = bool.Parse(Api.IsFeatureIsEvEnabled());
        }

        private void ExecuteGoBackCommand()
        {
            navigationService.GoBackAsync();
        }

        /// <summary>
        /// async void navigation callback. It reads the incoming parameters, loads products when
        /// needed, and on a RefineResults return saves the filter and searches again; otherwise it
        /// fetches the image list.
        /// </summary>
        public async void OnNavigatingTo(INavigationParameters parameters)
        {
            try
            {
                // Records whether the always-on location permission is granted so the UI can show
                // or hide the get-location control.
                if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationAlways) !=
                    PermissionStatus.Granted)
                {
                    CanGetLocation = false;
                }
                else
                {
                    CanGetLocation = true;
                }

                BusyIndicator.AddBusy();

                // The token survives repeat navigations to this page, so only the first visit
                // subscribes RenderClusters to the throttled stream.
                if (pinRenderSubscriptionToken == null)
                {
                    pinRenderSubscriptionToken = pinRenderStream
                        .Subscribe(pattern =>
                            {
                                RenderClusters();
                            },
                            exception =>
                            {
                            },
                            () =>
                            {
                            });
                }
                if (parameters.ContainsKey("searchLocation"))
                {
                    LocationFrom = (string)parameters["searchLocation"];
                }

                if (parameters.ContainsKey("Coordinates"))
                {
                    // Sets the field directly, so no change notification is raised here; the first
                    // region change re-raises InitialFromCoordinates later.
                    initialFromCoordinates = (LatLng)parameters["Coordinates"];
                }

                if (parameters.ContainsKey("FuelSiteFilter"))
                {
                    if (parameters["FuelSiteFilter"] is FuelSiteFilter filter)
                    {
                        FuelSiteFilter = filter;
                    }
                }

                // Products are reloaded on the main thread; the 500 ms pause gives the map time
                // before the area search, and the busy mark is removed afterwards.
                if (FuelSiteFilter.Products == null || FuelSiteFilter.Clear == true)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await PopulateProductsAsync();
                        await Task.Delay(500);
                        SearchAreaCommand.Execute();

                        BusyIndicator.RemoveBusy();
                    });
                }

                // RefineResults marks a return carrying a changed filter. The filter is persisted
                // to application properties, then either the area is searched again (no journey
                // planner open) or the route is recalculated with the new filter.
                if (parameters.ContainsKey("RefineResults"))
                {
                    AppSettings.FuelSiteFilter = FuelSiteFilter;
                    await Application.Current.SavePropertiesAsync();

                    if (!ShowDestinationEntry)
                    {
                        // Clearing pins and resetting the radius buffer makes the next render
                        // redraw, even when the zoom level has not changed.
                        Pins.Clear();
                        ResetMapRadiusBuffer();
                        SearchAreaCommand.Execute();
                    }

                    if (ShowDestinationEntry)
                    {
                        ShowRouteCommand.Execute();
                    }
                }
                else
                {
                    try
                    {
                        // A failed image-list fetch is only reported; images stays as it was and
                        // cluster pins are built without it.
                        images = await this.garvanexClient.Images.ListImagesAsync();
                    }
                    catch (Exception e)
                    {
                        Crashes.TrackError(e);
                    }
                }
            }
            finally
            {
                // The busy mark is held at least 500 ms more, whatever path the method took.
                await Task.Delay(500);
                BusyIndicator.RemoveBusy();
            }
        }

        /// <summary>
        /// Starts continuous location updates and runs an area search each time the page is shown;
        /// errors are reported to Crashes and not shown to the user.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                try
                {
                    // With Plugin.Geolocator the desired accuracy is in metres.
                    CrossGeolocator.Current.DesiredAccuracy = 50;
                    // Unsubscribing before subscribing keeps a single handler attached when the
                    // page is navigated to more than once.
                    CrossGeolocator.Current.PositionChanged -= CurrentOnPositionChanged;
                    CrossGeolocator.Current.PositionChanged += CurrentOnPositionChanged;
                    if (!CrossGeolocator.Current.IsListening)
                    {
                        // Updates at most once a second and after at least 1 metre of movement,
                        // with heading, and may continue in the background.
                        await CrossGeolocator.Current.StartListeningAsync(TimeSpan.FromSeconds(1), 1, true,
                            new Plugin.Geolocator.Abstractions.ListenerSettings
                            {
                                ActivityType = Plugin.Geolocator.Abstractions.ActivityType.OtherNavigation,
                                AllowBackgroundUpdates = true
                            });
                    }

                    // The search runs on the main thread because it replaces bound collections and
                    // pins.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await ExecuteSearchAreaAsync();
                    });
                }
                catch (Exception e)
                {
                    Crashes.TrackError(e);
                }
            }
            finally
            {
                await Task.Delay(500);
                BusyIndicator.RemoveBusy();
            }
        }

        /// <summary>
        /// Stops tracking when leaving the page; the matching subscription and listening start
        /// again in OnNavigatedTo.
        /// </summary>
        public async void OnNavigatedFrom(INavigationParameters parameters)
        {
            BusyIndicator.RemoveBusy();
            CrossGeolocator.Current.PositionChanged -= CurrentOnPositionChanged;
            await CrossGeolocator.Current.StopListeningAsync();
        }

        /// <summary>
        /// Caches the latest fix in Coordinates, which RetrieveCurrentLocationAsync returns in
        /// preference to asking for a new position.
        /// </summary>
        private void CurrentOnPositionChanged(object sender, Plugin.Geolocator.Abstractions.PositionEventArgs e)
        {
            if (e?.Position == null)
            {
                return;
            }

            Coordinates = new LatLng(e.Position.Latitude, e.Position.Longitude);
        }

        /// <summary>
        /// Reloads all products page by page, keeps each product's previous IsSelected by Id, makes
        /// sure at least one is selected, then sorts by Order and publishes the plain items to
        /// ProductList. Errors are only reported, and productsSet is set either way.
        /// </summary>
        async Task PopulateProductsAsync()
        {
            try
            {
                var skip = 0;
                var take = 100;

                // Lowering Clear first means OnNavigatingTo will not reload again while Products
                // is filled.
                FuelSiteFilter.Clear = false;

                // Snapshot of the previous selection so reloaded products keep their IsSelected
                // state by Id; null when the filter had no products.
                var oldProducts = FuelSiteFilter.Products?.ToList();
                FuelSiteFilter.Products = new List<SelectableItemWrapper<Product>>();
                while (true)
                {
                    // Stops when the previous page was short: a first page of 60 with take 100
                    // gives skip 60, so no second request. Once skip reaches take or more, paging
                    // instead ends on an empty page.
                    if (skip > 0 && skip < take)
                        break;

                    var products = await garvanexClient.Products.ListAsync(skip, take);

                    if (products.Products == null || !products.Products.Any())
                    {
                        break;
                    }

                    // Null when there was no old list; then the Allstar default below may apply.
                    var anySelected = oldProducts?.Any(x => x.IsSelected == true);

                    foreach (var product in products.Products)
                    {
                        // Matches the old selection by Id, so a product that was ticked stays
                        // ticked after reloading.
                        var isSelected = oldProducts?.FirstOrDefault(x => x.Item.Id == product.Id)?.IsSelected == true;

                        // When nothing was selected before and Api.IsAllstar() returns true,
                        // product "51" starts selected.
                        if (anySelected != true && (Api.IsAllstar() && product.Id == "51"))
                        {
                            isSelected = true;
                        }

                        try
                        {
                            // A product whose card image cannot be resolved throws here and is
                            // left out of the list, since the empty catch skips it.
                            var imgFile = await cardCache.GetFilePathForUriAsync(product.ImageUrl);
                            FuelSiteFilter.Products.Add(new SelectableItemWrapper<Product>
                            {
                                Order = product.Order,
                                IsSelected = isSelected,
                                Item = new Product(product.Id, product.Name, imgFile, product.HasTiers)
                            });
                        }
                        catch (Exception)
                        {
                        }
                    }

                    skip += products.Products.Count;
                }

                // If nothing ended up selected, the product with the lowest Order is selected so
                // searches always have at least one product; nothing happens when the list is
                // empty.
                if (FuelSiteFilter.Products.All(x => !x.IsSelected))
                {
                    var firstProduct = FuelSiteFilter.Products.OrderBy(y => y.Order).FirstOrDefault();
                    if (firstProduct != null)
                    {
                        firstProduct.IsSelected = true;
                    }
                }

                FuelSiteFilter.Products =
                    FuelSiteFilter.Products.OrderBy(x => x.Order).ToList();

                ProductList = FuelSiteFilter.Products.Select(x => x.Item).ToList();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            finally
            {
                productsSet = true;
            }
        }

        /// <summary>
        /// Sorts the visible sites by name into a new collection, then forces and requests a
        /// re-render.
        /// </summary>
        void ReorderVisibleSites()
        {
            // The lock is held while the list is swapped so RenderClusters never reads it
            // mid-change. ResetMapRadiusBuffer takes the same lock again, which Monitor allows on
            // the same thread.
            lock (_lockObject)
            {
                Pins.Clear();

                // OrderBy returns a new sorted sequence; the bound collection is replaced rather
                // than sorted in place.
                var newList = VisibleFuelSites.OrderBy(x => x.Name).ToList();
                VisibleFuelSites = new ObservableCollection<FuelSite>(newList);
                ResetMapRadiusBuffer();
                OnRenderingPins?.Invoke(this, EventArgs.Empty);
            }
        }

        void RenderClusters()
        {
            // Runs on a pool thread, so it takes the lock the main thread holds while it reorders
            // the sites or resets the radius buffer.
            lock (_lockObject)
            {
                if (VisibleRegion == null || VisibleFuelSites == null || !VisibleFuelSites.Any())
                {
                    return;
                }

                // Compares against the last rendered radius. For example, front 3.02 and new 3.05
                // differ by 0.03, so rendering is skipped; after a reset the front is -9999, so
                // any real radius renders.
                double? previousRadius = mapRadiusBuffer.IsEmpty ? null : mapRadiusBuffer.Front();
                var newRadius = VisibleRegion.ToRadiusOfBoundingBox();

                if (previousRadius != null && Math.Abs(previousRadius.Value - newRadius) < 0.1)
                    return;

                // Clusters are built from a copy of the site list taken under the lock, so the
                // main thread can replace VisibleFuelSites while pins are plotted.
                var clusters = fuelSiteClusterManager.GenerateClusters(VisibleRegion, VisibleFuelSites.ToList());
                // Pins are bound UI state, so plotting is sent to the main thread; the new radius
                // is recorded right away and does not wait for plotting.
                Device.BeginInvokeOnMainThread(async () => { await PlotPins(clusters); });
                mapRadiusBuffer.PushFront(newRadius);
            }
        }

        /// <summary>
        /// Handles each map move or zoom: records the region, requests a render, triggers the first
        /// automatic search once products are ready, and otherwise shows the "search this area"
        /// prompt when the region differs from the previous one.
        /// </summary>
        void ExecuteVisibleRegionChanged(MapRegion region)
        {
            if (region == null)
            {
                return;
            }

            // Reads the previous front before pushing, so the comparison below is with the region
            // from before this change.
            var existingRegion = mapRegionBuffer.IsEmpty ? null : mapRegionBuffer.Front();
            mapRegionBuffer.PushFront(region);

            // With a route shown, only a re-render is requested; no search prompt or automatic
            // search happens.
            if (HasRoute)
            {
                OnRenderingPins?.Invoke(this, EventArgs.Empty);
                return;
            }

            if (!CanFetchFuelSites)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CanFetchFuelSites = true;
                    RaisePropertyChanged(nameof(InitialFromCoordinates));
                });
                return;
            }

            OnRenderingPins?.Invoke(this, EventArgs.Empty);

            // First change after products load: runs the search once and hides the prompt, since
            // the results match the area.
            if (!initialLocationSet && productsSet == true)
            {
                initialLocationSet = true;
                ShowSearchArea = false;
                SearchAreaCommand.Execute();
                return;
            }

            // A first region, or one equal to the previous, needs no prompt.
            if (existingRegion == null || existingRegion.Equals(region))
            {
                ShowSearchArea = false;
            }
            else
            {
                ShowSearchArea = true;
            }
        }

        /// <summary>
        /// Turns the typed LocationFrom into InitialFromCoordinates; on failure it alerts and
        /// reports, leaving the old coordinates in place.
        /// </summary>
        async Task GeocodeFromLocation()
        {
            if (LocationFrom.IsNullOrWhiteSpace())
                return;

            try
            {
                var response = await garvanexClient.Routes.GeocodeLocationNameAsync(LocationFrom);
                InitialFromCoordinates = response.Position;
                RaisePropertyChanged(nameof(InitialFromCoordinates));
            }
            catch (Exception e)
            {
                await pageDialogs.DisplayAlertAsync("Location not available",
                    "We could not determine the location from your search term, please try again.", "OK");
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Prefers the cached fix from position updates; otherwise asks for one position with a 5
        /// second timeout and caches it.
        /// </summary>
        async Task<LatLng> RetrieveCurrentLocationAsync()
        {
            if (Coordinates != null)
            {
                return Coordinates.Value;
            }

            var location = await CrossGeolocator.Current.GetPositionAsync(TimeSpan.FromSeconds(5), null, false);
            Coordinates = new LatLng(location.Latitude, location.Longitude);
            return Coordinates.Value;
        }

        async Task SetCurrentLocationAsync()
        {
            try
            {
                // Any failure from permission checks, timeouts or the geolocator reaches the catch
                // below.
                var location = await RetrieveCurrentLocationAsync();

                // Centres the visible region on the fix with a radius of 5; the area search later
                // reads this region.
                VisibleRegion =
                    new MapRegion(new Position(location.Latitude, location.Longitude), 5);
                
                InitialFromCoordinates = new LatLng(location.Latitude, location.Longitude);
                RaisePropertyChanged(nameof(InitialFromCoordinates));

                GotLocation = true;
            }
            catch (Exception e)
            {
                // Reported, then passed on, so the caller shows its alert and stops the search.
                Crashes.TrackError(e);
                throw;
            }
        }

        /// <summary>
        /// Rebuilds every pin: route start and end markers, single sites, and clusters. The
        /// waypoint site is shown as a waypoint pin whether it appears alone or inside a cluster.
        /// Failures are reported and leave Pins partly built.
        /// </summary>
        async Task PlotPins(FuelSiteClusteringResult clusteringResult)
        {
            try
            {
                // Cleared before the first await so stale pins go at once; the new set is added in
                // one range.
                Pins.Clear();

                var pinsToAdd = new List<MapPin>();

                if (CurrentRoutePoints != null && CurrentRoutePoints.Any())
                {
                    // Start and end of the route; both come from one point when the route has a
                    // single point.
                    pinsToAdd.Add(new WaypointPin(CurrentRoutePoints.First()));
                    pinsToAdd.Add(new WaypointPin(CurrentRoutePoints.Last()));
                }

                foreach (var unclustered in clusteringResult.Unclustered)
                {
                    if (WaypointFuelSite != null && unclustered.Id == WaypointFuelSite.Id)
                    {
                        pinsToAdd.Add(new FuelSiteWaypointPin(WaypointFuelSite));
                    }
                    else
                    {
                        pinsToAdd.Add(await FuelSitePin.GenerateFuelSitePinAsync(unclustered, imageCache));
                    }
                }

                foreach (var cluster in clusteringResult.Clustered)
                {
                    // A cluster whose pin comes back null is left off the map.
                    var pin = await ClusteredFuelSitePin.GenerateFuelSitePinAsync(cluster.FuelSites, imageCache, images);

                    if (pin != null)
                    {
                        if (WaypointFuelSite != null && cluster.FuelSites.Any(x => x.Id == WaypointFuelSite.Id))
                        {
                            pinsToAdd.Add(new FuelSiteWaypointPin(WaypointFuelSite, pin));
                        }
                        else
                        {
                            pinsToAdd.Add(pin);
                        }
                    }
                }

                Pins.AddRange(pinsToAdd);

                // Removes and re-adds each overlay in its original order, so the overlay list ends
                // unchanged but raises a remove and an add for each one after the pins change.
                var clusterOverlays = Overlays.ToList();
                foreach (var clusterOverlay in clusterOverlays)
                {
                    Overlays.Remove(clusterOverlay);
                    Overlays.Add(clusterOverlay);
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Searches around the device: setting LocationFrom to the current-location text makes
        /// FindFuelSitesAsync take its location branch.
        /// </summary>
        async void ExecuteGetLocationCommand()
        {
            try
            {
                LocationFrom = Constants.CurrentLocationText;
                await FindFuelSitesAsync();
            }
            catch (Exception e)
            {
                // After a failure the permission is checked again, and the control is hidden when
                // access is not granted.
                if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationAlways) !=
                    PermissionStatus.Granted)
                {
                    CanGetLocation = false;
                }
            }
        }

        /// <summary>
        /// Maps a tapped pin to selection and cluster events; the order of checks matters because a
        /// waypoint pin is also an IFuelSitePin.
        /// </summary>
        void ExecutePinClickedCommand(MapPin pin)
        {
            try
            {
                // A waypoint pin that wraps a cluster both selects its site and raises
                // OnClusterClicked with the waypoint pin.
                if (pin is FuelSiteWaypointPin waypointPin && waypointPin.Cluster != null)
                {
                    SelectedFuelSite = waypointPin.FuelSite;
                    OnClusterClicked?.Invoke(this, waypointPin);
                }
                else if (pin is IFuelSitePin fuelSitePin)
                {
                    SelectedFuelSite = fuelSitePin.FuelSite;
                }
                else if (pin is ClusteredFuelSitePin clusteredFuelSite)
                {
                    OnClusterClicked?.Invoke(this, clusteredFuelSite);
                }
                else
                {
                    // Any other pin, or a null from the failed cast in the command, clears the
                    // selection.
                    SelectedFuelSite = null;
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        void ExecuteMapClickedCommand(Position position)
        {
            SelectedFuelSite = null;
        }

        /// <summary>
        /// Requests a route for the current from/to, selected products, tiers and optional
        /// waypoint, draws it as a polyline and replaces the visible sites with the route's sites.
        /// It marks busy at the start; the main-thread block or the catch releases it.
        /// </summary>
        async Task CalculateRouteAsync()
        {
            try
            {
                BusyIndicator.AddBusy();

                // Selected product Ids, or an empty array when the filter has no product list.
                var productId = fuelSiteFilter.Products?.Where(x => x.IsSelected).Select(x => x.Item.Id).ToArray() ??
                                Enumerable.Empty<string>().ToArray();

                // Collects tier numbers from selected tiered products, without duplicates and
                // sorted. For example, one product with tiers 1 and 3 and another with tier 3 give
                // "1","3".
                var tiers = fuelSiteFilter.Products?.Where(x => x.IsSelected).SelectMany(x =>
                {
                    var tierList = new List<string>();

                    if (x.Item.HasTiers)
                    {
                        if (x.Item.Tier1)
                            tierList.Add("1");
                        if (x.Item.Tier2)
                            tierList.Add("2");
                        if (x.Item.Tier3)
                            tierList.Add("3");
                    }

                    return tierList;
                }).Distinct().OrderBy(x => x).ToArray() ?? Enumerable.Empty<string>().ToArray();

                var waypoints = new List<string>();

                if (WaypointFuelSite != null)
                {
                    // The waypoint is sent as the string form of its coordinates.
                    waypoints.Add(new LatLng(WaypointFuelSite.Latitude, WaypointFuelSite.Longitude).ToString());
                }

				var route =
				    await garvanexClient.Routes.FindRouteDirectionsAsync(await GenerateFindRouteDirectionsRequest(), productId,
				        tiers, waypoints.ToArray());

                CurrentRoutePoints = route.Points.ToList();
				
				// All overlays are removed, including any previous route line, before the new one
				// is built.
				var previousOverlay = Overlays.ToList();
                foreach (var overlay in previousOverlay)
                {
                    Overlays.Remove(overlay);
                }

                // Line style differs by platform: a 2-wide red line on iOS, and a 10-wide
                // DodgerBlue line elsewhere.
                var lineWidth = Device.RuntimePlatform == Device.iOS ? 2f : 10;
                var lineColor = Device.RuntimePlatform == Device.iOS ? Color.Red : Color.DodgerBlue;
                
                var routeOverlay = new PolylineOverlay
                {
                    StrokeColor = lineColor,
                    LineWidth = lineWidth
                };
                foreach (var latLng in CurrentRoutePoints)
                {
                    routeOverlay.Add(new Position(latLng.Latitude, latLng.Longitude));
                }

                // Forces the next render to redraw even when the zoom is unchanged, so route start
                // and end pins appear.
                ResetMapRadiusBuffer();

                OnRouteChanged?.Invoke(this, CurrentRoutePoints);
                
                Overlays.Add(routeOverlay);

                // The setter recomputes the directions mode for the now-present route.
                HasRoute = true;
                ShowSearchArea = false;

                // Empties the list at once so no stale area sites are clustered before the route
                // sites arrive on the main thread.
                VisibleFuelSites = new ObservableCollection<FuelSite>();
                
                Device.BeginInvokeOnMainThread(() =>
                {
	                VisibleFuelSites = new ObservableCollection<FuelSite>(route.Sites.Select(x => x.ToMobileFuelSite()));

	                // Sorts the route sites and requests a render, which plots them with the route
	                // endpoints.
	                ReorderVisibleSites();
	                
	                // Releases the AddBusy at the start of this method; on failure the catch does.
	                BusyIndicator.RemoveBusy();
                });
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                BusyIndicator.RemoveBusy();
                await pageDialogs.DisplayAlertAsync("Unable to plot route",
                    "Sorry, we were unable to plot your route, please ensure your from and to are correct", "OK");
            }
        }

        /// <summary>
        /// Pushes -9999, which no real radius is within 0.1 of, so the next RenderClusters always
        /// re-clusters.
        /// </summary>
        void ResetMapRadiusBuffer()
        {
            lock (_lockObject)
            {
                mapRadiusBuffer.PushFront(-9999);
            }
        }

        /// <summary>
        /// Leaves journey-planner mode: hides planner controls, drops the route points, waypoint
        /// markers and overlays, raises OnPlanJourneyRemoved, and searches around LocationFrom
        /// again.
        /// </summary>
        async void ExecuteCloseJourneyPlannerCommand()
        {
            try
            {
                ShowPetrolStationsButton = false;
                ShowLaunchInAppButton = false;
                ShowDestinationEntry = false;
                // HasRoute is cleared before FindFuelSitesAsync, so that search does not
                // recalculate a route.
                HasRoute = false;
                ShowSearchArea = true;

                CurrentRoutePoints?.Clear();
                LocationTo = string.Empty;

                OnPlanJourneyRemoved?.Invoke(this, initialFromCoordinates);

                var previousWaypoints = Pins.Where(x => x is WaypointPin).ToList();
                foreach (var waypoint in previousWaypoints)
                    Pins.Remove(waypoint);

                var overlays = Overlays.ToList();
                foreach (var overlay in overlays)
                    Overlays.Remove(overlay);

                PlaceholderText = "City, town, postcode";

                await FindFuelSitesAsync();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Clears the selection and opens the filter page with the current filter object;
        /// OnNavigatingTo handles a return that carries RefineResults.
        /// </summary>
        void ExecuteShowFiltersCommand()
        {
            SelectedFuelSite = null;
            navigationService.NavigateAsync("FilterPage",
                new NavigationParameters
                {
                    {"FuelSiteFilter", FuelSiteFilter}
                }, true);
        }

        /// <summary>
        /// Passes this instance itself, so the list page works on the same VisibleFuelSites.
        /// </summary>
        void ExecuteShowListViewCommand()
        {
            navigationService.NavigateAsync("StationListPage",
                new NavigationParameters {{"ShowStationsPageViewModel", this}}, true);
        }

        /// <summary>
        /// Searches around LocationFrom; on Android a second area search follows, with a forced
        /// redraw.
        /// </summary>
        async void ExecuteFindPetrolStationsCommand()
        {
            try
            {
                await FindFuelSitesAsync();

                if (Device.RuntimePlatform == Device.Android)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        ResetMapRadiusBuffer();
                        await ExecuteSearchAreaAsync();
                    });
                }
            }
            catch (Exception e)
            {
                await pageDialogs.DisplayAlertAsync("Sites not available",
                    "We could not determine any sites near your location, please try again.", "OK");
            }
        }

        /// <summary>
        /// Only switches the UI into planner mode; no route is requested until ShowRouteCommand
        /// runs.
        /// </summary>
        void ExecutePlanJourneyCommand()
        {
            ShowDestinationEntry = true;
            ShowPetrolStationsButton = true;
            PlaceholderText = "From";
        }

        /// <summary>
        /// Opens the platform maps app with directions to the selected site; does nothing when none
        /// is selected.
        /// </summary>
        async void ExecuteGetDirectionsToFuelSiteCommand()
        {
            if (SelectedFuelSite != null)
                await mapOpener.OpenMapsDirectionsToFuelSiteAsync(new LatLng(SelectedFuelSite.Latitude,
                    SelectedFuelSite.Longitude));
        }

        /// <summary>
        /// Makes the selected site the route's waypoint and recalculates the route through it.
        /// </summary>
        async void ExecuteAddFuelSiteToRouteCommand()
        {
            try
            {
                if (SelectedFuelSite == null)
                    return;

                await MarkFuelSiteAsWaypoint(SelectedFuelSite);

                await CalculateRouteAsync();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Sets WaypointFuelSite, turns earlier waypoint pins back into plain pins, then replaces
        /// this site's pins with waypoint pins. The unmarking must come first or it would also
        /// revert the new pins.
        /// </summary>
        async Task MarkFuelSiteAsWaypoint(FuelSite fuelSite)
        {
            try
            {
                WaypointFuelSite = fuelSite;

                await UnmarkFuelSitesAsWaypoint();
                
                // Pins are matched with == against this exact FuelSite.
                var existingPins = Pins.Where(x => x is IFuelSitePin pin && pin.FuelSite == fuelSite).ToList();
                foreach (var pin in existingPins)
                {
                    Pins.Remove(pin);
                    Pins.Add(await FuelSiteWaypointPin.GenerateFuelSitePinAsync(fuelSite));
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        async Task UnmarkFuelSitesAsWaypoint()
        {
            try
            {
                // The cast to IFuelSitePin relies on FuelSiteWaypointPin implementing that
                // interface; Cast throws otherwise.
                var previousWaypointPins = Pins.Where(x => x is FuelSiteWaypointPin).Cast<IFuelSitePin>().ToList();
                foreach (var pin in previousWaypointPins)
                {
                    var site = pin.FuelSite;
                    Pins.Remove((MapPin) pin);
                    Pins.Add(await FuelSitePin.GenerateFuelSitePinAsync(site, imageCache));
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Clears the waypoint before unmarking and routing, so the recalculated route has no
        /// waypoint.
        /// </summary>
        async void ExecuteRemoveFuelSiteFromRouteCommand()
        {
            WaypointFuelSite = null;
            
            await UnmarkFuelSitesAsWaypoint();
            
            await CalculateRouteAsync();
        }

        /// <summary>
        /// Opens the current route in the platform maps app using the route's first and last points
        /// and the waypoint; does nothing without a route.
        /// </summary>
        async void ExecuteOpenMapCommand()
        {
            if(CurrentRoutePoints == null || !CurrentRoutePoints.Any())
                return;
            
            try
            {
                BusyIndicator.AddBusy();

                var start = CurrentRoutePoints.First();
                var end = CurrentRoutePoints.Last();
                var waypoints = new List<LatLng>();
                
                if (WaypointFuelSite != null)
                {
                    waypoints.Add(new LatLng(WaypointFuelSite.Latitude, WaypointFuelSite.Longitude));
                }
                
                await mapOpener.OpenRouteAsync(start, end, waypoints);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            finally
            {
                await Task.Delay(500);
                BusyIndicator.RemoveBusy();
            }
        }

        /// <summary>
        /// Pages through sites around the region's centre within its bounding-box radius and the
        /// current filter. Returns the full list, or null for a null region or any failure.
        /// </summary>
        async Task<List<FuelSite>> FindFuelSitesInRegionAsync(MapRegion region)
        {
            try
            {
                if (region == null)
                {
                    return null;
                }

                var centrePoint = region.Center;
                var radius = region.ToRadiusOfBoundingBox();

                // A near-zero radius, 0.1 or below, such as a fully zoomed-in map, is widened to
                // 5.
                if (radius <= 0.1)
                    radius = 5;

                Analytics.TrackEvent("SearchByLocation", new Dictionary<string, string>
                {
                    {"CentrePoint", region.Center.ToString()},
                    {"Radius", radius.ToString("N")},
                    {"Filter", FuelSiteFilter.ToString()}
                });

                var skip = 0;
                var take = 20;

                var newSiteList = new List<FuelSite>();

                while (true)
                {
                    // As with products, only a short first page stops early. For example pages of
                    // 20, 20 and 7 give skip 47, then an empty fourth page ends the loop with 47
                    // sites.
                    if (skip > 0 && skip < take) break;

                    var result = await fuelSiteService.GetFuelSitesAroundLocationAsync(
                        new LatLng(centrePoint.Latitude, centrePoint.Longitude), FuelSiteFilter, radius,
                        skip: skip,
                        take: take);

                    var list = result.Sites?.Select(x => x.ToMobileFuelSite()).ToList();

                    if (list == null || !list.Any())
                        break;

                    skip += list.Count;
                    newSiteList.AddRange(list);
                }

                return newSiteList;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }

            return null;
        }

        /// <summary>
        /// Validates that both ends are filled, switches the buttons to route mode, calculates the
        /// route and requests a render. The finally releases the busy mark even on the early
        /// return.
        /// </summary>
        async void ExecuteShowRouteCommand()
        {
            try
            {
                BusyIndicator.AddBusy();
                if (LocationFrom.IsNullOrWhiteSpace() || LocationTo.IsNullOrWhiteSpace())
                {
                    await pageDialogs.DisplayAlertAsync("No route specified", "Please enter a route", "OK");
                    return;
                }

                ShowPetrolStationsButton = false;
                ShowLaunchInAppButton = true;

                await CalculateRouteAsync();

                OnRenderingPins?.Invoke(this, EventArgs.Empty);
                
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            finally
            {
                BusyIndicator.RemoveBusy();
            }
        }

        /// <summary>
        /// Replaces VisibleFuelSites with the sites in VisibleRegion, then sorts them and forces a
        /// redraw; the busy mark lasts one second past the render request.
        /// </summary>
        async Task ExecuteSearchAreaAsync()
        {
            // Returns before AddBusy when no region is known yet, so nothing is left to release.
            if(VisibleRegion == null)
                return;

            BusyIndicator.AddBusy();
            ShowSearchArea = false;
            VisibleFuelSites = new ObservableCollection<FuelSite>();
            var sites = await FindFuelSitesInRegionAsync(VisibleRegion);
            // Replaced rather than added to, so two searches under way at once (the page navigated
            // back to starts one in OnNavigatingTo and one in OnNavigatedTo) do not list a site twice.
            VisibleFuelSites = new ObservableCollection<FuelSite>(sites ?? new List<FuelSite>());

            // The reset plus render request means the new sites are drawn even when the zoom is
            // unchanged.
            ResetMapRadiusBuffer();
            OnRenderingPins?.Invoke(this, EventArgs.Empty);

            ReorderVisibleSites();
            
            await Task.Delay(1000);
            BusyIndicator.RemoveBusy();
        }
        
        /// <summary>
        /// Resolves the starting point, either from the device location (with permission) or by
        /// geocoding LocationFrom, then removes old site pins, searches the visible region and
        /// recalculates any existing route. Early returns still pass through the finally, which
        /// releases busy and hides the search prompt.
        /// </summary>
        async Task FindFuelSitesAsync()
        {
            try
            {
                BusyIndicator.AddBusy();

                // Clearing both through their setters also resets the directions mode.
                SelectedFuelSite = null;
                WaypointFuelSite = null;
                
                // Case-insensitive prefix match, so text that starts with the current-location
                // label counts as a location request.
                if (LocationFrom?.StartsWith(Constants.CurrentLocationText, StringComparison.InvariantCultureIgnoreCase) == true)
                {
                    var locationFailed = false;
                    try
                    {
                        var status = await permissionsHandler.EnsureLocationPermissionsAsync();

                        if (status != PermissionStatus.Granted)
                        {
                            Crashes.TrackError(
                                new Exception("Failed to execute FindFuelSitesAsync. Location permissions not granted."));
                            return;
                        }

                        await SetCurrentLocationAsync();
                    }
                    catch (Exception ex)
                    {
                        // Permission or location errors are already reported by
                        // SetCurrentLocationAsync; here they only lead to the alert below.
                        locationFailed = true;
                    }

                    if (locationFailed)
                    {
                        await pageDialogs.DisplayAlertAsync("Location not available",
                            "We could not determine your location", "OK");
                        return;
                    }
                }
                else
                {
                    if (LocationFrom.IsNullOrWhiteSpace())
                    {
                        await pageDialogs.DisplayAlertAsync("Please enter a search term",
                            "Please enter a search term before continuing", "OK");
                        return;
                    }
                    // A geocode failure alerts inside GeocodeFromLocation, yet the search below
                    // still runs on the current VisibleRegion.
                    await GeocodeFromLocation();
                }


                var previousFuelSitePins = Pins.Where(x => x is IFuelSitePin).ToList();
                foreach (var pin in previousFuelSitePins)
                    Pins.Remove(pin);

                await ExecuteSearchAreaAsync();

                if (HasRoute)
                {
                    await CalculateRouteAsync();
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
            finally
            {
                BusyIndicator.RemoveBusy();
                ShowSearchArea = false;
            }
        }

        /// <summary>
        /// Builds the route request: Start is the geocoded position string for a typed place, or
        /// the device position for empty or current-location text. Finish is LocationTo as typed,
        /// and filter flags map true to true and false to null.
        /// </summary>
        async Task<FindRouteDirectionsRequest> GenerateFindRouteDirectionsRequest()
        {
            var locationFrom = LocationFrom;
            
            if (!locationFrom.IsNullOrWhiteSpace() && !locationFrom.StartsWith(Constants.CurrentLocationText, StringComparison.InvariantCultureIgnoreCase))
            {
                var geocode = await garvanexClient.Routes.GeocodeLocationNameAsync(LocationFrom);
                // Becomes null when the geocoder returns no result.
                locationFrom = geocode?.Position.ToString();
            }
            else
            {
                var start = await RetrieveCurrentLocationAsync();
                locationFrom = start.ToString();
            }
            
            var req = new FindRouteDirectionsRequest
            {
                Start = locationFrom,
                Finish = LocationTo,
                HgvFriendly = fuelSiteFilter.HgvFriedly ? true : (bool?) null,
                LcvFriendly = fuelSiteFilter.LcvFriendly? true : (bool?) null,
                ATM = fuelSiteFilter.ATM ? true : (bool?) null,
                Open24Hours = fuelSiteFilter.Open24Hours ? true : (bool?) null,
                CarFriendly = fuelSiteFilter.CarFriendly ? true : (bool?) null,
                AutoWash = fuelSiteFilter.AutoWash ? true : (bool?) null,
                HotFood = fuelSiteFilter.HotFood ? true : (bool?) null,
                HotDrinks = fuelSiteFilter.HotDrinks ? true : (bool?) null,
                JetWash = fuelSiteFilter.JetWash ? true : (bool?) null,
                LPG = fuelSiteFilter.LPG ? true : (bool?) null,
                Microwave = fuelSiteFilter.Microwave ? true : (bool?) null,
                RedDiesel = fuelSiteFilter.RedDiesel ? true : (bool?) null,
                Shop = fuelSiteFilter.Shop ? true : (bool?) null
            };

            Analytics.TrackEvent("SearchByLocation", new Dictionary<string, string>
            {
                {"Filter", req.ToString()}
            });
            
            return req;
        }

        /// <summary>
        /// With no route the mode is always GetDirections. With a route, the final assignment
        /// decides: RemoveFromRoute when the selected site is the waypoint, otherwise AddToRoute.
        /// </summary>
        void SetDirectionsMode()
        {
            if (!HasRoute)
            {
                FuelSiteDirectionMode = FuelSiteDirectionsMode.GetDirections;
                return;
            }

            if (WaypointFuelSite == null)
            {
                FuelSiteDirectionMode = FuelSiteDirectionsMode.AddToRoute;
            }

            // Compares references with ==, so only the same FuelSite object counts as the
            // waypoint.
            FuelSiteDirectionMode = SelectedFuelSite == WaypointFuelSite
                ? FuelSiteDirectionsMode.RemoveFromRoute
                : FuelSiteDirectionsMode.AddToRoute;
        }

        /// <summary>
        /// Which action the site card offers: directions in the maps app, adding the site as a
        /// waypoint, or removing it again.
        /// </summary>
        public enum FuelSiteDirectionsMode
        {
            GetDirections,
            AddToRoute,
            RemoveFromRoute
        }

        public delegate void ClusterClickedEventHandler(object sender, MapPin p);

        public delegate void RouteChangedEventHandler(object sender, List<LatLng> route);

        public delegate void OnPlanJourneyRemovedEventHandler(object sender, LatLng mapPosition);
    }
}
