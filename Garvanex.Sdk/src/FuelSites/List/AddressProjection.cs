/*
 * Holds the postal parts of a site's address; FuelSiteProjection.ToString joins all five, in this
 * order, after the name.
 */
using System.Collections.Generic;

namespace Garvanex.Sdk.FuelSites.List
{
    public class AddressProjection
    {
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string Town { get; set; }
        public string County { get; set; }
        public string Postcode { get; set; }
    }
}
