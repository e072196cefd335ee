/*
 * Code-behind that drives the map from view-model events. Once the binding context is a
 * ShowStationsPageViewModel, the page subscribes to its property changes and events. A cluster tap
 * zooms to the tapped pin's area, a new route frames every route point, and a changed
 * InitialFromCoordinates or a removed journey recentres on those coordinates. Completing an entry
 * runs either the station search or the route command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Xamarin.Forms;
using Garvanex.Mobile.ViewModels;
using System.Linq;
using Garvanex.Sdk.Route;
using Garvanex.Mobile.Models.FuelSites;
using Garvanex.Mobile.Controls.Pins;
using Garvanex.Mobile.Controls;
using Garvanex.Mobile.Controls.CustomUnifiedMaps;
using Garvanex.Mobile.Controls.CustomUnifiedMaps.Annotations;

namespace Garvanex.Mobile.Views
{
    public partial class ShowStationsPage : ContentPage
    {
        public ShowStationsPage()
        {
            // Attached before InitializeComponent so that a binding context set while the XAML
            // loads still reaches the handler.
            BindingContextChanged += OnBindingContextChanged;

            InitializeComponent();

            this.fuelSiteMap.MoveToUserLocation(false);

            NavigationPage.SetHasNavigationBar(this, false);
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            // Any other context, including null, is ignored and no handlers are attached.
            if (!(this.BindingContext is ShowStationsPageViewModel viewModel))
                return;

            viewModel.PropertyChanged += ViewModelOnPropertyChanged;
            viewModel.OnClusterClicked += OnViewModelOnClusterClicked;
            viewModel.OnRouteChanged += ViewModelOnRouteChanged;
            viewModel.OnPlanJourneyRemoved += ViewModelOnPlanJourneyRemoved;
        }

        private void OnViewModelOnClusterClicked(object sender, MapPin mapPin)
        {
            MapRegion region = null;

            // A waypoint pin zooms only when it belongs to a cluster, using a fixed 1 by 1 span
            // around its location.
            if (mapPin is FuelSiteWaypointPin fuelSiteWaypointPin && fuelSiteWaypointPin.Cluster != null)
            {
                region = new MapRegion(mapPin.Location, 1, 1);
            }

            // If a pin passed both checks, this region replaces the waypoint one.
            if (mapPin is ClusteredFuelSitePin clusteredFuelSitePin)
            {
                // Starts as an almost zero-size region at the pin and grows as each site in the
                // cluster is included.
                region = new MapRegion(mapPin.Location, 0.00001, 0.00001);
                foreach (FuelSite fuelSite in clusteredFuelSitePin.FuelSites)
                    region.Include(new Position(fuelSite.Latitude, fuelSite.Longitude));
            }

            // Other pin types, and waypoints without a cluster, leave the map unchanged.
            if (region == null)
                return;

            // Adds a point 100 from each corner, two from top-left and two from bottom-right, so
            // the region gets a margin beyond the pins.
            region.Include(region.TopLeft.GetPositionFromAngle(100, 0));
            region.Include(region.TopLeft.GetPositionFromAngle(100, 270));
            region.Include(region.BottomRight.GetPositionFromAngle(100, 90));
            region.Include(region.BottomRight.GetPositionFromAngle(100, 180));

            this.fuelSiteMap.MoveToRegion(region, true);
        }

        private void ViewModelOnRouteChanged(object sender, List<LatLng> route)
        {
            // An empty route returns early, because First() would throw on it.
            if (!route.Any())
                return;

            var firstPoint = route.First();
            // The tiny span lets the later Include calls set the real bounds from the route
            // points.
            var mapRegion = new MapRegion(new Position(firstPoint.Latitude, firstPoint.Longitude), 0.00001, 0.00001);

            foreach (var nextLocation in route.Skip(1))
            {
                mapRegion.Include(new Position(nextLocation.Latitude, nextLocation.Longitude));
            }

            mapRegion.Inflate(1.0f, 1.0f);

            this.fuelSiteMap.MoveToRegion(mapRegion, true);
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only InitialFromCoordinates moves the map; other property changes are ignored.
            if (e.PropertyName == nameof(ShowStationsPageViewModel.InitialFromCoordinates))
            {
                var viewModel = (ShowStationsPageViewModel)this.BindingContext;

                var initialFromCoordinates = viewModel.InitialFromCoordinates;

                this.fuelSiteMap.MoveToRegion(new MapRegion(new Position(initialFromCoordinates.Latitude, initialFromCoordinates.Longitude), 0.1, 0.1), false);
            }
        }

        private void ViewModelOnPlanJourneyRemoved(object sender, LatLng mapPosition)
        {
            // The cast relies on this handler being attached only when the context is a
            // ShowStationsPageViewModel.
            var viewModel = (ShowStationsPageViewModel)this.BindingContext;

            var initialFromCoordinates = viewModel.InitialFromCoordinates;

            this.fuelSiteMap.MoveToRegion(new MapRegion(new Position(initialFromCoordinates.Latitude, initialFromCoordinates.Longitude), 0.1, 0.1), false);
        }

        public void LocationFromEntryFocused(object sender, FocusEventArgs e)
        {
            this.LocationFromEntry.Text = string.Empty;
        }

        public void LocationToEntryFocused(object sender, FocusEventArgs e)
        {
            this.LocationToEntry.Text = string.Empty;
        }

        private void LocationEntry_OnCompleted(object sender, EventArgs e)
        {
            if (!(this.BindingContext is ShowStationsPageViewModel viewModel))
                return;

            // Without a destination entry, completing an entry searches for stations; otherwise it
            // plans the route.
            if (!viewModel.ShowDestinationEntry)
                viewModel.FindPetrolStationsCommand.Execute();
            else
                viewModel.ShowRouteCommand.Execute();
        }
    }
}
