/*
 * Page code-behind that only loads its XAML layout.
 */
using Xamarin.Forms;

namespace Garvanex.Mobile.Views
{
    public partial class StationListPage : ContentPage
    {
        public StationListPage()
        {
            InitializeComponent();
        }
    }
}
