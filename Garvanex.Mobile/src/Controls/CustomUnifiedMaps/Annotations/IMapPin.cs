/*
 * Describes a map pin: identity, title and snippet text, colours and images for normal and
 * selected states, an anchor point and z-order; only Location and Draggable are settable.
 */
using Xamarin.Forms;

namespace Garvanex.Mobile.Controls.CustomUnifiedMaps.Annotations
{
    public interface IMapPin : IMapAnnotation
    {
        string Id { get; }
        string Title { get; }
        string Snippet { get; }
        Position Location { get; set; }
        Color Color { get; }
        Color SelectedColor { get; }
        ImageSource Image { get; }
        ImageSource SelectedImage { get; }
        Point Anchor { get; }
        int ZIndex { get; }
        bool Draggable { get; set; }
    }
}
