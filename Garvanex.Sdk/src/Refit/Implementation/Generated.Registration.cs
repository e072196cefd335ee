/*
 * Registers one factory for each of the four Refit client interfaces, so that RestService.For
 * builds the matching generated class; the ModuleInitializer attribute runs this when the module
 * loads.
 */
namespace Refit.Implementation
{
    static partial class Generated
    {
        /// <summary>
        /// Hands the classes of Generated.cs to Refit, so that RestService.For builds them.
        /// </summary>
        [global::System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            // Each lambda passes Refit's HttpClient and request builder to the generated class's
            // constructor; an interface with no line here gets no registered factory.
            RestService.RegisterGeneratedFactory<global::Garvanex.Sdk.FuelSites.IFuelSitesClient>((client, builder) => new GarvanexSdkFuelSitesIFuelSitesClient(client, builder));
            RestService.RegisterGeneratedFactory<global::Garvanex.Sdk.Images.IImagesClient>((client, builder) => new GarvanexSdkImagesIImagesClient(client, builder));
            RestService.RegisterGeneratedFactory<global::Garvanex.Sdk.Products.IProductsClient>((client, builder) => new GarvanexSdkProductsIProductsClient(client, builder));
            RestService.RegisterGeneratedFactory<global::Garvanex.Sdk.Route.IRouteClient>((client, builder) => new GarvanexSdkRouteIRouteClient(client, builder));
        }
    }
}
