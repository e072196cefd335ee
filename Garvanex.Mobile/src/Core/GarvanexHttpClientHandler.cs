/*
 * Adds the API key header to each outgoing request, then hands the request to the native message
 * handler to send.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

using ModernHttpClient;

namespace Garvanex.Mobile.Core
{
    public class GarvanexHttpClientHandler : NativeMessageHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.Headers.Add("X-ApiKey", Api.ApiKey);
            // ConfigureAwait(false) lets the response continue on any thread instead of returning
            // to the caller's context.
            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
