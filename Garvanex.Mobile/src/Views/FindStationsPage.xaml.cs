/*
 * Hides the navigation bar on this page and, when the location entry is completed, runs the search
 * command of the bound FindStationsViewModel.
 */
using System;
using Garvanex.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garvanex.Mobile.Views
{
	public partial class FindStationsPage : ContentPage
	{
		public FindStationsPage()
		{
			InitializeComponent();
		    NavigationPage.SetHasNavigationBar(this, false);
        }

	    public void LocationEntryFocused(object sender, FocusEventArgs e)
	    {
	    }

		void LocationEntry_OnCompleted(object sender, EventArgs e)
		{
			var viewModel = BindingContext as FindStationsViewModel;

			// Nothing runs if BindingContext is null or is not a FindStationsViewModel.
			viewModel?.FindPetrolStationsCommand.Execute();
		}

	}
}
