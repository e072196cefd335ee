/*
 * Shows a summary of which cards in a FuelSiteFilter are selected. The filter arrives in the
 * navigation parameters and is passed to CardsPage in a modal navigation for editing. Applying the
 * filter closes this modal page with RefineResults set to true.
 */
using Garvanex.Mobile.Controls.Commands;
using Garvanex.Mobile.ViewModels.Shared;
using Prism.Mvvm;
using Prism.Navigation;
using System.Linq;

namespace Garvanex.Mobile.ViewModels
{
    public class FilterPageViewModel : BindableBase, INavigatingAware
    {
        private readonly INavigationService navigationService;
        private FuelSiteFilter fuelSiteFilter;
        private string cardSummary;

        public DebouncedDelegateCommand NavigateBackCommand { get; set; }
        public DebouncedDelegateCommand NavigateToCardsCommand { get; set; }
        public DebouncedDelegateCommand ApplyFilterCommand { get; set; }

        public FuelSiteFilter FuelSiteFilter
        {
            get { return fuelSiteFilter; }
            set { SetProperty(ref fuelSiteFilter, value); }
        }

        public string CardSummary
        {
            get { return cardSummary; }
            set { SetProperty(ref cardSummary, value); }
        }

        public FilterPageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
            this.NavigateToCardsCommand = new DebouncedDelegateCommand(this.ExecuteNavigateToCardsCommand);
            // Back runs the same action as apply, so leaving through this command also sends
            // RefineResults true.
            this.NavigateBackCommand = new DebouncedDelegateCommand(this.ExecuteApplyFilterCommand);
            this.ApplyFilterCommand = new DebouncedDelegateCommand(this.ExecuteApplyFilterCommand);
            
        }

        private void ExecuteApplyFilterCommand()
        {
            navigationService.GoBackAsync(new NavigationParameters
            {
                {
                    "RefineResults",
                    true
                }
            },
            useModalNavigation: true);
        }

        private void ExecuteNavigateToCardsCommand()
        {
            navigationService.NavigateAsync("CardsPage", new NavigationParameters
            {
                {
                    "FuelSiteFilter",
                    this.FuelSiteFilter
                }
            },
            useModalNavigation: true);
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("FuelSiteFilter"))
            {
                var fuelSiteFilter = parameters["FuelSiteFilter"] as FuelSiteFilter;
                if (fuelSiteFilter != null)
                {
                    this.FuelSiteFilter = fuelSiteFilter;
                }
            }

            // Runs even when no usable filter arrived, so the summary comes from whatever filter
            // was set before, or from null on the first arrival.
            this.CardSummary = this.BuildCardSummary(this.FuelSiteFilter);
        }

        private string BuildCardSummary(FuelSiteFilter filter)
        {
            if (filter == null)
            {
                return "No cards selected";
            }

            // All is true for an empty Products list, so a filter with no products reads All
            // Cards.
            if (filter.Products.All(x => x.IsSelected))
            {
                return "All Cards";
            }

            var products = filter.Products.Where(x => x.IsSelected).ToList();
            // Example: three of five products selected gives 3 cards; exactly one gives that
            // product's name, or an empty string when the name is null.
            var totalProducts = products.Count(x => x.IsSelected);

            if (totalProducts == 0)
            {
                return "No cards selected";
            }

            if (totalProducts == 1)
            {
                return products.First().Item.Name ?? "";
            }

            return $"{totalProducts} cards";
        }

        /// <summary>
        /// Returns the same Api check that FindStationsViewModel uses to turn HasFacebook off.
        /// </summary>
        public bool IsNortera => Api.IsKeyfuels();
    }
}
