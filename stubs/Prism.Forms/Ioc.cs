// Stand-in for Prism (Prism.Forms, Prism.Unity.Forms), which is not served: the container registry
// and provider over the served Unity container. Written from this app's callers.
using System;
using System.Collections.Generic;
using Unity;
using Unity.Resolution;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(Ioc.IContainerRegistry containerRegistry);
    }
}

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry Register(Type from, Type to);
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry RegisterInstance(Type type, object instance);
        void RegisterForNavigation(Type view, Type viewModel, string name);
    }

    public static class ContainerExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom =>
            registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null) where TView : Page =>
            registry.RegisterForNavigation(typeof(TView), null, name);

        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null) where TView : Page =>
            registry.RegisterForNavigation(typeof(TView), typeof(TViewModel), name);
    }

    /// <summary>Unity behind both interfaces, plus the navigation keys and view-to-view-model map.</summary>
    public class UnityContainerExtension : IContainerRegistry, IContainerProvider
    {
        public IUnityContainer Instance { get; } = new UnityContainer();
        internal Dictionary<string, Type> Pages { get; } = new Dictionary<string, Type>();
        internal Dictionary<Type, Type> ViewModels { get; } = new Dictionary<Type, Type>();

        public IContainerRegistry Register(Type from, Type to) { Instance.RegisterType(from, to); return this; }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            Instance.RegisterSingleton(from, to);
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            Instance.RegisterInstance(type, instance);
            return this;
        }

        /// <summary>
        /// Only the key and the view-to-view-model pair are recorded, where Prism also registers
        /// the page in the container under the key.
        /// </summary>
        public void RegisterForNavigation(Type view, Type viewModel, string name)
        {
            Pages[name ?? view.Name] = view;
            if (viewModel != null) ViewModels[view] = viewModel;
        }

        public object Resolve(Type type) => Instance.Resolve(type);

        internal object Resolve(Type type, Navigation.INavigationService navigationService) =>
            Instance.Resolve(type, new DependencyOverride(typeof(Navigation.INavigationService), navigationService));
    }
}
