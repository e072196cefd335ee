/*
 * Plain data for a product: its id, display name and image URI.
 */
using System.Collections.Generic;

namespace Garvanex.Sdk.FuelSites.List
{
    public class ProductProjection
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ImageUri { get; set; }
    }
}
