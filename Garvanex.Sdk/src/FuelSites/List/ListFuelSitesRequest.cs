/*
 * Carries the search text, radius, paging and facility filters for the site listing.
 * IFuelSitesClient.ListAsync flattens its properties into query parameters, next to the productId
 * and tier arrays.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Garvanex.Sdk.FuelSites.List
{
    public class ListFuelSitesRequest
    {
        public string Query { get; set; }
        /// <summary>
        /// Radius, Skip and Take are non-nullable, so a request that never sets them still carries
        /// 0 for each.
        /// </summary>
        public double Radius { get; set; }
        /// <summary>
        /// The facility and connector filters are nullable, so a caller can leave a filter unset
        /// instead of sending false.
        /// </summary>
        public bool? Open24Hours { get; set; }
        public bool? ATM { get; set; }
        public bool? AutoWash { get; set; }
        public bool? CarFriendly { get; set; }
        public bool? HgvFriendly { get; set; }
        public bool? LcvFriendly { get; set; }
        public bool? HotDrinks { get; set; }
        public bool? HotFood { get; set; }
        public bool? JetWash { get; set; }
        public bool? LPG { get; set; }
        public bool? Microwave { get; set; }
        public bool? RedDiesel { get; set; }
        public bool? Shop { get; set; }
        public bool? HasType1Connectors { get; set; }
        public bool? HasType2ACConnectors { get; set; }
        public bool? HasCCSDCConnectors { get; set; }
        public bool? HasCHAdeMODCConnectors { get; set; }
        /// <summary>
        /// The charge point filters are nullable ints, which keeps "unset" distinct from an
        /// explicit 0.
        /// </summary>
        public int? SlowChargePoints { get; set; }
        public int? FastChargePoints { get; set; }
        public int? RapidChargePoints { get; set; }
        public int? UltraRapidChargePoints { get; set; }
        public int Skip { get; set; }
        public int Take { get; set; }

        /// <summary>
        /// Serialises the whole request with Json.NET, so unset nullable filters appear as null in
        /// the text.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
