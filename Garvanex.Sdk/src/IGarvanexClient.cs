/*
 * Exposes the four service clients as read-only properties, so each one can be swapped for any
 * other implementation of its interface.
 */
using Garvanex.Sdk.FuelSites;
using Garvanex.Sdk.Products;

using Garvanex.Sdk.Route;
using Garvanex.Sdk.Images;

namespace Garvanex.Sdk
{
    public interface IGarvanexClient
    {
        IProductsClient Products { get; }
        IFuelSitesClient FuelSites { get; }
        IRouteClient Routes { get; }

        IImagesClient Images { get; }
    }
}
