// Stand-in for Prism.Forms' page navigation and page dialogs, written from the app's calls.
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism.Autofac
{
    /// <summary>
    /// Navigation from one page (null: from the application). Pushes go onto the application's
    /// NavigationPage, modal pages onto its modal stack. The page navigated to gets OnNavigatingTo
    /// before it shows and OnNavigatedTo after; the page left gets OnNavigatedFrom.
    /// </summary>
    internal class PageNavigationService : INavigationService
    {
        private readonly AutofacContainerRegistry registry;
        private readonly Page page;

        public PageNavigationService(AutofacContainerRegistry registry, Page page)
        {
            this.registry = registry;
            this.page = page;
        }

        private Application Application => registry.Application;

        private INavigation Navigation => Application.MainPage.Navigation;

        /// <summary>The page on top: the last modal page, else the NavigationPage's current page.</summary>
        public static Page CurrentPage(Application application)
            => application.MainPage?.Navigation.ModalStack.LastOrDefault()
               ?? (application.MainPage as NavigationPage)?.CurrentPage
               ?? application.MainPage;

        public async Task NavigateAsync(string name, INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            parameters = parameters ?? new NavigationParameters();
            var left = Application.MainPage == null ? null : CurrentPage(Application);
            // Each segment is used whole as a registered page name, so a query such as
            // "PageA?id=1", which Prism.Forms splits off into navigation parameters, is not parsed
            // here and fails as an unregistered name.
            var segments = name.Trim('/').Split('/');
            Page target;

            if (name.StartsWith("/"))
            {
                var root = registry.CreatePage(segments[0]);
                target = root;
                foreach (var segment in segments.Skip(1))
                {
                    target = registry.CreatePage(segment);
                    await ((NavigationPage)root).PushAsync(target, false);
                }

                OnNavigatingTo(target, parameters);
                Application.MainPage = root;
            }
            else
            {
                target = registry.CreatePage(segments[0]);
                OnNavigatingTo(target, parameters);
                if (useModalNavigation == true)
                    await Navigation.PushModalAsync(target, animated);
                else
                    await ((NavigationPage)Application.MainPage).PushAsync(target, animated);
            }

            if (left != null)
                (left.BindingContext as INavigatedAware)?.OnNavigatedFrom(parameters);
            (target.BindingContext as INavigatedAware)?.OnNavigatedTo(parameters);
        }

        public async Task GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null, bool animated = true)
        {
            parameters = parameters ?? new NavigationParameters();
            var left = page ?? CurrentPage(Application);
            var modal = Navigation.ModalStack.Contains(left);
            var stack = modal ? Navigation.ModalStack : ((NavigationPage)Application.MainPage).Navigation.NavigationStack;
            var index = stack.ToList().IndexOf(left);
            var previous = index > 0 ? stack[index - 1] : modal ? ((NavigationPage)Application.MainPage).CurrentPage : null;
            if (previous == null)
                return;

            OnNavigatingTo(previous, parameters);
            if (modal)
                await Navigation.PopModalAsync(animated);
            else
                await ((NavigationPage)Application.MainPage).PopAsync(animated);

            (left.BindingContext as INavigatedAware)?.OnNavigatedFrom(parameters);
            (previous.BindingContext as INavigatedAware)?.OnNavigatedTo(parameters);
        }

        private static void OnNavigatingTo(Page target, INavigationParameters parameters)
            => (target.BindingContext as INavigatingAware)?.OnNavigatingTo(parameters);
    }

    /// <summary>Alerts through the DisplayAlert of the page on top.</summary>
    internal class PageDialogService : IPageDialogService
    {
        public Task DisplayAlertAsync(string title, string message, string cancelButton)
            => PageNavigationService.CurrentPage(Application.Current).DisplayAlert(title, message, cancelButton);
    }
}
