/*
 * Red map pin marking a route waypoint at the given coordinates, drawn at ZIndex 99 to sit above
 * lower pins.
 */
using Garvanex.Mobile.Controls.CustomUnifiedMaps.Annotations;
using Garvanex.Sdk.Route;
using Xamarin.Forms;

namespace Garvanex.Mobile.Controls.Pins
{
    public class WaypointPin : MapPin
    {
        public WaypointPin(LatLng position)
        {
            Color = Color.Red;
            ZIndex = 99;
            Location = new CustomUnifiedMaps.Position(position.Latitude, position.Longitude);
        }
    }
}
