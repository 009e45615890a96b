using System;
using System.Reactive.Disposables;
using Quavenor.ViewModels;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoAccess : ReactiveContentPage<NoAccessViewModel>
    {
        public NoAccess()
        {
            InitializeComponent();
            BindingContext = ViewModel;

            // Runs each time the page is activated, so the button-to-command binding is created
            // while the page is shown and disposed when it deactivates, and the button's enabled
            // state follows the command.
            this.WhenActivated(disposableRegistration =>
            {
                this.BindCommand(ViewModel, x => x.SignOutCommand, x => x.SignOutButton).DisposeWith(disposableRegistration);
            });
        }
    }
}
