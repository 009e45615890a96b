/*
 * Shows a report page that, while active, mirrors its view model's state into named XAML controls:
 * the filter button's command, the loading indicator, the error, content and no-results
 * visibility, and the date-range text. All bindings are one-way and live only between activation
 * and deactivation.
 */
using System.Reactive.Disposables;
using Quavenor.Helpers;
using ReactiveUI;
using ReactiveUI.XamForms;
using Quavenor.ViewModels.Reports;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportHospitalTransfers : ReactiveContentPage<ReportHospitalTransfersViewModel>
    {
        public ReportHospitalTransfers()
        {
            InitializeComponent();

            // Gives XAML-declared bindings the same view model the code bindings use, as held at
            // construction time.
            BindingContext = ViewModel;

            // The bindings are rebuilt on each activation and disposed through the registration on
            // deactivation, so repeated visits do not stack subscriptions.
            this.WhenActivated(disposableRegistration =>
            {
                this.OneWayBind(ViewModel,
                                vm => vm.LaunchFilterCommand,
                                view => view.FilterIcon.Command)
                    .DisposeWith(disposableRegistration);
                // Indicator visibility is not IsDataLoaded itself but its value after passing
                // through Util.ViewModelToViewConverterFunc.
                this.OneWayBind(ViewModel,
                                vm => vm.IsDataLoaded,
                                view => view.ActivityIndicator.IsVisible,
                                Util.ViewModelToViewConverterFunc)
                    .DisposeWith(disposableRegistration);
                this.OneWayBind(ViewModel,
                                vm => vm.Error,
                                view => view.ErrorLayout.IsVisible)
                    .DisposeWith(disposableRegistration);
                this.OneWayBind(ViewModel,
                                vm => vm.Success,
                                view => view.ScrollView.IsVisible)
                    .DisposeWith(disposableRegistration);
                this.OneWayBind(ViewModel,
                                vm => vm.SelectedDateRangeValue,
                                view => view.DateLabel.Text)
                    .DisposeWith(disposableRegistration);
                this.OneWayBind(ViewModel,
                                vm => vm.NoResults,
                                view => view.NoResultsLabel.IsVisible)
                    .DisposeWith(disposableRegistration);
            });
        }
    }
}
