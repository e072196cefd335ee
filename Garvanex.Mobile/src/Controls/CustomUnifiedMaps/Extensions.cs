/*
 * Helpers for the custom map: an equality test that tolerates nulls, and a step along a great
 * circle that finds the point a given distance and bearing away from a position on a spherical
 * Earth.
 */
using System;

namespace Garvanex.Mobile.Controls.CustomUnifiedMaps
{
	public static class Extensions
	{
		/// <summary>
		/// Returns true when both arguments are null; otherwise it calls Equals on whichever
		/// argument is not null.
		/// </summary>
		public static bool EqualsSafe(this object a, object b)
		{
			if (a != null)
			{
				return a.Equals(b);
			}

			return b == null || b.Equals(a);
		}

		/// <summary>
		/// Distance is in metres and angle is a bearing in degrees, 0 north and 90 east; e.g.
		/// 111319 m at 0 from (0,0) gives about (1,0), since 111319 / 6378137 is one degree in
		/// radians.
		/// </summary>
		public static Position GetPositionFromAngle(this Position center, double distance, double angle)
		{
			var radius = 6378137.0;    // Earths radius
			var longitude = ToRadians(center.Longitude);
			var latitude = ToRadians(center.Latitude);
			var angleR = ToRadians(angle);

			var latResult = Math.Asin(Math.Sin(latitude) * Math.Cos(distance / radius) +
				Math.Cos(latitude) * Math.Sin(distance / radius) * Math.Cos(angleR));
			var lngResult = longitude + Math.Atan2(Math.Sin(angleR) * Math.Sin(distance / radius) * Math.Cos(latitude),
				Math.Cos(distance / radius) - Math.Sin(latitude) * Math.Sin(latResult));

			var lat = ToDegrees(latResult);
			var lng = ToDegrees(lngResult);

			return new Position(lat, lng);
		}

		public static double ToRadians(double val)
		{
			return (Math.PI / 180) * val;
		}

		static double ToDegrees(double angle)
		{
			return angle * (180.0 / Math.PI);
		}
	}
}
