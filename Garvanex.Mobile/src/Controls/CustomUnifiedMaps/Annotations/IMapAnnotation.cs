namespace Garvanex.Mobile.Controls.CustomUnifiedMaps.Annotations
{
    /// <summary>
    /// Anything drawn on the map at a place: pins, circles, lines.
    /// </summary>
    public interface IMapAnnotation
    {
    }
}
