/*
 * Holds the settings screen's logic. SignOutCommand asks the view to confirm through the Confirm
 * interaction, then signs out through the authentication service. When sign-out succeeds, it runs
 * NavigateCommand to go to the sign-in page. WhatsNewCommand pushes the WhatsNew page.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Quavenor.Services;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace Quavenor.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private IAuthenticationService AuthenticationService { get; }

        public ReactiveCommand<Unit, Unit> SignOutCommand { get; }
        public ReactiveCommand<Unit, INavigationResult> WhatsNewCommand { get; }

        public ReactiveCommand<Unit, INavigationResult> NavigateCommand { get; }
        /// <summary>
        /// The view's handler answers with a boolean that decides whether sign-out goes ahead.
        /// </summary>
        public Interaction<string, bool> Confirm { get; }

        public SettingsViewModel(
            INavigationService navigationService,
            IAuthenticationService authenticationService)
        {
            AuthenticationService = authenticationService;
            _navigationService = navigationService;
            NavigateCommand = ReactiveCommand.CreateFromTask(async () => await _navigationService.NavigateAsync("app:///SignIn"));


            SignOutCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                var confirm = await Confirm.Handle(null);
                if (!confirm)
                    return;

                if (await AuthenticationService.SignOut())
                    NavigateCommand.Execute().Subscribe();
            });
            // Errors from the confirmation or the sign-out call end up here and are logged;
            // subscribing keeps ReactiveUI from rethrowing them.
            SignOutCommand.ThrownExceptions.Subscribe(ex =>
            {
                this.Log().Error("Failed to sign out", ex);
            });
            // Assigning this after the command is built works because the command's lambda reads
            // Confirm only when it runs.
            Confirm = new Interaction<string, bool>();

            WhatsNewCommand = ReactiveCommand.CreateFromTask(async () => await _navigationService.NavigateAsync("WhatsNew"));
        }


    }
}
