/*
 * Wraps a single product id; FuelSiteProjection lists one of these per product the site offers.
 */
using Garvanex.Sdk.Products.List;
using Newtonsoft.Json;

namespace Garvanex.Sdk.Images
{
    public class ProductIdsProjection
    {
        public string Id { get; set; }
    }
}
