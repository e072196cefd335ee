/*
 * A flat sample record of one site in the fake SDK, with its position, address lines, facilities,
 * charge points and products all on one object.
 */
using System.Collections.Generic;
using Garvanex.Sdk.Images;

namespace Garvanex.Sdk.Fake
{
    /// <summary>
    /// A sample site as Context lists it, flat, before the clients shape it into projections.
    /// </summary>
    public class PetrolStation
    {
        public string Id { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// Holds the SDK's own pole sign projection type rather than a plain url.
        /// </summary>
        public PoleSignImageProjection PoleSign { get; set; }
        public string Name { get; set; }
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string Town { get; set; }
        public string County { get; set; }
        public string Postcode { get; set; }
        /// <summary>
        /// A stored value; nothing here works it out from Latitude and Longitude.
        /// </summary>
        public double Distance { get; set; }
        public bool Open24Hours { get; set; }
        public bool HGVFriendly { get; set; }
        public bool HasType1Connectors { get; set; }
        public bool HasType2ACConnectors { get; set; }
        public bool HasCCSDCConnectors { get; set; }
        public bool HasCHAdeMODCConnectors { get; set; }
        /// <summary>
        /// Charge point counts per speed; nothing here keeps them in line with the connector flags.
        /// </summary>
        public int SlowChargePoints { get; set; }
        public int FastChargePoints { get; set; }
        public int RapidChargePoints { get; set; }
        public int UltraRapidChargePoints { get; set; }
        /// <summary>
        /// The fake SDK's Product from this namespace, not the mobile app's Product model.
        /// </summary>
        public IEnumerable<Product> Products { get; set; }
    }
}
