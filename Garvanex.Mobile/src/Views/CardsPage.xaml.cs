/*
 * Code-behind for a Xamarin.Forms page whose constructor just loads its XAML-defined layout.
 */
using Garvanex.Mobile.Converters;
using Xamarin.Forms;

namespace Garvanex.Mobile.Views
{
    public partial class CardsPage : ContentPage
    {
        public CardsPage()
        {
            InitializeComponent();
        }
    }
}
