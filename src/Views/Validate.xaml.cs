/*
 * A Xamarin.Forms page that, while active, shows the view model's validation text, error text and
 * permissions list, and runs the view model's validate command when the button is tapped.
 */
using ReactiveUI;
using System.Reactive;
using Quavenor.ViewModels;
using System.Reactive.Disposables;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ReactiveUI.XamForms;

namespace Quavenor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Validate : ReactiveContentPage<ValidateViewModel>
    {
        public Validate()
        {
            InitializeComponent();
            BindingContext = ViewModel;

            // The bindings are made on each activation and disposed through disposableRegistration
            // on deactivation, so they don't outlive the page's active period.
            this.WhenActivated(disposableRegistration =>
            {
                this.OneWayBind(ViewModel,
                    vm => vm.ValidateString,
                    view => view.ValidateLabel.Text)
                    .DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel,
                    vm => vm.ErrorString,
                    view => view.ErrorLabel.Text)
                    .DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel,
                    vm => vm.Permissions,
                    view => view.PermissionsList.ItemsSource)
                    .DisposeWith(disposableRegistration);

                // Tapping ValidateButton executes GetValidateCommand.
                this.BindCommand(ViewModel,
                    x => x.GetValidateCommand,
                    x => x.ValidateButton)
                    .DisposeWith(disposableRegistration);
            });
        }
    }
}
