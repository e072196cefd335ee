/*
 * Lists the products held in Context.Products with fixed paging rules and a tier flag that
 * alternates from one product to the next.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Garvanex.Sdk.Products;
using Garvanex.Sdk.Products.List;

namespace Garvanex.Sdk.Fake
{
    public class StaticProductsClient : IProductsClient
    {
        public async Task<ListProductsResponse> ListAsync(
            int skip, int take,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            await Task.Delay(0, cancellationToken);

            // Skip values 0 and 1 both return the full list; anything above 1 returns an empty
            // page. TotalCount stays 1 in every case, whatever the product count.
            if (skip > 1)
            {
                return new ListProductsResponse
                {
                    Products = new ReadOnlyCollection<ProductProjection>(Enumerable.Empty<ProductProjection>().ToList()),
                    TotalCount = 1
                };    
            }

            // Local counter captured by the lambda; ToList runs the projection at once, so
            // numbering restarts at 1 on each call.
            var index = 0;
            return new ListProductsResponse
            {
                Products = new ReadOnlyCollection<ProductProjection>(
                    Context.Products.Select(x =>
                        {
                            var product = new ProductProjection
                            {
                                Id = x.Id,
                                Name = x.Name,
                                ImageUrl = x.ImageUrl
                            };
                            // Pre-increment makes the first product 1 % 2 = 1 (false) and the
                            // second 2 % 2 = 0 (true), so every second product has tiers.
                            product.HasTiers = ++index % 2 == 0;
                            return product;
                        })
                        .ToList()),
                TotalCount = 1
            };
        }
    }
}
