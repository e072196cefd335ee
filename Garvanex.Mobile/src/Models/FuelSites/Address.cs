/*
 * Holds the parts of a postal address and turns them into one comma-separated line, which is the
 * only form FuelSite keeps. Values are set once in the constructor, and the properties have no
 * setters.
 */
using System.Linq;

namespace Garvanex.Mobile.Models.FuelSites
{
    public class Address
    {
        public Address(
            string line1,
            string line2,
            string city,
            string postcode)
        {
            Line1 = line1;
            Line2 = line2;
            City = city;
            Postcode = postcode;
        }

        /// <summary>
        /// 1st line of address
        /// </summary>
        public string Line1 { get; }

        /// <summary>
        /// 2nd line of address
        /// </summary>
        public string Line2 { get; }

        /// <summary>
        /// City
        /// </summary>
        public string City { get; }

        /// <summary>
        /// County
        /// </summary>
        public string County { get; }

        /// <summary>
        /// Postcode
        /// </summary>
        public string Postcode { get; }

        /// <summary>
        /// Joins Line1, Line2, City and Postcode with ", " and skips any that are null, empty or
        /// whitespace, so no doubled commas appear. For example, ("A", " ", "B", "C") gives "A, B,
        /// C".
        /// </summary>
        public override string ToString()
        {
            return string.Join(", ", new[]
            {
                Line1,
                Line2,
                City,
                Postcode
            }.Where(s => !string.IsNullOrWhiteSpace(s)));
        }
    }
}
