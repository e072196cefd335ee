/*
 * Describes a circular map overlay by its centre position, radius, colours and line width, all
 * read-only.
 */
using Xamarin.Forms;

namespace Garvanex.Mobile.Controls.CustomUnifiedMaps.Annotations
{
    public interface ICircleOverlay : IMapOverlay, IMapAnnotation
    {
        Position Location { get; }
        Color Color { get; }
        Color FillColor { get; }
        float Radius { get; }
        Color StrokeColor { get; }
        float LineWidth { get; }
    }
}
