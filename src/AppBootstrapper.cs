/*
 * Pulls the app's services from the running Prism application's container on construction, then
 * starts navigation at the sign-in page.
 */
using Quavenor.Helpers;
using Quavenor.Services;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Unity;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Quavenor
{
    public class AppBootstrapper : ReactiveObject
    {
        private INavigationService NavigationService { get; }
        private IAuthenticationService AuthenticationService { get; }
        private IAppCenterService AppCenterService { get; }
        private IUserService UserService { get; }
        
        public AppBootstrapper()
        {
            // The cast throws if Application.Current is not a PrismApplication, so construct this
            // only after the Prism app exists.
            IContainerProvider container = ((PrismApplication)Application.Current).Container;

            AuthenticationService = container.Resolve<IAuthenticationService>();
            UserService = container.Resolve<IUserService>();
            AppCenterService = container.Resolve<IAppCenterService>();
            NavigationService = container.Resolve<INavigationService>();

            NavigationService.NavigateAsync("app:///SignIn");
        }
    }
}
