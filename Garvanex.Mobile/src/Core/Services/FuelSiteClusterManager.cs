/*
 * Splits fuel sites into lone sites and clusters for a map region. GenerateClusters groups sites
 * with FuelSiteProximityComparer and puts each group into the Unclustered or Clustered list of a
 * FuelSiteClusteringResult, whose constructor starts both lists empty.
 */
using Garvanex.Mobile.Controls.CustomUnifiedMaps;
using Garvanex.Mobile.Infrastructure.Extensions;
using Garvanex.Mobile.Models.FuelSites;
using System.Collections.Generic;
using System.Linq;

namespace Garvanex.Mobile.Core.Services
{
    public class FuelSiteClusteringResult
    {
        public List<FuelSite> Unclustered { get; set; }

        public List<FuelSiteCluster> Clustered { get; set; }

        public FuelSiteClusteringResult()
        {
            Unclustered = new List<FuelSite>();
            Clustered = new List<FuelSiteCluster>();
        }
    }

    public class FuelSiteClusterManager : IFuelSiteClusterManager
    {
        public FuelSiteClusteringResult GenerateClusters(
            MapRegion region,
            List<FuelSite> fuelSites)
        {
            if (fuelSites == null || !fuelSites.Any())
            {
                return new FuelSiteClusteringResult();
            }

            // At a radius of 2 or less nothing is grouped: the caller's own list becomes
            // Unclustered, not a copy, and Clustered stays empty.
            if (region.ToRadiusOfBoundingBox() <= 2)
            {
                return new FuelSiteClusteringResult
                {
                    Unclustered = fuelSites
                };
            }

            // Each site joins a group whose first site it is near, or else starts a new group.
            var groups = fuelSites.GroupBy(x => x, new FuelSiteProximityComparer(region)).ToList();

            var result = new FuelSiteClusteringResult();

            foreach (var group in groups)
            {
                // A group of one becomes an unclustered site; a larger group becomes one
                // FuelSiteCluster.
                if (group.Count() == 1)
                {
                    result.Unclustered.Add(group.First());
                }
                else
                {
                    result.Clustered.Add(new FuelSiteCluster
                    {
                        FuelSites = group.ToList()
                    });
                }
            }

            return result;
        }
    }
}
