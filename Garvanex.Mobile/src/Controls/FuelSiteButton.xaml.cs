/*
 * A Xamarin.Forms view that shows one of three actions for a fuel site (get directions, add to
 * route, remove from route) and forwards taps to Prism commands bound from outside. HasRoute,
 * SelectedFuelSite and CurrentFuelSite are inputs that share one change callback, which recomputes
 * FuelSiteButtonState from all three current values. FuelSiteButtonState has no callback of its
 * own and is only written here. The directions and add handlers pass CurrentFuelSite to their
 * commands, while the remove handler passes no site.
 */
using System;
using Garvanex.Mobile.Models.FuelSites;
using Prism.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garvanex.Mobile.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FuelSiteButton : ContentView
    {
        /// <summary>
        /// Each of these three input properties registers SomethingChanged, which runs when a bound
        /// value differs from the old one, so changing any of them refreshes the shown action.
        /// </summary>
        public static readonly BindableProperty HasRouteProperty =
            BindableProperty.Create(nameof(HasRoute), typeof(bool), typeof(FuelSiteButton), false, BindingMode.OneWay, propertyChanged: SomethingChanged);

        public static readonly BindableProperty SelectedFuelSiteProperty =
            BindableProperty.Create(nameof(SelectedFuelSite), typeof(FuelSite), typeof(FuelSiteButton), null, BindingMode.OneWay, propertyChanged: SomethingChanged);

        public static readonly BindableProperty CurrentFuelSiteProperty =
            BindableProperty.Create(nameof(CurrentFuelSite), typeof(FuelSite), typeof(FuelSiteButton), null, BindingMode.OneWay, propertyChanged: SomethingChanged);

        /// <summary>
        /// The declared default AddToRoute is replaced in the constructor, so it shows only if
        /// something resets the property.
        /// </summary>
        public static readonly BindableProperty FuelSiteButtonStateProperty =
            BindableProperty.Create(nameof(FuelSiteButtonState), typeof(FuelSiteState), typeof(FuelSiteButton), FuelSiteState.AddToRoute, BindingMode.OneWay);

        public static readonly BindableProperty GetDirectionsCommandProperty =
            BindableProperty.Create(nameof(GetDirectionsCommand), typeof(DelegateCommand<FuelSite>), typeof(FuelSiteButton), null, BindingMode.OneWay);

        public static readonly BindableProperty AddFuelSiteToRouteCommandProperty =
            BindableProperty.Create(nameof(AddFuelSiteToRouteCommand), typeof(DelegateCommand<FuelSite>), typeof(FuelSiteButton), null, BindingMode.OneWay);

        public static readonly BindableProperty RemoveFuelSiteFromRouteCommandProperty =
            BindableProperty.Create(nameof(RemoveFuelSiteFromRouteCommand), typeof(DelegateCommand), typeof(FuelSiteButton), null, BindingMode.OneWay);

        public DelegateCommand RemoveFuelSiteFromRouteCommand
        {
            get => (DelegateCommand)GetValue(RemoveFuelSiteFromRouteCommandProperty);
            set => SetValue(RemoveFuelSiteFromRouteCommandProperty, value);
        }

        public DelegateCommand<FuelSite> AddFuelSiteToRouteCommand
        {
            get => (DelegateCommand<FuelSite>)GetValue(AddFuelSiteToRouteCommandProperty);
            set => SetValue(AddFuelSiteToRouteCommandProperty, value);
        }

        public DelegateCommand<FuelSite> GetDirectionsCommand
        {
            get => (DelegateCommand<FuelSite>)GetValue(GetDirectionsCommandProperty);
            set => SetValue(GetDirectionsCommandProperty, value);
        }

        public bool HasRoute
        {
            get => (bool) GetValue(HasRouteProperty);
            set => SetValue(HasRouteProperty, value);
        }

        public FuelSiteState FuelSiteButtonState
        {
            get => (FuelSiteState)GetValue(FuelSiteButtonStateProperty);
            set => SetValue(FuelSiteButtonStateProperty, value);
        }

        public FuelSite SelectedFuelSite
        {
            get => (FuelSite)GetValue(SelectedFuelSiteProperty);
            set => SetValue(SelectedFuelSiteProperty, value);
        }


        public FuelSite CurrentFuelSite
        {
            get => (FuelSite)GetValue(CurrentFuelSiteProperty);
            set => SetValue(CurrentFuelSiteProperty, value);
        }

        public FuelSiteButton()
        {
            InitializeComponent();

            // HasRoute starts false and no input callback has fired yet, so this gives the same
            // result SetFuelSiteButtonState would give for the defaults.
            FuelSiteButtonState = FuelSiteState.GetDirections;
        }

        /// <summary>
        /// The old and new values are ignored and the state is rebuilt from all current inputs, so
        /// the order in which bindings set the three properties does not change the final state.
        /// </summary>
        private static void SomethingChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            var instance = (FuelSiteButton)bindable;
            SetFuelSiteButtonState(instance);
        }

        private static void SetFuelSiteButtonState(FuelSiteButton instance)
        {
            // With a route and both sites null, both ?.Id give null and compare equal, so the
            // result is RemoveFromRoute.
            if (instance.HasRoute)
            {
                // With a route, only the shown site that is also the selected one offers removal.
                // Any other shown site offers adding. Sites are matched by Id, since a new search
                // or route brings new instances of the same sites.
                instance.FuelSiteButtonState = instance.SelectedFuelSite?.Id == instance.CurrentFuelSite?.Id
                    ? FuelSiteState.RemoveFromRoute
                    : FuelSiteState.AddToRoute;
                return;
            }
            // Without a route, selection is ignored and every site offers directions.
            instance.FuelSiteButtonState = FuelSiteState.GetDirections;
        }

        private void GetDirections_Tapped(object sender, EventArgs e)
        {
            // The site shown by this view, not the selected one, is what the command receives.
            GetDirectionsCommand.Execute(CurrentFuelSite);
        }

        private void AddToRoute_Tapped(object sender, EventArgs e)
        {
            AddFuelSiteToRouteCommand.Execute(CurrentFuelSite);
        }

        private void RemoveFromRoute_Tapped(object sender, EventArgs e)
        {
            // This command is the non-generic DelegateCommand, so no site is passed, unlike the
            // two handlers above.
            RemoveFuelSiteFromRouteCommand.Execute();
        }

        /// <summary>
        /// Only SetFuelSiteButtonState and the constructor choose among these values.
        /// </summary>
        public enum FuelSiteState
        {
            GetDirections,
            AddToRoute,
            RemoveFromRoute
        }
    }
}
