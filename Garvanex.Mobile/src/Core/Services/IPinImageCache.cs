/*
 * Resolves pin image URLs to image sources, and can pre-cache or clear the cached images.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Garvanex.Mobile.Core.Services
{
    public interface IPinImageCache
    {
        Task<ImageSource> GetFilePathForUriAsync(string url);
        Task CacheImages();
        Task ClearCache();
    }
}
