/*
 * Checks and requests the always-on location and storage permissions through the CrossPermissions
 * plugin. When access isn't granted, it shows alerts through the injected Prism dialog service.
 * The location path prompts the system only for an Unknown status and afterwards sends the user to
 * app settings. The storage path runs its prompts behind a semaphore, so callers take turns.
 */
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Services;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Garvanex.Mobile.Core.Services
{
    public class PermissionsHandler : IPermissionsHandler
    {
        private readonly IPageDialogService pageDialogs;

        /// <summary>
        /// Single-slot gate used only by EnsureFileStoragePermissionsAsync, so only one caller at a
        /// time runs its rationale, request and alerts.
        /// </summary>
        private readonly SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);

        public PermissionsHandler(IPageDialogService pageDialogs)
        {
            this.pageDialogs = pageDialogs;
        }

        public async Task<PermissionStatus> EnsureLocationPermissionsAsync()
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationAlways);
            if (status == PermissionStatus.Granted)
                return status;

            try
            {
                // Only Unknown triggers the system request. Any other status that isn't Granted
                // goes straight to the alert and the settings redirect.
                if (status == PermissionStatus.Unknown)
                {
                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.LocationAlways);
                    if (results.ContainsKey(Permission.LocationAlways))
                        status = results[Permission.LocationAlways];
                }

                if (status != PermissionStatus.Granted)
                {
                    await pageDialogs.DisplayAlertAsync("Location Access Required", 
                                                        "Location access needs to be always enabled. Please enable for this app via Settings.", 
                                                        "Ok");
                    // Opens this app's settings page through a platform service resolved from
                    // DependencyService.
                    DependencyService.Get<IAppSettingsHelper>().OpenAppSettings();
                }
                return status;
            }
            catch (Exception ex)
            {
                // Failures from the request, dialog or settings service are logged and reported as
                // Unknown. The initial check sits outside the try, so its exceptions still reach
                // the caller.
                Log.Warning("Error", ex.ToString());
                return PermissionStatus.Unknown;
            }
        }

        public async Task EnsureFileStoragePermissionsAsync()
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
            if (status == PermissionStatus.Granted) return;

            try
            {
                await semaphore.WaitAsync();
                if (status != PermissionStatus.Granted)
                {
                    // The explanatory alert appears before the system prompt only when the plugin
                    // says a rationale should be shown.
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Storage))
                    {
                        await pageDialogs.DisplayAlertAsync("Need file storage", "We require file storage for caching, which will reduce bandwidth usage", "OK");
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Storage);
                    if (results.ContainsKey(Permission.Storage))
                        status = results[Permission.Storage];
                }

                // Unlike the location path, there is no settings redirect here, and the final
                // status is not returned to the caller.
                if (status != PermissionStatus.Granted)
                {
                    await pageDialogs.DisplayAlertAsync("File Storage Access Revoked", "Please enable for this app via Settings.", "OK");
                }
            }
            finally
            {
                // Releases the gate even when a prompt throws, but the exception still propagates.
                semaphore.Release();
            }
        }
    }
}
