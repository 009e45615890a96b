/*
 * Ties a discharges report page's controls to its view model while the page is active. On
 * activation, one-way bindings push view model state into the filter icon, loading indicator,
 * error layout, results scroll view, date label and no-results label, and each binding is disposed
 * when the page deactivates.
 */
using System.Reactive.Disposables;
using Quavenor.Helpers.Converters;
using static Quavenor.Helpers.Util;
using Quavenor.ViewModels.Reports;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportDischarges : ReactiveContentPage<ReportDischargesViewModel>
    {
        public ReportDischarges()
        {
            InitializeComponent();

            BindingContext = ViewModel;
            
            // The bindings are created on every activation and released on deactivation, so
            // repeated visits do not stack duplicate subscriptions.
            this.WhenActivated(disposableRegistration =>
            {
                this.OneWayBind(ViewModel, vm => vm.LaunchFilterCommand, view => view.FilterIcon.Command)
                    .DisposeWith(disposableRegistration);

                // IsDataLoaded reaches IsVisible only through ViewModelToViewConverterFunc, so the
                // indicator's visibility is the converter's output rather than the raw flag.
                this.OneWayBind(ViewModel, vm => vm.IsDataLoaded, view => view.ActivityIndicator.IsVisible, ViewModelToViewConverterFunc)
                    .DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel, vm => vm.Error, view => view.ErrorLayout.IsVisible)
                    .DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel, vm => vm.Success, view => view.ScrollView.IsVisible)
                    .DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel, vm => vm.SelectedDateRangeValue, view => view.DateLabel.Text)
                    .DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel, vm => vm.NoResults, view => view.NoResultsLabel.IsVisible)
                    .DisposeWith(disposableRegistration);
            });
        }
    }
}
