/*
 * Reports which facilities a site has, as plain flags and charge point counts. These mirror the
 * filters of the listing and route requests.
 */
using System.Collections.Generic;

namespace Garvanex.Sdk.FuelSites.List
{
    public class ServicesProjection
    {
        public bool ATM { get; set; }
        public bool AutoWash { get; set; }
        public bool CarFriendly { get; set; }
        /// <summary>
        /// The counts and flags here are non-nullable, unlike the request filters. A value missing
        /// from the JSON deserialises as 0 or false, so "absent" and "none" cannot be told apart.
        /// </summary>
        public int FastChargePoints { get; set; }
        public bool HgvFriendly { get; set; }
        public bool HotDrinks { get; set; }
        public bool HotFood { get; set; }
        public bool HasType1Connectors { get; set; }
        public bool HasType2ACConnectors { get; set; }
        public bool HasCCSDCConnectors { get; set; }
        public bool HasCHAdeMODCConnectors { get; set; }
        public bool JetWash { get; set; }
        public bool LcvFriendly { get; set; }
        public bool LPG { get; set; }
        public bool Microwave { get; set; }
        public bool RedDiesel { get; set; }
        public bool Shop { get; set; }
        public int SlowChargePoints { get; set; }
        public int RapidChargePoints { get; set; }
        public int UltraRapidChargePoints { get; set; }
    }
}
