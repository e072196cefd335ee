/*
 * Value type for a latitude/longitude pair with value equality. Rounding in the constructor lets
 * positions built from longer inputs compare equal.
 */
using System;

namespace Garvanex.Sdk.Route
{
    public struct LatLng : IEquatable<LatLng>
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        /// <summary>
        /// Rounds both parts to seven decimals with Math.Round's default banker's rounding, so
        /// (51.50735091, -0.12775829) becomes (51.5073509, -0.1277583). The property setters do not
        /// round, and default(LatLng) is (0,0).
        /// </summary>
        public LatLng(double lat, double lng)
        {
            Latitude = Math.Round(lat, 7);
            Longitude = Math.Round(lng, 7);
        }

        public override bool Equals(object obj)
        {
            return obj is LatLng && Equals((LatLng)obj);
        }
        /// <summary>
        /// Uses exact double comparison; the constructor's rounding is what makes 51.50735091 and
        /// 51.50735094 equal, since both become 51.5073509.
        /// </summary>
        public bool Equals(LatLng other)
        {
            return Latitude == other.Latitude && Longitude == other.Longitude;
        }
        /// <summary>
        /// For example, the pair from the constructor example prints as "51.5073509,-0.1277583".
        /// </summary>
        public override string ToString()
        {
            // Formats as "lat,lng" with a decimal point whatever the current culture, so the comma
            // only ever separates the two parts.
            return FormattableString.Invariant($"{Latitude},{Longitude}");
        }
        /// <summary>
        /// Combines both components' hashes with a fixed seed and multiplier, relying on unchecked
        /// integer overflow. Equal pairs produce equal results.
        /// </summary>
        public override int GetHashCode()
        {
            int hashCode = 634768086;
            hashCode = hashCode * -1521134295 + Latitude.GetHashCode();
            hashCode = hashCode * -1521134295 + Longitude.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Delegates to Equals, so == follows the same exact comparison, and != is its negation.
        /// </summary>
        public static bool operator ==(LatLng lng1, LatLng lng2)
        {
            return lng1.Equals(lng2);
        }

        public static bool operator !=(LatLng lng1, LatLng lng2)
        {
            return !(lng1 == lng2);
        }
    }
}
