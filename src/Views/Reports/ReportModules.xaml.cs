/*
 * Shows a view model's report modules in a list, or a message when there are none, with both the
 * scroll view's and the message template's visibility driven by the NoReportModules flag.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportModules : ReactiveContentView<ViewModels.Reports.ReportModulesViewModel>
    {
        public ReportModules()
        {
            InitializeComponent();
            // Points Xamarin.Forms bindings at whatever ViewModel holds when the constructor runs.
            BindingContext = ViewModel;	
            // Each activation creates fresh bindings and registers them for disposal on
            // deactivation; the scroll view's flag passes through ViewModelToViewConverterFunc,
            // while the message template takes it unconverted.
            this.WhenActivated(disposableRegistration =>
            {
                // Bind ViewModel to scroll view
                this.OneWayBind(ViewModel, vm => vm.NoReportModules, view => view.ScrollView.IsVisible, Helpers.Util.ViewModelToViewConverterFunc)
                .DisposeWith(disposableRegistration);

                // Bind ViewModel to body template
                this.OneWayBind(ViewModel, vm => vm.NoReportModules, view => view.NoReportModulesMessageTemplate.IsVisible)
                .DisposeWith(disposableRegistration);

                // Bind ViewModel to list
                this.OneWayBind(ViewModel, vm => vm.ReportModules, view => view.ReportModulesList.ItemsSource)
                .DisposeWith(disposableRegistration);

            });
        }
    }
}
