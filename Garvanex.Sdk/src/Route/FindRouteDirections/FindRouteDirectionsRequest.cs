/*
 * Carries the start, finish and facility filters for the route search.
 * IRouteClient.FindRouteDirectionsAsync flattens it into query parameters beside the product, tier
 * and waypoint arrays.
 */
using Newtonsoft.Json;

namespace Garvanex.Sdk.Route.FindRouteDirections
{
    public class FindRouteDirectionsRequest
    {
        public string Start { get; set; }
        public string Finish { get; set; }
        /// <summary>
        /// These are the same nullable facility flags as in the site listing request, but there are
        /// no connector or charge point filters, no radius and no paging.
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

        /// <summary>
        /// Serialises with Json.NET, so unset filters appear as null in the output.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
