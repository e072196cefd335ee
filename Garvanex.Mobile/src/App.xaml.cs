using Autofac;
using Garvanex.Mobile.Assets;
using Garvanex.Mobile.ViewModels;
using Garvanex.Mobile.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Prism;
using Prism.Autofac;
using Prism.Ioc;
using System.Resources;
using Xamarin.Forms;

namespace Garvanex.Mobile
{
    public partial class App : PrismApplication
    {
        public static bool IsDebug
        {
            get
            {
#if DEBUG

                return true;
#else
                return false;
#endif
            }
        }

        public App() : this(null)
        {
            Xamarin.Forms.Application.Current.UserAppTheme =
                Xamarin.Forms.Application.Current.RequestedTheme;
        }

        public App(IPlatformInitializer initializer) : base(initializer)
        {
        }

        protected override void OnStart()
        {
            AppCenter.Start(Api.AppCenterSecret,
                typeof(Analytics), typeof(Crashes));
            Analytics.TrackEvent("AppStarted");
            Xamarin.Forms.Application.Current.RequestedThemeChanged += (sender, args) => {
                Xamarin.Forms.Application.Current.UserAppTheme = args.RequestedTheme;
            };

            NavigationService.NavigateAsync($"/{nameof(NavigationPage)}/FindStationsPage");
        }

        protected override void OnInitialized()
        {
            InitializeComponent();            
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.GetBuilder().RegisterAssemblyModules(typeof(App).Assembly);
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(() =>
                new Autofac.Extras.CommonServiceLocator.AutofacServiceLocator(containerRegistry.GetContainer()));

            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<FindStationsPage, FindStationsViewModel>();
            containerRegistry.RegisterForNavigation<ShowStationsPage, ShowStationsPageViewModel>();
            containerRegistry.RegisterForNavigation<FilterPage, FilterPageViewModel>();
            containerRegistry.RegisterForNavigation<StationListPage, StationListPageViewModel>();
            containerRegistry.RegisterForNavigation<CardsPage, CardsPageViewModel>();
        }
    }
}
