using Xamarin.Forms;

namespace Garvanex.Mobile.Controls.CustomUnifiedMaps.Annotations
{
    /// <summary>
    /// A pin on the map; the pins of Controls.Pins set what they show.
    /// </summary>
    public class MapPin : IMapPin
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Snippet { get; set; }
        public Position Location { get; set; }
        public Color Color { get; set; }
        public Color SelectedColor { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource SelectedImage { get; set; }
        public Point Anchor { get; set; }
        public int ZIndex { get; set; }
        public bool Draggable { get; set; }
    }
}
