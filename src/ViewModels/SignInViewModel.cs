/*
 * Holds the sign-in screen's logic. Button and biometric sign-in both end in
 * OnSignInCommandExecute, which signs in and loads the user. It then routes to the main tabs or to
 * a no-access page, depending on the user's mobile-access flags. The biometric path starts on its
 * own at construction when the device reports biometrics available. After a passed fingerprint or
 * face check, that path asks for a silent sign-in. IsBusy is raised for the length of each
 * attempt.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Quavenor.Helpers;
using Quavenor.Services;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace Quavenor.ViewModels
{
    public class SignInViewModel : NavigationViewModelBase
    {
        private readonly INavigationService _navigationService;

        private IUserService UserService { get; }
        private IAppCenterService AppCenterService { get; }
        private IAuthenticationService AuthenticationService { get; }

        public ReactiveCommand<Unit, Unit> SignInCommand { get; set; }
        public ReactiveCommand<Unit, Unit> SignInWithBioCommand { get; set; }
        public ReactiveCommand<Unit, INavigationResult> NavigateCommand { get; }
        public ReactiveCommand<Unit, INavigationResult> NavigateNoAccessCommand { get; }

        /// <summary>
        /// ReactiveUI.Fody weaves change notification into this property, so the view can bind a
        /// busy indicator to it.
        /// </summary>
        [Reactive] public bool IsBusy { get; set; }

        public SignInViewModel(
            INavigationService navigationService,
            IAppCenterService appCenterService,
            IAuthenticationService authenticationService,
            IUserService userService)
        {
            _navigationService = navigationService;
            AppCenterService = appCenterService;
            AuthenticationService = authenticationService;
            UserService = userService;

            NavigateCommand = ReactiveCommand.CreateFromTask(async () => await _navigationService.NavigateAsync("app:///NavigationPage/Tabs"));
            // This navigation is relative, so NoAccess is pushed on top of the sign-in page.
            NavigateNoAccessCommand = ReactiveCommand.CreateFromTask(async () => await _navigationService.NavigateAsync("NoAccess"));


            // This call must come before the availability check below, because it creates
            // SignInWithBioCommand.
            SetUpCommands();

            if (CheckBiometricAvailability())
                SignInWithBioCommand.Execute().Subscribe();

        }

        private void SetUpCommands()
        {
            SignInWithBioCommand = ReactiveCommand.CreateFromTask(
                async _ =>
                {
                    await OnSignInWithBioCommandExecute();
                });
            SignInCommand = ReactiveCommand.CreateFromTask(
             async _ =>
                    await OnSignInCommandExecute(false));

        }

        /// <summary>
        /// trySilentSignIn is true only on the biometric path and false from the sign-in button. A
        /// false result from SignIn ends the attempt without navigating.
        /// </summary>
        private async Task OnSignInCommandExecute(bool trySilentSignIn)
        {
            IsBusy = true;

            if (await AuthenticationService.SignIn(trySilentSignIn))
            {
                var user = UserService.LoadUserAwait();
                try
                {
                    // Both the client and the user need mobile access. A null user or either flag
                    // being false leads to NoAccess.
                    if (user != null && user.ClientHasMobileAccess && user.UserHasMobileAccess)
                    {
                        NavigateCommand.Execute().Subscribe();
                    }
                    else
                    {
                        NavigateNoAccessCommand.Execute().Subscribe();
                    }
                }
                catch (Exception e)
                {
                    // Any error while checking the user is reported and then treated as no access.
                    AppCenterService.TrackError(e);
                    NavigateNoAccessCommand.Execute().Subscribe();
                }
            }
            IsBusy = false;
        }

        private async Task OnSignInWithBioCommandExecute()
        {
            IsBusy = true;
            // The check runs again because the view can also execute this public command, not only
            // the constructor.
            if (!CheckBiometricAvailability())
            {

                await Application.Current.MainPage.DisplayAlert("Biometrics",
                    "No biometrics enabled on this device. Go to Settings to turn on Touch or Face ID.",
                    "OK");
                // IsBusy is reset here because the early return skips the reset at the end.
                IsBusy = false;
                return;
            }

            var authenticated = await CrossFingerprint.Current.AuthenticateAsync(new
                AuthenticationRequestConfiguration("Biometric Sign In", "Sign in using Touch or Face ID."));

            if (authenticated.Authenticated)
            {
                AppCenterService.TrackEvent("Biometric Authentication", new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"Success", "True"}
                });
                // This path asks for a silent sign-in because the biometric check passed. The call
                // clears IsBusy itself, and the reset below repeats it.
                await OnSignInCommandExecute(true);
            }
            else
            {
                AppCenterService.TrackEvent("Biometric Authentication", new System.Collections.Generic.Dictionary<string, string>()
                {
                    {"Success", "False"}
                });
            }
            IsBusy = false;
        }

        private static bool CheckBiometricAvailability()
        {
            // This blocks until the plugin's asynchronous availability check finishes, then
            // returns its result.
            return CrossFingerprint.Current.IsAvailableAsync().Result;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppCenterService.TrackEvent("Sign In Screen");

        }
    }
}
