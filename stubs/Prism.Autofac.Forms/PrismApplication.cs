// Stand-in for Prism.Autofac.Forms' PrismApplication and container registry, written from the app's calls.
using System;
using System.Collections.Generic;
using Autofac;
using Prism.Autofac;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Prism
{
    /// <summary>Lets the platform project add its own registrations.</summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        void RegisterForNavigation(Type viewType, Type viewModelType, string name);
    }

    public static class ContainerRegistryExtensions
    {
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null) where TView : Page
            => registry.RegisterForNavigation(typeof(TView), null, name ?? typeof(TView).Name);

        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null) where TView : Page
            => registry.RegisterForNavigation(typeof(TView), typeof(TViewModel), name ?? typeof(TView).Name);
    }
}

namespace Prism.Autofac
{
    public static class AutofacContainerRegistryExtensions
    {
        public static ContainerBuilder GetBuilder(this IContainerRegistry registry) => ((AutofacContainerRegistry)registry).Builder;

        /// <summary>The container, once the application has built it.</summary>
        public static IContainer GetContainer(this IContainerRegistry registry) => ((AutofacContainerRegistry)registry).Container;
    }

    internal class AutofacContainerRegistry : IContainerRegistry
    {
        private readonly Dictionary<string, Type> viewTypes = new Dictionary<string, Type>();
        private readonly Dictionary<Type, Type> viewModelTypes = new Dictionary<Type, Type>();

        public ContainerBuilder Builder { get; } = new ContainerBuilder();
        public IContainer Container { get; set; }
        public Application Application { get; set; }

        public void RegisterForNavigation(Type viewType, Type viewModelType, string name)
        {
            viewTypes[name] = viewType;
            if (viewModelType != null)
            {
                viewModelTypes[viewType] = viewModelType;
                Builder.RegisterType(viewModelType);
            }
        }

        /// <summary>A new page of the name registered; its view model is wired unless the page says not.</summary>
        public Page CreatePage(string name)
        {
            if (!viewTypes.TryGetValue(name, out var viewType))
                throw new InvalidOperationException($"No page is registered for navigation as {name}");
            var page = (Page)Activator.CreateInstance(viewType);
            if (ViewModelLocator.GetAutowireViewModel(page) == null)
                ViewModelLocator.SetAutowireViewModel(page, true);
            return page;
        }

        /// <summary>The page's view model from the container, with the page's own navigation service.</summary>
        public object CreateViewModel(Element view)
        {
            if (!(view is Page page) || !viewModelTypes.TryGetValue(view.GetType(), out var viewModelType))
                return null;
            return Container.Resolve(viewModelType,
                new TypedParameter(typeof(INavigationService), new PageNavigationService(this, page)));
        }
    }

    public abstract class PrismApplication : Application
    {
        private readonly AutofacContainerRegistry registry;

        /// <summary>The application's own navigation service, for its first page.</summary>
        public INavigationService NavigationService { get; }

        protected PrismApplication(IPlatformInitializer initializer = null)
        {
            registry = new AutofacContainerRegistry { Application = this };
            registry.Builder.RegisterType<PageDialogService>().As<IPageDialogService>().SingleInstance();
            RegisterTypes(registry);
            initializer?.RegisterTypes(registry);
            registry.Container = registry.Builder.Build();
            ViewModelLocator.ViewModelFactory = registry.CreateViewModel;
            NavigationService = new PageNavigationService(registry, null);
            OnInitialized();
        }

        /// <summary>The page on top: the last modal page, else the NavigationPage's current page.</summary>
        public Page CurrentPage => PageNavigationService.CurrentPage(this);

        /// <summary>The phone's back button: back from the page on top, as its own navigation service goes back.</summary>
        public System.Threading.Tasks.Task GoBackAsync()
            => new PageNavigationService(registry, CurrentPage).GoBackAsync();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
