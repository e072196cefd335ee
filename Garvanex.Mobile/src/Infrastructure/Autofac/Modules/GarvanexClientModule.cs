/*
 * Registers the API layer with Autofac. It sets up one shared HttpClient aimed at the API base
 * address, four typed clients (route, products, fuel sites, images) and GarvanexClient behind
 * IGarvanexClient. When App.IsDebug is true, each typed client is the matching Static
 * implementation. Otherwise it is a Refit proxy over the shared client, using camel-case JSON and
 * string enums, so every call passes through GarvanexHttpClientHandler and carries the API key.
 * Any factory failure is sent to App Center crash tracking and then rethrown.
 */
using System;
using System.Net.Http;
using Akavache;
using Autofac;
using Garvanex.Mobile.Core;
using Garvanex.Mobile.Core.Services;
using Garvanex.Sdk;
using Garvanex.Sdk.Fake;
using Garvanex.Sdk.FuelSites;
using Garvanex.Sdk.Images;
using Garvanex.Sdk.Products;
using Garvanex.Sdk.Route;

using Refit;

namespace Garvanex.Mobile.Infrastructure.Autofac.Modules
{
    public class GarvanexClientModule : Module
    {
        /// <summary>
        /// Name that links the shared HttpClient registration to the Refit factories that resolve
        /// it.
        /// </summary>
        private const string RefitHttpClient = "RefitHttpClient";

        protected override void Load(ContainerBuilder builder)
        {
            // Settings shared by all four Refit proxies: property names are written and read in
            // camel case, and enums travel as their names rather than numbers.
            var refitSettings = new RefitSettings(new NewtonsoftJsonContentSerializer(new Newtonsoft.Json.JsonSerializerSettings
            {
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver(),
                Converters = { new Newtonsoft.Json.Converters.StringEnumConverter() }
            }));

            builder.Register(cc =>
            {
                try
                {
                    return new HttpClient(new GarvanexHttpClientHandler())
                    {
                        BaseAddress = new Uri(Api.ApiUrl),
                        Timeout = new TimeSpan(0, 1, 30)
                    };
                }
                catch (Exception e)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                    // Rethrowing after logging lets the failure still reach whatever code resolved
                    // the service.
                    throw;
                }
            }).Named<HttpClient>(RefitHttpClient).SingleInstance();

            builder.Register(cc =>
            {
                try
                {
                    // When App.IsDebug is true the static client is returned and the named
                    // HttpClient is never resolved.
                    if (App.IsDebug)
                    {
                        return new StaticRoutesClient();
                    }
                    return RestService.For<IRouteClient>(cc.ResolveNamed<HttpClient>(RefitHttpClient), refitSettings);
                }
                catch (Exception e)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                    throw;
                }
            }).AsSelf().InstancePerDependency();

            builder.Register(cc =>
            {
                try
                {
                    if (App.IsDebug)
                    {
                        return new StaticProductsClient();
                    }
                    return RestService.For<IProductsClient>(cc.ResolveNamed<HttpClient>(RefitHttpClient), refitSettings);
                }
                catch (Exception e)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                    throw;
                }
            }).AsSelf().InstancePerDependency();

            builder.Register(cc =>
            {
                try
                {
                    if (App.IsDebug)
                    {
                        return new StaticFuelSiteClient();
                    }
                    return RestService.For<IFuelSitesClient>(cc.ResolveNamed<HttpClient>(RefitHttpClient), refitSettings);
                }
                catch (Exception e)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                    throw;
                }
            }).AsSelf().InstancePerDependency();

            builder.Register(cc =>
            {
                try
                {
                    if (App.IsDebug)
                    {
                        return new StaticImagesClient();
                    }
                    return RestService.For<IImagesClient>(cc.ResolveNamed<HttpClient>(RefitHttpClient), refitSettings);
                }
                catch (Exception e)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                    throw;
                }
            }).AsSelf().InstancePerDependency();


            // Gives a new GarvanexClient on each resolve, exposed only as IGarvanexClient.
            builder.RegisterType<GarvanexClient>()
                .As<IGarvanexClient>()
                .InstancePerDependency();
        }
    }
}
