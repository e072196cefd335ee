/*
 * Describes one fuel site as returned by the site listing and route calls: its pole-sign images,
 * position, address, services, product ids and tier.
 */
using Garvanex.Sdk.Images;
using Garvanex.Sdk.Route;
using System.Collections.Generic;
using System.Linq;

namespace Garvanex.Sdk.FuelSites.List
{
    public class FuelSiteProjection
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public PoleSignImageProjection PoleSign { get; set; }
        public LatLng Position { get; set; }
        public AddressProjection Address { get; set; }
        public bool Open24Hours { get; set; }
        public ServicesProjection Services { get; set; }
        public string TelephoneNumber { get; set; }
        public IReadOnlyCollection<ProductIdsProjection> ProductIds { get; set; }
        public string Tier { get; set; }

        /// <summary>
        /// Joins the name and the five address parts with ", ". Address must be non-null or this
        /// throws NullReferenceException. Null parts count as empty, so Name "A", Line1 "1 High
        /// St", Town "X" and the rest null gives "A, 1 High St, , X, , ".
        /// </summary>
        public override string ToString()
        {
            return string.Join(
                ", ",
                Name,
                Address.Line1,
                Address.Line2,
                Address.Town,
                Address.County,
                Address.Postcode);
        }
    }
}
