/*
 * Fetches fuel sites around a location from the Garvanex client, caching each distinct query in
 * Akavache for ten minutes, and merges fetched sites into a list the caller already holds.
 * GetFuelSitesAroundLocationAsync tries the cache first, then the client, and returns an empty
 * response when the client call fails. ReconciledFuelSites matches sites by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using Garvanex.Mobile.Models.FuelSites;
using Garvanex.Mobile.ViewModels.Shared;
using Garvanex.Sdk;
using Garvanex.Sdk.FuelSites.List;
using Garvanex.Sdk.Route;
using Microsoft.AppCenter.Crashes;

namespace Garvanex.Mobile.Core.Services
{
    /// <summary>
    /// The fuel site service.
    /// </summary>
    public class FuelSiteService : IFuelSiteService
    {
        private readonly IGarvanexClient garvanexClient;
        private readonly IBlobCache blobCache;

        /// <summary>
        /// Initializes a new instance of the <see cref="FuelSiteService"/> class.
        /// </summary>
        /// <param name="garvanexClient">The garvanex client.</param>
        public FuelSiteService(IGarvanexClient garvanexClient, IBlobCache blobCache)
        {
            this.garvanexClient = garvanexClient;
            this.blobCache = blobCache;
        }

        /// <summary>
        /// Gets the fuel sites around the aspect location.
        /// </summary>
        /// <param name="location">The location to search from.</param>
        /// <param name="filter">The filter to use.</param>
        /// <param name="radius">The search radius.</param>
        /// <param name="cts">The cancellation token.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public async Task<ListFuelSitesResponse> GetFuelSitesAroundLocationAsync(
            LatLng location,
            FuelSiteFilter filter,
            double radius,
            int skip,
            int take,
            CancellationToken cts = default)
        {
            // The key joins the location's hash code, the filter's string form, radius, skip and
            // take, so each page of each query is cached on its own; filters with the same string
            // form share entries.
            var cacheKey = $"FuelSitesAroundLocation:{location.GetHashCode()}_{filter}_{radius}_{skip}_{take}";
            var cacheKeys = await this.blobCache.GetAllKeys();

            if (cacheKeys.Contains(cacheKey))
            {
                // A failed cache read is swallowed, and the code falls through to the client
                // request.
                try
                {
                    return await this.blobCache.GetObject<ListFuelSitesResponse>(cacheKey);
                }
                catch (Exception)
                {
                    // unable to get object, lets do it the proper way
                }
            }

            try
            {
                // A ticked amenity flag is sent as true and an unticked one as null, not false.
                // Selected products supply their ids; those with HasTiers also supply tier
                // strings, which are merged without duplicates and sorted: tiers 1 and 3 on one
                // product plus tier 1 on another give ["1", "3"].
                var response = await this.garvanexClient.FuelSites.ListAsync(
                     new ListFuelSitesRequest { Query = location.ToString(), Radius = radius, HgvFriendly = filter.HgvFriedly ? true : (bool?)null, LcvFriendly = filter.LcvFriendly ? true : (bool?)null, ATM = filter.ATM ? true : (bool?)null, Open24Hours = filter.Open24Hours ? true : (bool?)null, CarFriendly = filter.CarFriendly ? true : (bool?)null, AutoWash = filter.AutoWash ? true : (bool?)null, HotFood = filter.HotFood ? true : (bool?)null, HotDrinks = filter.HotDrinks ? true : (bool?)null, JetWash = filter.JetWash ? true : (bool?)null, LPG = filter.LPG ? true : (bool?)null, Microwave = filter.Microwave ? true : (bool?)null, RedDiesel = filter.RedDiesel ? true : (bool?)null, Shop = filter.Shop ? true : (bool?)null, Skip = skip, Take = take }, filter.Products.Where(x => x.IsSelected).Select(x => x.Item.Id).ToArray(), filter.Products.Where(x => x.IsSelected).SelectMany(x =>
                {
                    var tiers = new List<string>();
                    if (x.Item.HasTiers)
                    {
                        if (x.Item.Tier1)
                        {
                            tiers.Add("1");
                        }

                        if (x.Item.Tier2)
                        {
                            tiers.Add("2");
                        }

                        if (x.Item.Tier3)
                        {
                            tiers.Add("3");
                        }
                    }

                    return tiers;
                }).Distinct().OrderBy(x => x).ToArray(), cts);

                // Only successful responses are cached; if this insert throws, the catch below
                // returns an empty response instead.
                await this.blobCache.InsertObject(cacheKey, response, TimeSpan.FromMinutes(10));
                return response;
            }
            catch (Exception ex)
            {
                // The empty fallback is not cached, so the next call asks the client again.
                Crashes.TrackError(ex);
                return new ListFuelSitesResponse();
            }
        }

        /// <summary>
        /// Adds each new site whose Id is absent to existingSites, changing the caller's list.
        /// Returns, in newFuelSites order, either that new site or the existing site with the same
        /// Id. When newFuelSites repeats an Id, only the first occurrence is added and each later
        /// repeat returns that instance.
        /// </summary>
        public IEnumerable<FuelSite> ReconciledFuelSites(
            IList<FuelSite> existingSites,
            IEnumerable<FuelSite> newFuelSites)
        {
            var reconciledSites = new List<FuelSite>();

            foreach (var site in newFuelSites)
            {
                if (existingSites.All(x => x.Id != site.Id))
                {
                    existingSites.Add(site);
                    reconciledSites.Add(site);
                }
                else
                {
                    reconciledSites.Add(existingSites.FirstOrDefault(y => y.Id == site.Id));
                }
            }

            return reconciledSites;
        }
    }
}
