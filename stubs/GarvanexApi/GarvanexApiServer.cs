// Stand-in for the Garvanex API: the five GET routes of the SDK's interfaces, answered from the fake
// SDK's sample data (Context and its clients), as JSON by Newtonsoft with camel-case names. Routing is
// not rebuilt: directions give the stored route.
using System;
using System.Globalization;
using System.Linq;
using Garvanex.Sdk.Fake;
using Garvanex.Sdk.FuelSites.List;
using Garvanex.Sdk.Products.List;
using Garvanex.Sdk.Route;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace GarvanexApi
{
    public static class GarvanexApiServer
    {
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };

        public static void Main(string[] args) => Build(args).Run();

        /// <summary>The server, bound where --urls says (127.0.0.1:5080 when it says nothing).</summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null)
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var app = builder.Build();

            app.Use(async (context, next) =>
            {
                await next();
                Console.WriteLine($"{context.Request.Method} {context.Request.Path}{context.Request.QueryString} X-ApiKey: {context.Request.Headers["X-ApiKey"]} -> {context.Response.StatusCode}");
            });

            app.MapGet("/sites/list", async (HttpRequest request) =>
            {
                var centre = ParseLatLng(request.Query["Query"]);
                var radius = double.Parse(request.Query["Radius"], CultureInfo.InvariantCulture);
                var productIds = request.Query["productId"].ToArray();
                var tiers = request.Query["tier"].ToArray();
                var all = await new StaticFuelSiteClient().ListAsync(new ListFuelSitesRequest(), productIds, tiers);
                var sites = all.Sites
                    .Where(x => Distance(centre.Value, x.Position) <= radius)
                    .Where(x => typeof(ListFuelSitesRequest).GetProperties()
                        .Where(flag => flag.PropertyType == typeof(bool?) && request.Query[flag.Name] == "True")
                        .All(flag => HasService(x, flag.Name)))
                    .Where(x => !productIds.Any() || x.ProductIds.Any(p => productIds.Contains(p.Id)))
                    .Where(x => !tiers.Any() || tiers.Contains(x.Tier))
                    .ToList();
                return Json(new ListFuelSitesResponse
                {
                    Sites = sites.Skip(Number(request, "Skip")).Take(Number(request, "Take")).ToList(),
                    TotalCount = sites.Count
                });
            });

            app.MapGet("/products/list", async (HttpRequest request) =>
            {
                var all = await new StaticProductsClient().ListAsync(0, int.MaxValue);
                return Json(new ListProductsResponse
                {
                    Products = all.Products.Skip(Number(request, "skip")).Take(Number(request, "take")).ToList().AsReadOnly(),
                    TotalCount = all.Products.Count
                });
            });

            app.MapGet("/images/list", async () => Json(await new StaticImagesClient().ListImagesAsync()));

            app.MapGet("/directions/find", async () => Json(await new StaticRoutesClient().FindRouteDirectionsAsync(null, null, null, null)));

            app.MapGet("/locations/find", (HttpRequest request) =>
            {
                var query = ((string)request.Query["query"] ?? "").Trim();
                var station = Context.PetrolStations.FirstOrDefault(x =>
                    string.Equals(x.Town?.Trim(), query, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(x.Postcode?.Trim(), query, StringComparison.OrdinalIgnoreCase));
                var position = ParseLatLng(query) ?? (station == null ? (LatLng?)null : new LatLng(station.Latitude, station.Longitude));
                return position == null ? Results.NotFound() : Json(new GeocodeLocationResponse { Position = position.Value });
            });

            return app;
        }

        private static IResult Json(object value) => Results.Content(JsonConvert.SerializeObject(value, JsonSettings), "application/json");

        private static int Number(HttpRequest request, string name)
            => int.TryParse(request.Query[name], out var value) ? value : 0;

        /// <summary>"lat,lng" read as a position; null for any other text.</summary>
        private static LatLng? ParseLatLng(string text)
        {
            var parts = (text ?? "").Split(',');
            return parts.Length == 2
                   && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                   && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lng)
                ? new LatLng(lat, lng)
                : (LatLng?)null;
        }

        /// <summary>Whether the site has the service of that name; one the sample data does not hold, it has not.</summary>
        private static bool HasService(FuelSiteProjection site, string name)
            => (typeof(ServicesProjection).GetProperty(name)?.GetValue(site.Services)
                ?? typeof(FuelSiteProjection).GetProperty(name)?.GetValue(site)) is bool value && value;

        /// <summary>Great-circle distance in kilometres.</summary>
        private static double Distance(LatLng a, LatLng b)
        {
            double Radians(double degrees) => degrees * Math.PI / 180;
            var h = Math.Pow(Math.Sin(Radians(b.Latitude - a.Latitude) / 2), 2) +
                    Math.Cos(Radians(a.Latitude)) * Math.Cos(Radians(b.Latitude)) * Math.Pow(Math.Sin(Radians(b.Longitude - a.Longitude) / 2), 2);
            return 2 * 6371 * Math.Asin(Math.Sqrt(h));
        }
    }
}
