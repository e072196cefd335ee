using System;
using Garvanex.Mobile.Infrastructure.Extensions;

namespace Garvanex.Mobile.Controls.CustomUnifiedMaps
{
    /// <summary>
    /// The part of the map shown: a centre with a latitude and a longitude span in degrees. Include
    /// and Inflate grow it in place. Two regions are equal when centre and spans are.
    /// </summary>
    public class MapRegion : IEquatable<MapRegion>
    {
        private const double KilometresPerDegree = 111.32;

        /// <summary>
        /// The square around center whose corners lie radius kilometres away, so that
        /// ToRadiusOfBoundingBox gives the radius back.
        /// </summary>
        public MapRegion(Position center, double radius)
            : this(center,
                2 * radius / Math.Sqrt(2) / KilometresPerDegree,
                2 * radius / Math.Sqrt(2) / (KilometresPerDegree * Math.Cos(Extensions.ToRadians(center.Latitude))))
        {
        }

        public MapRegion(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Position Center { get; private set; }
        public double LatitudeDegrees { get; private set; }
        public double LongitudeDegrees { get; private set; }

        /// <summary>The north-west corner.</summary>
        public Position TopLeft => new Position(Center.Latitude + LatitudeDegrees / 2, Center.Longitude - LongitudeDegrees / 2);

        /// <summary>The south-east corner.</summary>
        public Position BottomRight => new Position(Center.Latitude - LatitudeDegrees / 2, Center.Longitude + LongitudeDegrees / 2);

        /// <summary>Grows the region so that it holds position.</summary>
        public void Include(Position position)
        {
            var north = Math.Max(TopLeft.Latitude, position.Latitude);
            var south = Math.Min(BottomRight.Latitude, position.Latitude);
            var west = Math.Min(TopLeft.Longitude, position.Longitude);
            var east = Math.Max(BottomRight.Longitude, position.Longitude);
            Center = new Position((north + south) / 2, (west + east) / 2);
            LatitudeDegrees = north - south;
            LongitudeDegrees = east - west;
        }

        /// <summary>Grows each span by the given fraction of itself, keeping the centre.</summary>
        public void Inflate(float latitudeFraction, float longitudeFraction)
        {
            LatitudeDegrees *= 1 + latitudeFraction;
            LongitudeDegrees *= 1 + longitudeFraction;
        }

        public bool Equals(MapRegion other)
            => other != null && Center.Equals(other.Center) && LatitudeDegrees == other.LatitudeDegrees && LongitudeDegrees == other.LongitudeDegrees;

        public override bool Equals(object obj) => Equals(obj as MapRegion);

        public override int GetHashCode() => (Center, LatitudeDegrees, LongitudeDegrees).GetHashCode();

        public override string ToString() => $"{Center} ({this.ToRadiusOfBoundingBox():0.##} km)";
    }
}
