/*
 * Ensures location permission and reports the resulting status; file storage permission is ensured
 * without returning a status.
 */
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Garvanex.Mobile.Core.Services
{
    public interface IPermissionsHandler
    {
        Task<PermissionStatus> EnsureLocationPermissionsAsync();
        Task EnsureFileStoragePermissionsAsync();
    }
}
