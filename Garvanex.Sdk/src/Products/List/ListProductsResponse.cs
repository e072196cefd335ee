/*
 * Holds one page of products and the total count. With no constructor, Products stays null when
 * the JSON omits it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Garvanex.Sdk.Products.List
{
    public class ListProductsResponse
    {
        public ReadOnlyCollection<ProductProjection> Products { get; set; }
        public int TotalCount { get; set; }
    }
}
