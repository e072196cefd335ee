/*
 * Turns what the user enters, or the device position, into coordinates, then opens
 * ShowStationsPage with the search text and those coordinates. GetCurrentLocationCommand finds or
 * reuses Coordinates and fills LocationText with Constants.CurrentLocationText.
 * FindPetrolStationsCommand then either asks the device again for that text or geocodes other text
 * through the SDK client. Both commands check location permission, bound each lookup with a timed
 * cancellation token, report failures to crash reporting and to the user, and keep IsBusy set
 * while they work. The remaining commands open web pages chosen by the Api brand checks.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Garvanex.Sdk;
using Garvanex.Sdk.Route;
using Microsoft.AppCenter.Crashes;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Garvanex.Mobile.Controls.Commands;
using Garvanex.Mobile.Core;
using Garvanex.Mobile.Core.Services;
using Garvanex.Mobile.Infrastructure.Exceptions;
using Garvanex.Mobile.Infrastructure.Extensions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace Garvanex.Mobile.ViewModels
{
    public class FindStationsViewModel: BindableBase, INavigationAware, INavigatedAware, INavigatingAware
    {
        private readonly IGarvanexClient _garvanexClient;
        private readonly IPinImageCache _imageCache;
        private readonly INavigationService _navigationService;
        private readonly IPageDialogService _pageDialogs;
        private readonly IPermissionsHandler _permissionsHandler;

        private string _locationText;
        private LatLng? coordinates;
        private bool isBusy;
        private bool hasFacebook;

        public bool InitialFromSet { get; set; }

        private bool canGetLocation;
        public bool CanGetLocation
        {
            get { return canGetLocation; }
            set { this.SetProperty(ref canGetLocation, value); }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        public LatLng? Coordinates
        {
            get { return coordinates; }
            set { SetProperty(ref coordinates, value); }
        }

        public bool HasFacebook
        {
            get { return hasFacebook; }
            set { SetProperty(ref hasFacebook, value); }
        }

        public DebouncedDelegateCommand GetCurrentLocationCommand { get; set; }
        public DebouncedDelegateCommand FindPetrolStationsCommand { get; set; }
        public DebouncedDelegateCommand NavigateToFacebookCommand { get; set; }
        public DebouncedDelegateCommand NavigateToTwitterCommand { get; set; }
        public DebouncedDelegateCommand NavigateToWebsiteCommand { get; set; }
        public DebouncedDelegateCommand NavigateToPrivacyPolicyCommand { get; set; }
        public DebouncedDelegateCommand NavigateToTermsOfUseCommand { get; set; }

        public string LocationText
        {
            get { return _locationText; }
            set { SetProperty(ref _locationText, value); }
        }

        public FindStationsViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogs, 
            IGarvanexClient garvanexClient,
            IPinImageCache imageCache,
            IPermissionsHandler permissionsHandler)
        {
            this._navigationService = navigationService;
            this._pageDialogs = pageDialogs;
            this._garvanexClient = garvanexClient;
            this._imageCache = imageCache;
            this._permissionsHandler = permissionsHandler;

            this.GetCurrentLocationCommand = new DebouncedDelegateCommand(this.ExecuteGetCurrentLocationCommand);
            this.FindPetrolStationsCommand = new DebouncedDelegateCommand(this.ExecuteFindPetrolStationsCommand);
            this.NavigateToFacebookCommand = new DebouncedDelegateCommand(this.ExecuteNavigateToFacebookCommand);
            this.NavigateToTwitterCommand = new DebouncedDelegateCommand(this.ExecuteNavigateToTwitterCommand);
            this.NavigateToWebsiteCommand = new DebouncedDelegateCommand(this.ExecuteNavigateToWebsiteCommand);
            this.NavigateToPrivacyPolicyCommand = new DebouncedDelegateCommand(this.ExecuteNavigateToPrivacyPolicy);
            this.NavigateToTermsOfUseCommand = new DebouncedDelegateCommand(this.ExecuteNavigateToTermsOfUse);
            // CanGetLocation is set once here and not changed elsewhere in this class; HasFacebook
            // is off for the brand that ExecuteNavigateToFacebookCommand has no link for.
            this.CanGetLocation = true;
            this.HasFacebook = !Api.IsKeyfuels();
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Being async void, the caller does not wait for it: storage permission is requested
        /// first, then the pin images are cached, and both run again on every arrival at this page.
        /// </summary>
        public async void OnNavigatedTo(INavigationParameters parameters)
        {
            await this._permissionsHandler.EnsureFileStoragePermissionsAsync();
            await this._imageCache.CacheImages();
        }

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        private void CurrentOnPositionChanged(object sender, PositionEventArgs e)
        {
            // A null event or position is ignored, leaving Coordinates and LocationText as they
            // were.
            if (e?.Position == null)
            {
                return;
            }

            this.Coordinates = new LatLng(e.Position.Latitude, e.Position.Longitude);

            // Only the first update fills LocationText, so later positions refresh Coordinates
            // without replacing text typed since.
            if (!this.InitialFromSet)
            {
                this.InitialFromSet = true;
                this.LocationText = Constants.CurrentLocationText;
            }
        }

        private async void ExecuteGetCurrentLocationCommand()
        {
            try
            {
                var permissionStatus = await this._permissionsHandler.EnsureLocationPermissionsAsync();
                // A refused permission returns without a dialog; the return is inside try, so
                // finally still clears IsBusy.
                if (permissionStatus != PermissionStatus.Granted)
                {
                    Crashes.TrackError(new Exception("Failed to execute ExecuteGetCurrentLocationCommand. Location permissions not granted."));
                    return;
                }

                this.IsBusy = true;

                // Known Coordinates are reused without asking the device again.
                if (this.Coordinates != null)
                {
                    this.LocationText = Constants.CurrentLocationText;
                }
                else
                {
                    var ctSource = new CancellationTokenSource();
                    // Example: if no fix arrives within 15 seconds the token is cancelled, and
                    // when that surfaces as OperationCanceledException the user sees Location not
                    // available.
                    ctSource.CancelAfter(TimeSpan.FromSeconds(15));

                    var position = await TryGetLocation(ctSource.Token);
                    // FindPetrolStationsCommand overwrites Coordinates on both of its paths before
                    // navigating, so this value mainly decides whether the next
                    // GetCurrentLocationCommand asks the device again.
                    this.Coordinates = position;

                    this.LocationText = Constants.CurrentLocationText;
                }
            }
            catch (OperationCanceledException)
            {
                await _pageDialogs.DisplayAlertAsync("Location not available", "We could not determine your location", "OK");
            }
            catch (Exception e)
            {
                // Any other exception is logged and answered with a retry message.
                Crashes.TrackError(e);
                await _pageDialogs.DisplayAlertAsync("We're having trouble finding your location", "Sorry, we're having issues finding your location, please try again", "OK");
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        private async void ExecuteFindPetrolStationsCommand()
        {
            // An empty or whitespace entry stops here, before IsBusy is set.
            if (this.LocationText.IsNullOrWhiteSpace())
            {
                await _pageDialogs.DisplayAlertAsync("Please enter a search term", "Please enter a search term before continuing", "OK");
                return;
            }

            try
            {
                this.IsBusy = true;

                // Only the exact Constants.CurrentLocationText, or nearby or here in any letter
                // case, uses the device: Here does, near me is geocoded. Unlike
                // GetCurrentLocationCommand, this path always asks for a fresh position rather
                // than reusing Coordinates.
                if (this.LocationText == Constants.CurrentLocationText || this.LocationText.Equals("nearby", StringComparison.OrdinalIgnoreCase) || this.LocationText.Equals("here", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        var permissionStatus = await this._permissionsHandler.EnsureLocationPermissionsAsync();
                        if (permissionStatus != PermissionStatus.Granted)
                        {
                            // As in GetCurrentLocationCommand, a refused permission ends the
                            // search without a dialog, and finally clears IsBusy.
                            Crashes.TrackError(new Exception("Failed to execute ExecuteFindPetrolStationsCommand. Location permissions not granted."));
                            return;
                        }

                        var ctSource = new CancellationTokenSource();
                        ctSource.CancelAfter(TimeSpan.FromSeconds(15));

                        var position = await TryGetLocation(ctSource.Token);
                        this.Coordinates = position;
                    }
                    catch (OperationCanceledException e)
                    {
                        // These two catches clear IsBusy before their dialog, whereas the geocode
                        // catches below leave that to finally.
                        this.IsBusy = false;
                        await _pageDialogs.DisplayAlertAsync("We're having trouble finding your location", "Sorry, we're having issues finding your location, please try again", "OK");
                        Crashes.TrackError(e);
                        return;
                    }
                    catch (Exception e)
                    {
                        this.IsBusy = false;
                        await _pageDialogs.DisplayAlertAsync("Location not available", "We could not determine your location", "OK");
                        Crashes.TrackError(e);
                        return;
                    }
                }
                else
                {
                    if (this.LocationText.IsNullOrWhiteSpace())
                    {
                        await _pageDialogs.DisplayAlertAsync("Please enter a search term", "Please enter a search term before continuing",
                            "OK");
                            return;
                    }

                    try
                    {
                        var ctSource = new CancellationTokenSource();
                        // The geocode call gets 10 seconds, and its cancellation is reported as a
                        // connection problem rather than a missing location.
                        ctSource.CancelAfter(TimeSpan.FromSeconds(10));

                        var geocodeResponse = await this._garvanexClient.Routes.GeocodeLocationNameAsync(this.LocationText, ctSource.Token);
                        // A null response sets Coordinates to null, and the search still goes on
                        // to ShowStationsPage with no coordinates.
                        this.Coordinates = geocodeResponse?.Position;
                    }
                    catch (OperationCanceledException e)
                    {
                        await _pageDialogs.DisplayAlertAsync("We're having trouble connecting to the internet", "Sorry, we're having connection issues - please try again", "OK");
                        Crashes.TrackError(e);
                        return;
                    }
                    catch (Exception e)
                    {
                        await _pageDialogs.DisplayAlertAsync("Location not available", "We could not determine your location", "OK");
                        Crashes.TrackError(e);
                        return;
                    }
                }

                // The navigation is only queued on the main thread, so finally clears IsBusy right
                // away without waiting for ShowStationsPage to open.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await _navigationService.NavigateAsync("ShowStationsPage", new NavigationParameters
                    {
                        {
                            "searchLocation",
                            this.LocationText
                        },
                        {
                            "Coordinates",
                            this.Coordinates
                        }
                    });
                });
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Each of the three checks throws GeolocationNotEnabledException: no geolocation support
        /// on the device, location turned off, or no location available. Both callers pass a token
        /// that cancels after a fixed time, while the default token never cancels.
        /// </summary>
        private async Task<LatLng?> TryGetLocation(CancellationToken token = new CancellationToken())
        {
            if (!CrossGeolocator.IsSupported)
            {
                throw new GeolocationNotEnabledException();
            }

            // check for disabled location services
            if (!CrossGeolocator.Current.IsGeolocationEnabled)
            {
                throw new GeolocationNotEnabledException();
            }

            if (!CrossGeolocator.Current.IsGeolocationAvailable)
            {
                throw new GeolocationNotEnabledException();
            }

            var geolocator = CrossGeolocator.Current;

            var currentLocation = await geolocator.GetPositionAsync(null, token);
            var location = new LatLng(currentLocation.Latitude, currentLocation.Longitude);

            return location;
        }

        /// <summary>
        /// Each brand check stands alone rather than as else-if, so a brand matching none of them
        /// opens nothing; the other link commands below follow the same pattern.
        /// </summary>
        private void ExecuteNavigateToWebsiteCommand()
        {
            if (Api.IsAllstar())
            {
                Device.OpenUri(new Uri("https://www.brand-one.example"));
            }

            if (Api.IsKeyfuels())
            {
                Device.OpenUri(new Uri("http://www.brand-two.example/"));
            }

            if (Api.IsTFCC())
            {
                Device.OpenUri(new Uri("https://www.brand-three.example/"));
            }
        }

        private void ExecuteNavigateToTwitterCommand()
        {
            if (Api.IsAllstar())
            {
                Device.OpenUri(new Uri("https://www.twitter.com/BrandOneExample"));
            }

            if (Api.IsKeyfuels())
            {
                Device.OpenUri(new Uri("https://twitter.com/brandtwoexample"));
            }

            if (Api.IsTFCC())
            {
                Device.OpenUri(new Uri("https://twitter.com/brandthreeexample"));
            }
        }

        /// <summary>
        /// There is no Nortera branch, which matches HasFacebook being false for Nortera, so the
        /// Facebook command should not be shown for that brand.
        /// </summary>
        private void ExecuteNavigateToFacebookCommand()
        {
            if (Api.IsAllstar())
            {
                Device.OpenUri(new Uri("https://www.facebook.com/BrandOneExample/"));
            }

            if (Api.IsTFCC())
            {
                Device.OpenUri(new Uri("https://www.facebook.com/BrandThreeExample"));
            }
        }

        private void ExecuteNavigateToTermsOfUse()
        {
            if (Api.IsAllstar())
            {
                Device.OpenUri(new Uri("https://www.brand-one.example/terms-of-use/"));
            }

            if (Api.IsKeyfuels())
            {
                Device.OpenUri(new Uri("https://www.brand-two.example/terms-of-use/"));

            }
            if (Api.IsTFCC())
            {
                Device.OpenUri(new Uri("https://www.brand-three.example/terms-of-use/"));
            }
        }

        /// <summary>
        /// Like the terms of use, each brand's policy page sits under that brand's own website
        /// address.
        /// </summary>
        private void ExecuteNavigateToPrivacyPolicy()
        {
            if (Api.IsAllstar())
            {
                Device.OpenUri(new Uri("https://www.brand-one.example/privacy-policy/"));
            }

            if (Api.IsKeyfuels())
            {
                Device.OpenUri(new Uri("https://www.brand-two.example/privacy-policy/"));

            }
            if (Api.IsTFCC())
            {
                Device.OpenUri(new Uri("https://www.brand-three.example/privacy-policy/"));
            }
        }
    }
}
