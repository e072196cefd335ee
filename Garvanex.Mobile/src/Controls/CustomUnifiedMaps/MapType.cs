/*
 * Lists the three map display styles: Street, Satellite and Hybrid.
 */
namespace Garvanex.Mobile.Controls.CustomUnifiedMaps
{
    public enum MapType
    {
        Street,
        Satellite,
        Hybrid,
    }
}
