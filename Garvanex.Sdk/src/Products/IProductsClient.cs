/*
 * Declares the paged product listing call.
 */
using Garvanex.Sdk.Products.List;
using Refit;
using System.Threading;
using System.Threading.Tasks;

namespace Garvanex.Sdk.Products
{
    public interface IProductsClient
    {
        /// <summary>
        /// Neither skip nor take appears in the path, so Refit sends them as query parameters; skip
        /// 0 and take 20 give ?skip=0&amp;take=20.
        /// </summary>
        [Get("/products/list")]
        Task<ListProductsResponse> ListAsync(
            int skip,
            int take,
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
