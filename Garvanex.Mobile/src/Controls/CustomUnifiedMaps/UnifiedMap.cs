using System;
using System.Collections.Generic;
using Garvanex.Mobile.Controls.CustomUnifiedMaps.Annotations;
using Garvanex.Mobile.Controls.CustomUnifiedMaps.Common;
using Xamarin.Forms;

namespace Garvanex.Mobile.Controls.CustomUnifiedMaps
{
    /// <summary>
    /// The map view. A platform renderer draws Pins and Overlays, carries out the moves asked for
    /// with MoveToRegion and MoveToUserLocation, and reports back through the On* methods: the
    /// region it then shows, the taps and long presses on pins and the taps on the map.
    /// </summary>
    public class UnifiedMap : View
    {
        public static readonly BindableProperty PinsProperty =
            BindableProperty.Create(nameof(Pins), typeof(IEnumerable<IMapPin>), typeof(UnifiedMap));

        public static readonly BindableProperty OverlaysProperty =
            BindableProperty.Create(nameof(Overlays), typeof(IEnumerable<IMapOverlay>), typeof(UnifiedMap));

        public static readonly BindableProperty VisibleRegionProperty =
            BindableProperty.Create(nameof(VisibleRegion), typeof(MapRegion), typeof(UnifiedMap), null, BindingMode.TwoWay);

        public IEnumerable<IMapPin> Pins
        {
            get => (IEnumerable<IMapPin>)GetValue(PinsProperty);
            set => SetValue(PinsProperty, value);
        }

        public IEnumerable<IMapOverlay> Overlays
        {
            get => (IEnumerable<IMapOverlay>)GetValue(OverlaysProperty);
            set => SetValue(OverlaysProperty, value);
        }

        public MapRegion VisibleRegion
        {
            get => (MapRegion)GetValue(VisibleRegionProperty);
            set => SetValue(VisibleRegionProperty, value);
        }

        /// <summary>The region asked for and not yet shown; null with UserLocationRequested for the user's location.</summary>
        public MapRegion RequestedRegion { get; private set; }

        public bool UserLocationRequested { get; private set; }

        /// <summary>Raised for the renderer when a move is asked for.</summary>
        public event EventHandler MoveRequested;

        public event EventHandler<MapEventArgs<IMapAnnotation>> PinClicked;
        public event EventHandler<MapEventArgs<IMapAnnotation>> PinLongClicked;
        public event EventHandler<MapEventArgs<Position>> MapClicked;
        public event EventHandler<MapEventArgs<MapRegion>> VisibleRegionChanged;

        public void MoveToRegion(MapRegion region, bool animated = true)
        {
            RequestedRegion = region;
            UserLocationRequested = false;
            MoveRequested?.Invoke(this, EventArgs.Empty);
        }

        public void MoveToUserLocation(bool animated = true)
        {
            RequestedRegion = null;
            UserLocationRequested = true;
            MoveRequested?.Invoke(this, EventArgs.Empty);
        }

        public void OnVisibleRegionChanged(MapRegion region)
        {
            RequestedRegion = null;
            UserLocationRequested = false;
            VisibleRegion = region;
            VisibleRegionChanged?.Invoke(this, new MapEventArgs<MapRegion>(region));
        }

        public void OnPinClicked(IMapPin pin) => PinClicked?.Invoke(this, new MapEventArgs<IMapAnnotation>(pin));

        public void OnPinLongClicked(IMapPin pin) => PinLongClicked?.Invoke(this, new MapEventArgs<IMapAnnotation>(pin));

        public void OnMapClicked(Position position) => MapClicked?.Invoke(this, new MapEventArgs<Position>(position));
    }
}
