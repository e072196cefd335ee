using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Garvanex.Mobile.Controls.CustomUnifiedMaps;
using Garvanex.Mobile.Host;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Garvanex.Tests
{
    /// <summary>
    /// The app started on the stand-in phone as the host starts it, with what the phone printed.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        private readonly StringWriter output = new StringWriter();

        public Phone(string locationPermission = null, string position = null, string properties = null)
        {
            PropertiesPath = properties ?? Path.Combine(Path.GetTempPath(), "garvanex-tests", Guid.NewGuid() + ".json");
            Host = new PhoneHost(new HostSettings { LocationPermission = locationPermission, Position = position, PropertiesPath = PropertiesPath }, output);
            Host.Start();
        }

        public PhoneHost Host { get; }
        public string PropertiesPath { get; }
        public string Output => output.ToString();

        /// <summary>Carries out the touches and gives what the phone printed meanwhile.</summary>
        public string Do(params string[] touches)
        {
            var start = output.ToString().Length;
            foreach (var touch in touches)
                Host.Execute(touch);
            return output.ToString().Substring(start);
        }

        public T ViewModel<T>() => (T)Host.CurrentPage.BindingContext;

        public UnifiedMap Map => Host.CurrentPage.FindByName<UnifiedMap>("fuelSiteMap");

        public string[] PinKinds => Map.Pins.Select(x => x.GetType().Name).ToArray();

        /// <summary>Searches Sheffield from the first page, ending on the map with the sample sites.</summary>
        public Phone SearchSheffield()
        {
            Do("type LocationEntry Sheffield\\n");
            return this;
        }

        public void Dispose() => Host.Dispose();

        /// <summary>Before any test builds a view model: Rx reads its platform layer once, when first used.</summary>
        [ModuleInitializer]
        internal static void CountReactiveWork() => ReactiveWorkCounter.Install();
    }
}
