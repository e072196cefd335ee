/*
 * An immutable latitude and longitude pair in degrees; equality and hashing compare both values
 * exactly.
 */
using System;
using System.Globalization;

namespace Garvanex.Mobile.Controls.CustomUnifiedMaps
{
    /// <summary>
    /// A point on the map in degrees, with value equality.
    /// </summary>
    public struct Position : IEquatable<Position>
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }

        /// <summary>
        /// Exact double comparison: positions that differ only by rounding are unequal, and
        /// MapRegion equality inherits this.
        /// </summary>
        public bool Equals(Position other) => Latitude == other.Latitude && Longitude == other.Longitude;

        public override bool Equals(object obj) => obj is Position other && Equals(other);

        public override int GetHashCode() => (Latitude, Longitude).GetHashCode();

        /// <summary>
        /// Invariant culture keeps the dot as decimal point, so 51.5 and -0.12 always print as
        /// "51.5,-0.12".
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", Latitude, Longitude);
    }
}
