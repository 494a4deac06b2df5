// Stand-in for Plugin.Permissions: the device's permission prompt. Whether the user grants a request
// is the device's answer, given by CrossPermissions.UserGrants; a granted permission stays granted.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Camera,
        Storage
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        /// <summary>The user's answer to the next permission requests (default: grants).</summary>
        public static volatile bool UserGrants = true;

        public static IPermissions Current { get; } = new Permissions();

        /// <summary>The user takes the permissions back in the system settings.</summary>
        public static void Revoke(params Permission[] permissions)
        {
            foreach (var permission in permissions)
                ((Permissions)Current).granted.TryRemove(permission, out _);
        }

        class Permissions : IPermissions
        {
            internal readonly ConcurrentDictionary<Permission, bool> granted = new ConcurrentDictionary<Permission, bool>();

            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
                Task.FromResult(granted.ContainsKey(permission) ? PermissionStatus.Granted : PermissionStatus.Denied);

            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            {
                var results = new Dictionary<Permission, PermissionStatus>();
                foreach (var permission in permissions)
                {
                    if (UserGrants)
                        granted[permission] = true;
                    results[permission] = granted.ContainsKey(permission) ? PermissionStatus.Granted : PermissionStatus.Denied;
                }
                return Task.FromResult(results);
            }
        }
    }
}
