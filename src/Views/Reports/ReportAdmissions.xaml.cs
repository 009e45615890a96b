/*
 * Wires a report page's controls to its view model. On activation, one-way bindings push view
 * model state into the page: the filter icon's command, the activity indicator's visibility, the
 * error and content views, the date range text and the no-results label. Every binding is tied to
 * the activation registration, so it lasts only while the view is active.
 */
using System.Reactive.Disposables;
using ReactiveUI;
using Quavenor.Helpers;
using Quavenor.ViewModels.Reports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportAdmissions
    {
        public ReportAdmissions()
        {
            // This must run before the bindings below, because they reach the named controls that
            // the XAML creates.
            InitializeComponent();

            BindingContext = ViewModel;

            // The block runs on each activation. Disposing the registration on deactivation drops
            // these bindings, so a later activation builds fresh ones instead of stacking them.
            this.WhenActivated(disposableRegistration =>
            {
                this
                    .OneWayBind(ViewModel,
                        vm => vm.LaunchFilterCommand,
                        view => view.FilterIcon.Command)
                    .DisposeWith(disposableRegistration);

                // Activity indicator
                this
                    .OneWayBind(ViewModel,
                        vm => vm.IsDataLoaded,
                        view => view.ActivityIndicator.IsVisible,
                        Util.ViewModelToViewConverterFunc)
                    .DisposeWith(disposableRegistration);

                // Error view
                this
                    .OneWayBind(ViewModel,
                        vm => vm.Error,
                        view => view.ErrorLayout.IsVisible)
                    .DisposeWith(disposableRegistration);

                // Content view
                this
                    .OneWayBind(ViewModel,
                        vm => vm.Success,
                        view => view.ScrollView.IsVisible)
                    .DisposeWith(disposableRegistration);
                
                // Date range label
                this
                    .OneWayBind(ViewModel,
                        vm => vm.SelectedDateRangeValue,
                        view => view.DateLabel.Text)
                    .DisposeWith(disposableRegistration);
                
                // No results label
                this
                    .OneWayBind(ViewModel,
                        vm => vm.NoResults,
                        view => view.NoResultsLabel.IsVisible)
                    .DisposeWith(disposableRegistration);
            });
        }
    }
}
