/*
 * Binds the settings page's sign-out button to the view model command and answers the view model's
 * confirmation request with a yes/no alert, both only while the page is active.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ReactiveUI;

namespace Quavenor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Settings
    {
        public Settings()
        {
            InitializeComponent();
            BindingContext = ViewModel;

            // Everything added to disposableRegistration is disposed on deactivation, so the
            // handlers don't pile up over repeated activations.
            this.WhenActivated(disposableRegistration =>
            {
                this.BindCommand(ViewModel,
                    x => x.SignOutCommand,
                    x => x.SignOutButton)
                    .DisposeWith(disposableRegistration);

                ViewModel.Confirm.RegisterHandler(async interaction =>
                {
                    var confirmed = await Application.Current.MainPage.DisplayAlert("Sign Out", "Do you want to sign out?", "YES", "NO");
                    // The alert returns true for YES and false for NO, and that value becomes the
                    // interaction's result.
                    interaction.SetOutput(confirmed);
                }).DisposeWith(disposableRegistration);
            });
        }
    }
}
