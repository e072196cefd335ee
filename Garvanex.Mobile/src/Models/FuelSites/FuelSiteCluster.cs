/*
 * Groups fuel sites in a settable list that starts out null.
 */
using System.Collections.Generic;

namespace Garvanex.Mobile.Models.FuelSites
{
    public class FuelSiteCluster
    {
        public List<FuelSite> FuelSites { get; set; }
    }
}
