/*
 * Describes a polyline overlay as an enumerable sequence of positions that grows through Add, with
 * a bounding region, stroke colour and width.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Garvanex.Mobile.Controls.CustomUnifiedMaps.Annotations
{
    public interface IPolylineOverlay : IMapOverlay, IMapAnnotation, IEnumerable<Position>
    {
        MapRegion BoundingBox { get; }
        Color StrokeColor { get; }
        float LineWidth { get; }

        void Add(Position item);
    }
}
