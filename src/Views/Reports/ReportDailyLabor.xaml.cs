/*
 * A report page for daily labor binds its controls to a ReportDailyLaborViewModel and logs an App
 * Center analytics event when a reporting category row raises the handler. The constructor sets up
 * one-way ReactiveUI bindings that exist only while the page is active. The handler walks up and
 * down the visual tree from the sending grid to read the enclosing expander's state and the
 * category label.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using Quavenor.Helpers;
using Quavenor.ViewModels.Reports;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

// ReSharper disable StaticMemberInGenericType

namespace Quavenor.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportDailyLabor : ReactiveContentPage<ReportDailyLaborViewModel>
    {
        public ReportDailyLabor()
        {
            InitializeComponent();
            
            // Gives bindings declared in XAML the same view model that the ReactiveUI bindings
            // below use.
            BindingContext = ViewModel; 

            // Bindings are created on activation and disposed through disposableRegistration on
            // deactivation, so they stop updating once the page is no longer active.
            this.WhenActivated(disposableRegistration =>
            {
                this.OneWayBind(ViewModel, vm => vm.LaunchFilterCommand, view => view.FilterIcon.Command)
                .DisposeWith(disposableRegistration);
                this.OneWayBind(ViewModel, vm => vm.IsDataLoaded, 
                    view => view.ActivityIndicator.IsVisible, Util.ViewModelToViewConverterFunc)
                    .DisposeWith(disposableRegistration);
                this.OneWayBind(ViewModel, vm => vm.Error, view => view.ErrorLayout.IsVisible)
                .DisposeWith(disposableRegistration);
                this.OneWayBind(ViewModel, vm => vm.Success, view => view.ScrollView.IsVisible)
                .DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel, vm => vm.SelectedDateRangeValue, view => view.DateLabel.Text)
                .DisposeWith(disposableRegistration);
                this.OneWayBind(ViewModel, vm => vm.NoResults, view => view.NoResultsLabel.IsVisible)
                    .DisposeWith(disposableRegistration);
                
                this.OneWayBind(ViewModel, vm => vm.LaborOverview,
                    view => view.LaborOverviewItemsRepeater.OverviewItemsCollection)
                    .DisposeWith(disposableRegistration);
            });
        }

        private void LoadReportingCategory(object sender, EventArgs eventArgs)
        {
            string labelText;
            bool isCollapsed;
            // Any failed cast, for example when the sender is not a Grid or the layout nesting
            // differs, makes the handler return without logging.
            try
            {
                var grid = (Grid) sender;
                // The expander is expected exactly two parents above the sender, and the label is
                // expected as the first child of the sender's first child.
                var expander = (Xamarin.CommunityToolkit.UI.Views.Expander) grid.Parent.Parent;
                var categoryGrid = (Grid) grid.Children.ToList()[0];
                
                labelText = ((Label) categoryGrid.Children[0]).Text;
                isCollapsed = !expander.IsExpanded;
            }
            catch (Exception)
            {
                return;
            }

            // Logs only when the expander is not expanded at the time of the event and a label
            // text was found.
            if (isCollapsed && labelText != null)
            {
                var properties = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "Username", App.Username},
                    { "TenantId", App.TenantId},
                    { "Client", App.ClientCode},
                    {"SelectedFacility", App.SelectedFacility},
                    {"ReportingCategory", labelText}
                };
                
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Tabs - Reports - Daily Labor Screen - Department", properties);
            }
        }
    }
}
