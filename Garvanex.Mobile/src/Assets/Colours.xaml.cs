/*
 * Code-behind for a XAML resource dictionary; the constructor loads its XAML-defined resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garvanex.Mobile.Assets
{
    public partial class Colours : ResourceDictionary
    {
        public Colours()
        {
            this.InitializeComponent();
        }
    }
}
