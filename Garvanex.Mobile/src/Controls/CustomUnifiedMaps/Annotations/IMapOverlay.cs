namespace Garvanex.Mobile.Controls.CustomUnifiedMaps.Annotations
{
    /// <summary>
    /// A shape drawn over the map, such as a route line.
    /// </summary>
    public interface IMapOverlay
    {
    }
}
