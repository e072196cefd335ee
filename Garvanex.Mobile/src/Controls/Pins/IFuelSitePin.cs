/*
 * Lets a map pin expose the fuel site it stands for.
 */
using Garvanex.Mobile.Models.FuelSites;

namespace Garvanex.Mobile.Controls.Pins
{
    public interface IFuelSitePin
    {
        FuelSite FuelSite { get; }
    }
}
