/*
 * Keeps the products of a FuelSiteFilter passed in the navigation parameters down to a single
 * selection. On arrival it keeps the first selected product, or picks the one with the lowest
 * Order if none is selected, clears the rest, and subscribes to each product's PropertyChanged.
 * After that, selecting another product moves SelectedProduct and clears the others. Deselecting
 * the current product is undone after a short delay. DeselectProducts and the handler both read
 * FuelSiteFilter, so they rely on OnNavigatingTo having set it.
 */
using System.Linq;
using Prism.Mvvm;
using Prism.Navigation;
using Garvanex.Mobile.Controls.Commands;
using Garvanex.Mobile.ViewModels.Shared;
using Xamarin.Forms;

namespace Garvanex.Mobile.ViewModels
{
    public class CardsPageViewModel : BindableBase, INavigatingAware, INavigatedAware
    {
        private readonly INavigationService navigationService;
        private FuelSiteFilter fuelSiteFilter;
        
        
        public FuelSiteFilter FuelSiteFilter
        {
            get { return fuelSiteFilter; }
            set { SetProperty(ref fuelSiteFilter, value); }
        }

        /// <summary>
        /// Plain auto-property rather than SetProperty, so changing it raises no PropertyChanged.
        /// </summary>
        public SelectableItemWrapper<Models.FuelSites.Product> SelectedProduct { get; set; }
        public DebouncedDelegateCommand NavigateBackCommand { get; set; }


        public CardsPageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;
            this.NavigateBackCommand = new DebouncedDelegateCommand(this.ExecuteNavigateBackCommand);
        }

        private void ExecuteNavigateBackCommand()
        {
            this.navigationService.GoBackAsync();
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
            // With no FuelSiteFilter key, or a value of another type, nothing is subscribed and
            // FuelSiteFilter keeps its earlier value.
            if (parameters.ContainsKey("FuelSiteFilter"))
            {
                var fuelSiteFilter = parameters["FuelSiteFilter"] as FuelSiteFilter;
                if (fuelSiteFilter != null)
                {
                    this.FuelSiteFilter = fuelSiteFilter;

                    foreach (var product in this.FuelSiteFilter.Products)
                    {
                        // Removing before adding keeps one handler per product when this page is
                        // navigated to again with the same filter, so a selection change is
                        // handled once, not once per visit. OnNavigatedFrom removes them.
                        product.PropertyChanged -= this.SelectedStatusChanged;
                        product.PropertyChanged += this.SelectedStatusChanged;
                    }

                    // Example: with nothing selected and Orders 3, 1 and 2, the Order 1 product
                    // becomes SelectedProduct and the other two are cleared; an empty Products
                    // list leaves first null and changes nothing.
                    if (!this.FuelSiteFilter.Products.Any(x => x.IsSelected))
                    {
                        var first = this.FuelSiteFilter.Products.OrderBy(x => x.Order).FirstOrDefault();
                        if (first != null)
                        {
                            this.SelectedProduct = first;
                            this.SelectedProduct.IsSelected = true;
                            this.DeselectProducts();
                            return;
                        }
                    }
                    else
                    {
                        // If several products arrive selected, the first in list order is kept and
                        // the others are cleared.
                        this.SelectedProduct = this.FuelSiteFilter.Products.First(x => x.IsSelected);
                        this.DeselectProducts();
                    }
                }
            }
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// The page is left only by going back, so the shared filter's products stop calling this
        /// view model, which would otherwise live and react as long as the filter does.
        /// </summary>
        public void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (this.FuelSiteFilter == null)
            {
                return;
            }

            foreach (var product in this.FuelSiteFilter.Products)
            {
                product.PropertyChanged -= this.SelectedStatusChanged;
            }
        }

        /// <summary>
        /// The property name is not checked, so any property change on a product runs this handler,
        /// not only a change of IsSelected.
        /// </summary>
        private void SelectedStatusChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!(sender is SelectableItemWrapper<Models.FuelSites.Product> product))
            {
                return;
            }

            if (product.IsSelected)
            {
                this.SelectedProduct = product;
                this.DeselectProducts();
            }
            else
            {
                // After 100 ms on the main thread the product is reselected only if it is still
                // SelectedProduct; if another product was selected meanwhile, SelectedProduct has
                // moved and this one stays cleared.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await System.Threading.Tasks.Task.Delay(100);
                    if (product == this.SelectedProduct)
                    {
                        // The deselected product itself counts as unselected, so this holds unless
                        // it was selected again during the wait.
                        if(this.FuelSiteFilter.Products.Any(x=>!x.IsSelected))
                        {
                            product.IsSelected = true;
                        }
                    }

                    return;
                });
            }
        }

        private void DeselectProducts()
        {
            // Each cleared product that raises PropertyChanged runs the handler's else branch,
            // whose delayed check finds it is not SelectedProduct and leaves it cleared.
            foreach (var product in this.FuelSiteFilter.Products.Where(x => x != this.SelectedProduct).ToList())
            {
                product.IsSelected = false;
            }
        }
    }
}
