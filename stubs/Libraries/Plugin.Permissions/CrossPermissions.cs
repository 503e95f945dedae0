// Stands in for Plugin.Permissions: run-time permission checks and requests, asked of the user through a confirm dialog and remembered in memory.
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get; set; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation : IPermissions
    {
        /// <summary>
        /// Statuses live only in memory, so each permission starts as Unknown on every run, unlike
        /// the operating system, which keeps the user's answers.
        /// </summary>
        private readonly Dictionary<Permission, PermissionStatus> _statuses = new Dictionary<Permission, PermissionStatus>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            lock (_statuses)
                return Task.FromResult(_statuses.TryGetValue(permission, out var s) ? s : PermissionStatus.Unknown);
        }

        // As on Android, a permission the user has denied asks for a rationale; a request still asks the user again.
        public async Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => await CheckPermissionStatusAsync(permission) == PermissionStatus.Denied;

        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                var status = await CheckPermissionStatusAsync(permission);
                if (status != PermissionStatus.Granted)
                {
                    bool allowed = await UserDialogs.Instance.ConfirmAsync(
                        $"Allow the app to access your {permission.ToString().ToLowerInvariant()}?", "Permission", "Allow", "Deny");
                    status = allowed ? PermissionStatus.Granted : PermissionStatus.Denied;
                    lock (_statuses)
                        _statuses[permission] = status;
                }
                results[permission] = status;
            }
            return results;
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }

    /// <summary>
    /// Only two permissions besides Unknown; the library's enum has many more, such as Location,
    /// Microphone and Storage.
    /// </summary>
    public enum Permission { Unknown, Camera, Contacts }

    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }
}
