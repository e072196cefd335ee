// Stand-in for Microsoft.AppCenter, Analytics and Crashes: what the app reports goes to standard error.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
            => Console.Error.WriteLine($"[AppCenter] started with {string.Join(", ", services.Select(x => x.Name))}");
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
            => Console.Error.WriteLine($"[Analytics] {name} {string.Join(", ", (properties ?? new Dictionary<string, string>()).Select(x => $"{x.Key}={x.Value}"))}");
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        /// <summary>
        /// The properties are dropped in this stub, while App Center sends them with the error.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
            => Console.Error.WriteLine($"[Crashes] {exception.GetType().Name}: {exception.Message}");
    }
}
