/*
 * Xamarin.Forms page whose constructor only builds its XAML-declared interface.
 */
namespace Garvanex.Mobile.Views
{
    public partial class FilterPage : Xamarin.Forms.ContentPage
    {
        public FilterPage()
        {
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
