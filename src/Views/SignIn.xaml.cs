/*
 * Connects the sign-in page to its view model: the sign-in button runs the view model's sign-in
 * command, and the activity indicator is visible while the view model reports busy.
 */
using System.Reactive;
using System.Reactive.Disposables;
using Quavenor.ViewModels;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;

namespace Quavenor.Views
{
    public partial class SignIn : ReactiveContentPage<SignInViewModel>
    {
        public SignIn()
        {
            InitializeComponent();
            BindingContext = ViewModel;
            // Both bindings are made on each activation and disposed through the registration on
            // deactivation, so they don't outlive the visible page.
            this.WhenActivated(disposableRegistration =>
            {

                this.BindCommand(ViewModel,
                        viewModel => viewModel.SignInCommand,
                        view => view.SignInButton)
                    .DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel,
                        viewModel => viewModel.IsBusy,
                        view => view.ActivityIndicator.IsVisible)
                    .DisposeWith(disposableRegistration);

            });
        }
    }
}
