/*
 * Declares the parameterless GET that fetches all image sets; only the cancellation token is
 * passed.
 */
using System.Threading;
using System.Threading.Tasks;
using Refit;

namespace Garvanex.Sdk.Images
{
    public interface IImagesClient
    {
        [Get("/images/list")]
        Task<FindImagesResponse> ListImagesAsync(CancellationToken cancellationToken = default(CancellationToken));
    }
}
