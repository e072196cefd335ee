// Stand-in for ModernHttpClient: on this machine the platform's handler is .NET's own.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
    }
}
