using System.Collections.Generic;

namespace Garvanex.Mobile.Models.FuelSites
{
    /// <summary>
    /// Immutable snapshot of a station; amenity flags other than Open24Hours are never set by the
    /// constructor and stay false.
    /// </summary>
    public class FuelSite
    {
        /// <summary>
        /// These two fields are never assigned; the constructor stores into the Address and
        /// ProductIds properties instead.
        /// </summary>
        private readonly Address address;
        private readonly IReadOnlyCollection<string> productIds;

        /// <summary>
        /// Holds the station's services as received.
        /// </summary>
        public Garvanex.Sdk.FuelSites.List.ServicesProjection Services { get; }

        /// <summary>
        ///  Gets the identifier.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Logo
        /// </summary>
        public string PoleSignImageUrl { get; } 

        /// <summary>
        /// Latitude
        /// </summary>
        public double Latitude { get; }

        /// <summary>
        /// Longitude
        /// </summary>
        public double Longitude { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; }

        /// <summary>
        /// Gets the address.
        /// </summary>
        /// <value>
        /// The address.
        /// </value>
        public string Address { get; }

        /// <summary>
        /// Gets a value indicating whether [open24 hours].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [open24 hours]; otherwise, <c>false</c>.
        /// </value>
        public bool Open24Hours { get; }

        /// <summary>
        /// Gets a value indicating whether [at m].
        /// </summary>
        /// <value>
        /// The at m.
        /// </value>
        public bool ATM{ get; }

        /// <summary>
        /// Gets a value indicating whether [auto wash].
        /// </summary>
        /// <value>
        /// The auto wash.
        /// </value>
        public bool AutoWash { get; }

        /// <summary>
        /// Gets a value indicating whether [car friendly].
        /// </summary>
        /// <value>
        /// The car friendly.
        /// </value>
        public bool CarFriendly { get; }

        /// <summary>
        /// Gets a value indicating whether [HGV friendly].
        /// </summary>
        public bool HgvFriendly { get; }

        /// <summary>
        /// Gets a value indicating whether [LCV friendly].
        /// </summary>
        public bool LcvFriendly { get; }

        /// <summary>
        /// Gets a value indicating whether [hot food].
        /// </summary>
        /// <value>
        /// The hot food.
        /// </value>
        public bool HotFood { get; }

        /// <summary>
        /// Gets a value indicating whether [hot drinks].
        /// </summary>
        /// <value>
        /// The hot drinks.
        /// </value>
        public bool HotDrinks { get; }

        /// <summary>
        /// Gets a value indicating whether [jet wash].
        /// </summary>
        /// <value>
        /// The jet wash.
        /// </value>
        public bool JetWash { get; }

        /// <summary>
        /// Gets a value indicating whether [lpg].
        /// </summary>
        /// <value>
        /// The lpg.
        /// </value>
        public bool LPG { get; }

        /// <summary>
        /// Gets a value indicating whether [microwave].
        /// </summary>
        /// <value>
        /// The microwave.
        /// </value>
        public bool Microwave { get; }
      
        /// <summary>
        /// Gets a value indicating whether [red diesel].
        /// </summary>
        /// <value>
        /// The red diesel.
        /// </value>
        public bool RedDiesel { get; }

        /// <summary>
        /// Gets a value indicating whether [shop].
        /// </summary>
        /// <value>
        /// The shop.
        /// </value>
        public bool Shop { get; }

        /// <summary>
        /// Stored as given; no values are checked.
        /// </summary>
        public string Tier { get; }

        /// <summary>
        /// Gets the product ids.
        /// </summary>
        /// <value>
        /// The product ids.
        /// </value>
        public IEnumerable<string> ProductIds { get; }

        /// <summary>
        /// The address is flattened to a string at construction, so later changes to the Address
        /// object are not reflected.
        /// </summary>
        public FuelSite(
            string id,
            double latitude,
            double longitude,
            string name,
            Address address,
            bool open24Hours,
            Garvanex.Sdk.FuelSites.List.ServicesProjection services,
            IReadOnlyCollection<string> productIds,
            string poleSignImageUrl,
            string tier)
        {
            this.Id = id;
            this.Latitude = latitude;
            this.Longitude = longitude;
            this.Name = name;
            // Throws NullReferenceException when address is null.
            this.Address = address.ToString();
            this.Open24Hours = open24Hours;
            this.Services = services;
            // Stores the given collection reference itself, so the caller must not change it
            // afterwards.
            this.ProductIds = productIds;
            this.PoleSignImageUrl = poleSignImageUrl;
            this.Tier = tier;
        }

    }
}
