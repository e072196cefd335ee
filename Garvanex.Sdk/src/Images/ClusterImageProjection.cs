/*
 * Holds the image links for a cluster marker, with the old ImageUrl property marked obsolete.
 */
using Newtonsoft.Json;
using System;

namespace Garvanex.Sdk.Images
{
    public class ClusterImageProjection
    {
        public int Id { get; set; }

        [Obsolete]
        public string ImageUrl { get; set; }

        /// <summary>
        /// C# names cannot start with a digit, so JsonProperty binds the JSON keys "1x" and "2x" to
        /// One and Two.
        /// </summary>
        [JsonProperty(PropertyName = "1x")]
        public string One { get; set; }

        [JsonProperty(PropertyName = "2x")]
        public string Two { get; set; }
    }
}
