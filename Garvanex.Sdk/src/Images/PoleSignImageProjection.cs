/*
 * Holds a site's pole-sign image links. JsonProperty binds the JSON keys "1x" and "2x" to One and
 * Two.
 */
using Newtonsoft.Json;
using System;

namespace Garvanex.Sdk.Images
{
    public class PoleSignImageProjection
    {
        [Obsolete]
        public string ImageUrl { get; set; }

        [JsonProperty(PropertyName = "1x")]
        public string One { get; set; }

        [JsonProperty(PropertyName = "2x")]
        public string Two { get; set; }
    }
}
