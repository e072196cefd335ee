// Stand-in for FFImageLoading: LoadUrl(url).AsPNGStreamAsync() downloads the url.
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace FFImageLoading
{
    public class ImageService
    {
        private static readonly HttpClient Client = new HttpClient();

        public static ImageService Instance { get; } = new ImageService();

        public TaskParameter LoadUrl(string url) => new TaskParameter(url);

        internal static async Task<Stream> DownloadAsync(string url)
        {
            var response = await Client.GetAsync(url);
            response.EnsureSuccessStatusCode();
            return new MemoryStream(await response.Content.ReadAsByteArrayAsync());
        }
    }

    public class TaskParameter
    {
        public TaskParameter(string url) => Url = url;

        public string Url { get; }
    }

    public static class TaskParameterExtensions
    {
        /// <summary>
        /// Returns the downloaded bytes unchanged, unlike FFImageLoading, which gives the image
        /// encoded as PNG.
        /// </summary>
        public static Task<Stream> AsPNGStreamAsync(this TaskParameter parameters) => ImageService.DownloadAsync(parameters.Url);
    }
}
