/*
 * Returns a fixed image catalogue built on each call: eight cluster pins with ids 2 to 9, one pole
 * sign and no product images. Both URL fields are public, static and writable, and the strings are
 * formatted inside each call. A value assigned to them beforehand therefore shows up in the next
 * response.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Garvanex.Sdk.Images;

namespace Garvanex.Sdk.Fake
{
    public class StaticImagesClient : IImagesClient
    {
        /// <summary>
        /// Not readonly, so a caller can point the pins at another host; it is read each time
        /// ListImagesAsync runs.
        /// </summary>
        public static string ClusterPinBaseUrl = "https://pinstore.example/pins";
        public static string PinUrl = "https://map.sitemap.example/n/brand_3.png";

        public async Task<FindImagesResponse> ListImagesAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // A zero delay finishes at once, but a token that is already cancelled still makes the
            // await throw.
            await Task.Delay(0, cancellationToken);

            return new FindImagesResponse
            {
                Clusters = new List<ClusterImageProjection>
                {
                    new ClusterImageProjection
                    {
                        // The id matches the file name, e.g. Id 5 gives
                        // "{ClusterPinBaseUrl}/5.png".
                        Id = 2,
                        ImageUrl =  $"{ClusterPinBaseUrl}/2.png"
                    },
                    new ClusterImageProjection
                    {
                        Id = 3,
                        ImageUrl =  $"{ClusterPinBaseUrl}/3.png"
                    },
                    new ClusterImageProjection
                    {
                        Id = 4,
                        ImageUrl =  $"{ClusterPinBaseUrl}/4.png"
                    },
                    new ClusterImageProjection
                    {
                        Id = 5,
                        ImageUrl =  $"{ClusterPinBaseUrl}/5.png"
                    },
                    new ClusterImageProjection
                    {
                        Id = 6,
                        ImageUrl =  $"{ClusterPinBaseUrl}/6.png"
                    },
                    new ClusterImageProjection
                    {
                        Id = 7,
                        ImageUrl =  $"{ClusterPinBaseUrl}/7.png"
                    },
                    new ClusterImageProjection
                    {
                        Id = 8,
                        ImageUrl =  $"{ClusterPinBaseUrl}/8.png"
                    },
                    new ClusterImageProjection
                    {
                        Id = 9,
                        ImageUrl =  $"{ClusterPinBaseUrl}/9.png"
                    }
                },
                PoleSigns = new List<PoleSignImageProjection>
                {
                    new PoleSignImageProjection
                    {
                       // The only pole sign entry, so every lookup in this list resolves to
                       // PinUrl.
                       ImageUrl = PinUrl
                    }
                },
                Products = new List<ProductImageProjection>()
            };
        }
    }
}
