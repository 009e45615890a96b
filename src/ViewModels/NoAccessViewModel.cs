#nullable enable
using System.Reactive.Linq;
using Quavenor.Services;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive;
using Xamarin.Forms.Xaml;

namespace Quavenor.ViewModels
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class NoAccessViewModel : NavigationViewModelBase
    {
        private readonly INavigationService _navigationService;

        private IAuthenticationService AuthenticationService { get; }
        private IAppCenterService AppCenterService { get; }

        public ReactiveCommand<Unit, Unit> SignOutCommand { get; }
        
        public ReactiveCommand<Unit, INavigationResult> NavigateCommand { get; }
        
        public NoAccessViewModel(INavigationService navigationService, IAuthenticationService authenticationService, IAppCenterService appCenterService)
        {
            AuthenticationService = authenticationService;
            AppCenterService = appCenterService;
            
            _navigationService = navigationService;
            
            NavigateCommand = ReactiveCommand.CreateFromTask(() => _navigationService.NavigateAsync("app:///SignIn"));

            SignOutCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                // Execute returns a cold observable, so nothing navigates without the Subscribe
                // call. A false result from SignOut leaves the user on this screen.
                if (await AuthenticationService.SignOut()) NavigateCommand.Execute().Subscribe();
            });
        }
        
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppCenterService.TrackEvent("No Access Screen");
        }
    }
}
