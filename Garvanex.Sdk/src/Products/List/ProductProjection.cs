/*
 * Describes a listed product. HasTiers and Order fall back to false and 0 when the JSON leaves
 * them out.
 */
using System.Collections.Generic;

namespace Garvanex.Sdk.Products.List
{
    public class ProductProjection
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public bool HasTiers { get; set; }
        public int Order { get; set; }
    }
}
