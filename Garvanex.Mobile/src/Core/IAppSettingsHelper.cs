/*
 * Abstracts opening the app's settings, leaving the mechanism to implementers.
 */
namespace Garvanex.Mobile.Core
{
    public interface IAppSettingsHelper
    {
        void OpenAppSettings();
    }
}
