/*
 * Groups a list of fuel sites into clusters for a given map region, returning one result object.
 */
using System.Collections.Generic;
using Garvanex.Mobile.Controls.CustomUnifiedMaps;
using Garvanex.Mobile.Models.FuelSites;

namespace Garvanex.Mobile.Core.Services
{
    public interface IFuelSiteClusterManager
    {
        FuelSiteClusteringResult GenerateClusters(MapRegion region, List<FuelSite> fuelSites);
    }
}
