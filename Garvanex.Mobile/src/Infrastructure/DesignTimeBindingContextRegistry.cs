/*
 * Exposes one static, publicly writable field for each view model type plus a selectable product
 * wrapper, giving a shared place to look up binding contexts; each field stays null until
 * something assigns it.
 */
using Garvanex.Mobile.Models.FuelSites;
using Garvanex.Mobile.ViewModels;
using Garvanex.Mobile.ViewModels.Shared;

namespace Garvanex.Mobile.Infrastructure
{
    public static class DesignTimeBindingContextRegistry
    {
        public static ShowStationsPageViewModel ShowStationsPageViewModel;
        public static StationListPageViewModel StationListPageViewModel;
        public static FilterPageViewModel FilterPageViewModel;
        public static CardsPageViewModel CardsPageViewModel;
        public static SelectableItemWrapper<Product> ProductItemWrapper;
        public static FindStationsViewModel FindStationsViewModel;
    }

}
