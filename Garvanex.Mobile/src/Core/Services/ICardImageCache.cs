/*
 * Asynchronously resolves an image URL to a file path string.
 */
using System.Threading.Tasks;

namespace Garvanex.Mobile.Core.Services
{
    public interface ICardImageCache
    {
        Task<string> GetFilePathForUriAsync(string url);
    }
}
