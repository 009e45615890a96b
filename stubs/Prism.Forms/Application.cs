// Stand-in for Prism.Unity.Forms' PrismApplication (Prism is not served).
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Unity
{
    /// <summary>
    /// Builds the container, lets the platform then the app register their types, and calls
    /// OnInitialized, all from the constructor.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        internal static UnityContainerExtension ContainerExtension { get; private set; }

        public IContainerProvider Container => ContainerExtension;

        protected INavigationService NavigationService { get; }

        protected PrismApplication(IPlatformInitializer initializer)
        {
            ContainerExtension = new UnityContainerExtension();
            NavigationService = new PageNavigationService(null);
            ContainerExtension.RegisterInstance(typeof(IContainerProvider), ContainerExtension);
            ContainerExtension.Register(typeof(INavigationService), typeof(PageNavigationService));
            initializer?.RegisterTypes(ContainerExtension);
            RegisterTypes(ContainerExtension);
            OnInitialized();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
