/*
 * Groups the three image sets returned by the image listing call: cluster markers, pole signs and
 * products.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Garvanex.Sdk.Images
{
    public class FindImagesResponse
    {
        /// <summary>
        /// There is no constructor here, so any set the JSON omits stays null.
        /// </summary>
        public IEnumerable<ClusterImageProjection> Clusters { get; set; }
        public IEnumerable<PoleSignImageProjection> PoleSigns { get; set; }
        public IEnumerable<ProductImageProjection> Products { get; set; }
    }
}
