/*
 * Registers app services as container-wide singletons: an in-memory Akavache cache, the pin and
 * card image caches, and the fuel site, clustering, permissions and native map services. The pin
 * image cache resolves IGarvanexClient, so that client's registration must be in the same
 * container.
 */
using System;
using System.Net.Http;
using Akavache;
using Autofac;
using Garvanex.Mobile.Core;
using Garvanex.Mobile.Core.Services;
using Garvanex.Sdk;
using ModernHttpClient;

namespace Garvanex.Mobile.Infrastructure.Autofac.Modules
{
	public class ServiceModule : Module
    {
        protected internal const string RefitHttpClient = "RefitHttpClient";

        protected override void Load(ContainerBuilder builder)
        {
            // Set before any cache is created, since Akavache uses the application name when
            // naming its stored data.
            BlobCache.ApplicationName = "Garvanex";
            // Data in this in-memory cache is lost when the process ends.
            builder.Register(context => BlobCache.InMemory).As<IBlobCache>().SingleInstance();

            builder.Register<IPinImageCache>(cc =>
            {
                try
                {
                    // Each image cache gets its own plain HttpClient without the API key handler,
                    // and keeps it for the singleton's lifetime.
                    var httpClient = new HttpClient();
                    var garvanexClient = cc.Resolve<IGarvanexClient>();
                    return new PinImageCache(httpClient, garvanexClient);
                }
                catch (Exception e)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                    throw;
                }
            }).AsSelf().SingleInstance();
            builder.Register<ICardImageCache>(cc =>
            {
                try
                {
                    return new CardImageCache(new HttpClient());
                }
                catch (Exception e)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                    throw;
                }
            }).AsSelf().SingleInstance();

            builder.RegisterType<FuelSiteService>().As<IFuelSiteService>().SingleInstance();
            builder.RegisterType<FuelSiteClusterManager>().As<IFuelSiteClusterManager>().SingleInstance();
            builder.RegisterType<PermissionsHandler>().As<IPermissionsHandler>().SingleInstance();
            builder.RegisterType<NativeMapOpeningService>().As<INativeMapOpeningService>().SingleInstance();
        }
    }
}
