/*
 * Pairs a map pin with its plotting state; the state keeps its default until it is set.
 */
using Garvanex.Mobile.Controls.CustomUnifiedMaps.Annotations;

namespace Garvanex.Mobile.ViewModels.Shared
{
    public class PinPlottingState
    {
        public MapPin Pin { get; set; }
        public PlottingState PlottingState { get; set; }

        public PinPlottingState(MapPin pin)
        {
            Pin = pin;
        }
    }
}
