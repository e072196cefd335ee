// Stand-in for Plugin.Permissions: a plain stand-in of the phone. Each permission's status is a value
// that a caller (the host, a test) sets; a request answers with that status.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Location,
        LocationAlways,
        LocationWhenInUse,
        Storage
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        /// <summary>What the phone answers for each permission; one not set is Unknown.</summary>
        public Dictionary<Permission, PermissionStatus> Statuses { get; } = new Dictionary<Permission, PermissionStatus>();

        /// <summary>Whether the phone asks for a rationale before a request.</summary>
        public bool ShowRationale { get; set; }

        private PermissionStatus StatusOf(Permission permission)
            => Statuses.TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(StatusOf(permission));

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            => Task.FromResult(permissions.Distinct().ToDictionary(x => x, StatusOf));

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(ShowRationale);
    }

    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }
}
