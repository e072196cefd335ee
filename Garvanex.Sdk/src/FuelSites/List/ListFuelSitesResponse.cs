/*
 * Holds one page of listed sites plus the total number of matches.
 */
using Garvanex.Sdk.FuelSites.List;
using System.Collections.Generic;

namespace Garvanex.Sdk.FuelSites.List
{
    public class ListFuelSitesResponse
    {
        public IEnumerable<FuelSiteProjection> Sites { get; set; }
        public int TotalCount { get; set; }

        /// <summary>
        /// Starts with an empty list and a zero count, so a response whose JSON omits Sites still
        /// enumerates as empty instead of null.
        /// </summary>
        public ListFuelSitesResponse()
        {
            Sites = new List<FuelSiteProjection>();
            TotalCount = 0;
        }
    }
}
