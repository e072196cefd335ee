/*
 * Backs the station list page by borrowing the map page's view model, passed in as a navigation
 * parameter, and forwarding list actions to its commands. OnNavigatingTo must run before any
 * command is used, since every command handler dereferences ShowStationsPageViewModel. Any failure
 * while reading the parameter resets the page to an empty, hidden list and reports the exception
 * to App Center.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvanex.Mobile.Controls.Commands;
using Garvanex.Mobile.Core;
using Garvanex.Mobile.Models.FuelSites;
using Garvanex.Mobile.ViewModels.Shared;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;

namespace Garvanex.Mobile.ViewModels
{
    public class StationListPageViewModel : BindableBase, INavigatingAware
    {
        private readonly INavigationService _navigationService;

        private ShowStationsPageViewModel showStationsPageViewModel;
        private FuelSite waypointFuelSite;
        private bool hasRoute;
        private bool isListVisible;
        private bool isEVFeatureEnabled;

        private List<Product> productList;

        public ShowStationsPageViewModel ShowStationsPageViewModel
        {
            get => showStationsPageViewModel;
            set => SetProperty(ref showStationsPageViewModel, value);
        }

        public bool IsEVFeatureEnabled
        {
            get => isEVFeatureEnabled;
            set => SetProperty(ref isEVFeatureEnabled, value);
        }

        public bool HasRoute
        {
            get => hasRoute;
            set => SetProperty(ref hasRoute, value);
        }

        public bool IsListVisible

        {
            get => isListVisible;
            set
            {
                SetProperty(ref isListVisible, value);
                // SetProperty already raises the event when the value changes; this extra call
                // notifies again every time, so bindings refresh even when the value is the same.
                RaisePropertyChanged(nameof(IsListVisible));
            }
        }

        public FuelSite WaypointFuelSite
        {
            get => waypointFuelSite;
            set => SetProperty(ref waypointFuelSite, value);
        }

        public List<Product> ProductList
        {
            get => productList;
            set => SetProperty(ref productList, value);
        }

        public DebouncedDelegateCommand NavigateBackCommand { get; set; }

        public DelegateCommand<FuelSite> GetDirectionsToFuelSiteCommand { get; }
        public DelegateCommand<FuelSite> AddFuelSiteToRouteCommand { get; }
        public DelegateCommand RemoveFuelSiteFromRouteCommand { get; }

        public StationListPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            INativeMapOpeningService mapOpener)
        {
            _navigationService = navigationService;
            NavigateBackCommand = new DebouncedDelegateCommand(ExecuteNavigateBackCommand);
            GetDirectionsToFuelSiteCommand = new DelegateCommand<FuelSite>(ExecuteGetDirectionsToFuelSiteCommand);
            AddFuelSiteToRouteCommand = new DelegateCommand<FuelSite>(ExecuteAddFuelSiteToRouteCommand);
            RemoveFuelSiteFromRouteCommand = new DelegateCommand(ExecuteRemoveFuelSiteFromRouteCommand);
            // bool.Parse accepts only True or False, ignoring case and surrounding whitespace. Any
            // other string throws FormatException, and null throws ArgumentNullException; either
            // one fails construction.
            IsEVFeatureEnabled = bool.Parse(Api.IsFeatureIsEvEnabled());
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            try
            {
                // A missing key, or a value of another type, leaves the page state as it was.
                if (parameters.ContainsKey("ShowStationsPageViewModel"))
                {
                    if (parameters["ShowStationsPageViewModel"] is ShowStationsPageViewModel viewModel)
                    {
                        ShowStationsPageViewModel = viewModel;
                        // Takes every product wrapper's Item, selected or not, in the filter's
                        // list order. If FuelSiteFilter or Products is null, this throws into the
                        // catch below.
                        ProductList = ShowStationsPageViewModel.FuelSiteFilter.Products.Select(x => x.Item).ToList();
                        // True only when there are visible fuel sites.
                        IsListVisible = ShowStationsPageViewModel.VisibleFuelSites.Count > 0;
                    }
                }
            }
            catch (Exception e)
            {
                // Clears the partly set state so the page shows an empty list instead of stale
                // data.
                ShowStationsPageViewModel = null;
                ProductList = new List<Product>();
                IsListVisible = false;
                Crashes.TrackError(e);
            }
        }

        private void ExecuteGetDirectionsToFuelSiteCommand(FuelSite fuelSite)
        {
            // The site is made the selection before the shared command runs, so that command
            // executes with this site selected.
            ShowStationsPageViewModel.SelectedFuelSite = fuelSite;
            ShowStationsPageViewModel.GetDirectionsToFuelSiteCommand.Execute();
        }

        private void ExecuteRemoveFuelSiteFromRouteCommand()
        {
            // Takes no site; it acts on whatever the map page's view model holds.
            ShowStationsPageViewModel.RemoveFuelSiteFromRouteCommand.Execute();
        }

        private void ExecuteAddFuelSiteToRouteCommand(FuelSite fuelSite)
        {
            ShowStationsPageViewModel.SelectedFuelSite = fuelSite;
            ShowStationsPageViewModel.AddFuelSiteToRouteCommand.Execute();
        }

        private void ExecuteNavigateBackCommand()
        {
            // The returned task is not awaited, so this method returns before the back navigation
            // finishes.
            _navigationService.GoBackAsync();
        }
    }
}
