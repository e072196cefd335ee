// Part of the phone host stand-in: the platform services that a Xamarin.Forms platform gives the app.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Garvanex.Mobile.Core;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Garvanex.Mobile.Host
{
    /// <summary>Device.PlatformServices of the stand-in phone: an Android phone whose main thread is the MainLoop.</summary>
    public class PlatformServices : IPlatformServices
    {
        private readonly MainLoop loop;
        private readonly Action<string> print;

        public PlatformServices(MainLoop loop, Action<string> print)
        {
            this.loop = loop;
            this.print = print;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != loop.Thread;

        /// <summary>
        /// Fixed at Light in this stub, where the phone reports the theme the user has chosen.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => loop.Post(_ => action(), null);

        public Ticker CreateTicker() => new LoopTicker(loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            => size switch { NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Medium => 16, NamedSize.Large => 20, _ => 14 };

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            => await new HttpClient().GetStreamAsync(uri, cancellationToken);

        /// <summary>
        /// Throws in this stub, where the phone gives the app its isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>The phone opens the link in its browser or maps app; here it is printed.</summary>
        public void OpenUriAction(Uri uri) => print($"OPEN {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => loop.Post(__ =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }, null), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => print("QUIT");

        /// <summary>
        /// Every view measures as at most 100 by 20 in this stub, where the phone measures the
        /// native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 20)));

        private class LoopTicker : Ticker
        {
            private readonly MainLoop loop;
            private Timer timer;

            public LoopTicker(MainLoop loop) => this.loop = loop;

            /// <summary>
            /// Signals every 16 ms from a thread timer posted to the loop, not on the display's
            /// frames.
            /// </summary>
            protected override void EnableTimer()
                => timer = new Timer(_ => loop.Post(__ => SendSignals(), null), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }
    }

    /// <summary>The platform's own resources: none beyond the defaults.</summary>
    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// Empty in this stub, where the platform gives the app its system styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>Keeps Application.Properties in a JSON file, as the phone keeps them between starts.</summary>
    public class PropertiesFile : IDeserializer
    {
        private readonly string path;

        public PropertiesFile(string path) => this.path = path;

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> properties = File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path))
                : new Dictionary<string, object>();
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonConvert.SerializeObject(properties.ToDictionary(x => x.Key, x => x.Value), Formatting.Indented));
            return Task.CompletedTask;
        }
    }

    /// <summary>The phone's settings screen for this app; here its opening is printed.</summary>
    public class AppSettingsHelper : IAppSettingsHelper
    {
        private readonly Action<string> print;

        public AppSettingsHelper(Action<string> print) => this.print = print;

        public void OpenAppSettings() => print("OPEN APP SETTINGS");
    }
}
