/*
 * Stores map pin images as files in a pins folder under the app cache directory and returns them
 * as ImageSources. GetFilePathForUriAsync and CacheImages both name each file by the last segment
 * of its URL path and go through TryToAcquireFile. That method downloads only when no file with
 * that name exists, and if the download is unsuccessful it falls back to Api.DefaultPin.
 * CacheImages prefetches the URLs listed by the images API, and ClearCache deletes the whole
 * folder. Errors are reported to App Center Crashes rather than thrown.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Garvanex.Mobile.Infrastructure.Extensions;
using Garvanex.Sdk;
using Microsoft.AppCenter.Crashes;
using Plugin.Permissions;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using IOPath = System.IO.Path;
using File = System.IO.File;
using Directory = System.IO.Directory;
using FileStream = System.IO.FileStream;
using FileMode = System.IO.FileMode;
using FileAccess = System.IO.FileAccess;
using FileShare = System.IO.FileShare;

namespace Garvanex.Mobile.Core.Services
{
    public class PinImageCache : IPinImageCache
    {
        private readonly HttpClient _httpClient;
        private readonly IGarvanexClient _garvanexClient;
        /// <summary>
        /// Files are keyed only by name. For example, a/x/pin.png and b/y/pin.png both map to
        /// pins/pin.png and share one cached file.
        /// </summary>
        private static string PinDirectory => IOPath.Combine(FileSystem.CacheDirectory, "pins");

        public PinImageCache(HttpClient httpClient, IGarvanexClient garvanexClient)
        {
            _httpClient = httpClient;
            _garvanexClient = garvanexClient;
        }

        public async Task<ImageSource> GetFilePathForUriAsync(string url)
        {
            try
            {
                // If url is null, relative or malformed, new Uri throws. The error is tracked and
                // the bundled marker below is returned.
                var fileName = IOPath.GetFileName(new Uri(url).AbsolutePath);
                var fullFilePath = IOPath.Combine(PinDirectory, fileName);

                if (await TryToAcquireFile(url, fullFilePath))
                {
                    return ImageSource.FromFile(fullFilePath);
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }

            // Reached whenever no file could be obtained, including when both the original and the
            // default-pin downloads fail.
            return ImageSource.FromFile("petrolStationMarker.png");
        }

        public async Task ClearCache()
        {
            try
            {
                if (Directory.Exists(PinDirectory))
                {
                    // The recursive delete removes every cached pin. TryToAcquireFile recreates
                    // the folder on the next fetch.
                    Directory.Delete(PinDirectory, true);
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Caches images the app is likely to need but not for immediate viewing.
        /// </summary>
        public async Task CacheImages()
        {
            try
            {
                if (!Directory.Exists(PinDirectory))
                {
                    Directory.CreateDirectory(PinDirectory);
                }

                var imagesResponse = await _garvanexClient.Images.ListImagesAsync();

                // Union removes duplicate URLs across all nine lists, so each distinct address is
                // fetched once. The filter keeps only non-blank, well-formed absolute URLs before
                // any Uri is built.
                var allUrls = imagesResponse.Clusters.Select(x => x.ImageUrl)
                    .Union(imagesResponse.Clusters.Select(x => x.One))
                    .Union(imagesResponse.Clusters.Select(x => x.Two))
                    .Union(imagesResponse.PoleSigns.Select(x => x.One))
                    .Union(imagesResponse.PoleSigns.Select(x => x.Two))
                    .Union(imagesResponse.PoleSigns.Select(x => x.ImageUrl))
                    .Union(imagesResponse.Products.Select(x => x.One))
                    .Union(imagesResponse.Products.Select(x => x.Two))
                    .Union(imagesResponse.Products.Select(x => x.ImageUrl))
                    .Where(x => !x.IsNullOrWhiteSpace() && Uri.IsWellFormedUriString(x, UriKind.Absolute));

                foreach (var url in allUrls)
                {
                    // A separate try per URL keeps one failure from ending the loop.
                    try
                    {
                        var fileName = IOPath.GetFileName(new Uri(url).AbsolutePath);
                        var fullFilePath = IOPath.Combine(PinDirectory, fileName);
                        await TryToAcquireFile(url, fullFilePath);
                    }
                    catch (Exception e)
                    {
                        Crashes.TrackError(e);
                    }
                }

            }
            catch (Exception exception)
            {
                Crashes.TrackError(exception);
            }
        }

        private async Task<bool> TryToAcquireFile(string url, string fullFilePath)
        {
            try
            {
                var regexItem = new Regex(@".*\.*$");

                if (!Directory.Exists(PinDirectory))
                {
                    Directory.CreateDirectory(PinDirectory);
                }

                // Returns false without any network call when url doesn't parse as an absolute
                // URI.
                if (!(Uri.TryCreate(url, UriKind.Absolute, out var uri) && regexItem.IsMatch(url)))
                {
                    return false;
                }

                // Any existing file counts as cached, with no expiry. An image changed on the
                // server under the same name stays stale until ClearCache runs.
                if (!File.Exists(fullFilePath))
                {
                    if (!await FetchAndPersistFile(uri.ToString(), fullFilePath))
                    {
                        // The default pin is saved under the requested name, so later calls for
                        // that URL reuse it and never retry the original. If the first download
                        // throws instead, this fallback is skipped and the catch returns false.
                        if (!await FetchAndPersistFile(Api.DefaultPin, fullFilePath))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return false;
            }
        }

        private async Task<bool> FetchAndPersistFile(string uri, string filePath)
        {
            // A non-success status returns false before any file is created.
            using (var response = await _httpClient.GetAsync(uri))
            {
                if (response.IsSuccessStatusCode)
                {
                    // FileMode.Create overwrites a file of the same name if one exists.
                    using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        await(await response.Content.ReadAsStreamAsync()).CopyToAsync(fileStream);
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
