/*
 * ReactiveUI Xamarin.Forms page that, while active, binds the view model's NoReports flag to the
 * visibility of the scroll view and the no-reports message, and its Reports collection to the
 * list.
 */
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Quavenor.ViewModels;
using Quavenor.ViewModels.Reports;
using System.Reactive.Disposables;
using ReactiveUI;
using Quavenor.Helpers;

namespace Quavenor.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Reports : ReactiveContentPage<ReportsViewModel>
    {
        public Reports()
        {
            InitializeComponent();

            BindingContext = ViewModel;
            // Bindings are created on each activation and disposed through disposableRegistration
            // on deactivation.
            this.WhenActivated(disposableRegistration =>
            {
                // Here NoReports passes through Util.ViewModelToViewConverterFunc, while the
                // message binding below uses the flag unchanged.
                this.OneWayBind(
                    ViewModel,
                    vm => vm.NoReports,
                    view => view.ScrollView.IsVisible,
                    Util.ViewModelToViewConverterFunc
                    ).DisposeWith(disposableRegistration);

                this.OneWayBind(
                    ViewModel,
                    vm => vm.NoReports,
                    view => view.NoReportsMessageTemplate.IsVisible
                ).DisposeWith(disposableRegistration);

                this.OneWayBind(
                    ViewModel,
                    vm => vm.Reports,
                    view => view.ReportList.ItemsSource
                ).DisposeWith(disposableRegistration);
            });
        }
    }
}
