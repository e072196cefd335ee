/*
 * Bundles the four service clients behind one IGarvanexClient, so callers reach products, fuel
 * sites, routes and images from a single object.
 */
using Garvanex.Sdk.Products;
using Garvanex.Sdk.FuelSites;
using Garvanex.Sdk.Route;
using Garvanex.Sdk.Images;

namespace Garvanex.Sdk
{
    public class GarvanexClient : IGarvanexClient
    {
        public IProductsClient Products { get; }
        public IFuelSitesClient FuelSites { get; }
        public IRouteClient Routes { get; }
        public IImagesClient Images { get;  }

        /// <summary>
        /// Stores each client as given, with no null checks. The properties are get-only, so these
        /// instances stay fixed for the object's lifetime.
        /// </summary>
        public GarvanexClient(
            IProductsClient productsClient,
            IFuelSitesClient fuelSitesClient,
            IRouteClient routeClient,
            IImagesClient imagesClient)
        {
            Products = productsClient;
            FuelSites = fuelSitesClient;
            Routes = routeClient;
            Images = imagesClient;
        }
    }
}
