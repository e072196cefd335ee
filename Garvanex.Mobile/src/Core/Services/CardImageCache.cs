using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;

namespace Garvanex.Mobile.Core.Services
{
    /// <summary>
    /// The card image cache service.
    /// </summary>
    public class CardImageCache : ICardImageCache
    {
        private readonly HttpClient _httpClient;

        /// <summary>
        /// Initializes a new instance of the <see cref="CardImageCache"/> class.
        /// </summary>
        /// <param name="httpClient">The http client.</param>
        public CardImageCache(HttpClient httpClient) =>
            _httpClient = httpClient;

        /// <summary>
        /// Gets the file path for the specified URI.
        /// </summary>
        /// <param name="url">The URI to check for.</param>
        /// <returns>The <see cref="Task"/> containing the file path.</returns>
        public async Task<string> GetFilePathForUriAsync(string url)
        {
            try
            {
                if (await TryToAcquireFile(url))
                {
                    // The original URL string is returned, not the normalised Uri text.
                    return url;
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }

            // Any failure or non-success status yields this bundled image name, never an
            // exception.
            return "noImage.png";
        }

        private async Task<bool> TryToAcquireFile(string url)
        {
            // This pattern matches any string, so only the absolute-URI check can reject input.
            var regex = new Regex(@".*\.*$");

            try
            {
                if (!Uri.TryCreate(url, UriKind.Absolute, out Uri validatedUri) || !regex.IsMatch(url))
                {
                    return false;
                }

                // A full GET is issued; the image is fetched only to read its status and is
                // disposed unused.
                if (! await ValidateFile(validatedUri.ToString()))
                {
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return false;
            }
        }

        private async Task<bool> ValidateFile(string uri)
        {
            using (var file = await _httpClient.GetAsync(uri))
            {
                if (file.IsSuccessStatusCode)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
