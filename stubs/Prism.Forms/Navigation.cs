// Stand-in for Prism.Forms' Prism.Navigation, Prism.Services and Prism.Events: the contracts the app's
// view models use. The application (Prism.Autofac.Forms stand-in) implements them.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prism.Navigation
{
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        bool ContainsKey(string key);
        object this[string key] { get; }
    }

    public class NavigationParameters : Dictionary<string, object>, INavigationParameters
    {
    }

    public interface INavigatingAware
    {
        /// <summary>Called on the page navigated to, before it shows.</summary>
        void OnNavigatingTo(INavigationParameters parameters);
    }

    public interface INavigatedAware
    {
        /// <summary>Called on the page navigated to, once it shows.</summary>
        void OnNavigatedTo(INavigationParameters parameters);

        /// <summary>Called on the page left.</summary>
        void OnNavigatedFrom(INavigationParameters parameters);
    }

    public interface INavigationAware : INavigatingAware, INavigatedAware
    {
    }

    public interface INavigationService
    {
        /// <summary>
        /// "/A/B" replaces the whole stack; "B" pushes B onto the current page's stack, or shows
        /// it modally when useModalNavigation is true.
        /// </summary>
        Task NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);

        Task GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true);
    }
}

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);
    }
}

namespace Prism.Events
{
    /// <summary>An event type that carries a payload of TPayload.</summary>
    public class PubSubEvent<TPayload>
    {
    }
}
