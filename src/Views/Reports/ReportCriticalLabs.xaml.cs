/*
 * Shows the critical labs report page and records an analytics event when a lab order row is
 * opened. When the page activates, ReactiveUI one-way bindings connect view model state to the
 * filter command, the loading spinner, the error and results panels, the date label and the
 * empty-result label. These bindings are disposed when the page deactivates. The tap handler walks
 * the visual tree from the tapped header Grid up to its Expander and down to the name and date
 * labels. It then reports those values with the app's user and facility context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Microsoft.AppCenter.Analytics;
using Quavenor.ViewModels.Reports;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportCriticalLabs : ReactiveContentPage<ReportCriticalLabsViewModel>
    {
        public ReportCriticalLabs()
        {
            InitializeComponent();

            // XAML bindings resolve against the same view model instance that the ReactiveUI
            // bindings below use.
            BindingContext = ViewModel;

            // Bindings registered here are disposed on deactivation, so each activation builds a
            // fresh set instead of adding to the old ones.
            this.WhenActivated(disposableRegistration =>
            {
                this.OneWayBind(ViewModel,
                                       vm => vm.LaunchFilterCommand,
                                       view => view.FilterIcon.Command).DisposeWith(disposableRegistration);

                // The spinner is visible while IsDataLoaded is false, because the converter
                // inverts the flag.
                this.OneWayBind(ViewModel,
                                       vm => vm.IsDataLoaded,
                                       view => view.ActivityIndicator.IsVisible,
                                       ViewModelToViewConverterFunc).DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel,
                                       vm => vm.Error,
                                       view => view.ErrorLayout.IsVisible).DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel,
                                       vm => vm.Success,
                                       view => view.ScrollView.IsVisible).DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel,
                                       vm => vm.SelectedDateRangeValue,
                                       view => view.DateLabel.Text).DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel,
                                       vm => vm.NoResults,
                                       view => view.NoResultsLabel.IsVisible).DisposeWith(disposableRegistration);
            });
        }
          
        void LoadLabOrder(object sender, EventArgs eventArgs) 
        {
            string patientName, reportedDate;
            bool expanded;

            // Any failed cast or missing child ends the handler silently, so a layout change stops
            // the logging instead of throwing from the tap.
            try
            {
                var grid = (Grid)sender;
                // In the row template, the Expander is the tapped Grid's grandparent.
                var expander = (Xamarin.CommunityToolkit.UI.Views.Expander)grid.Parent.Parent;
                // Tap handler sits on the header Grid, whose first child is the inner Grid holding
                // the name at index 0 and the date at index 1; reordering the header XAML breaks
                // these casts.
                var header = (Grid)grid.Children.ToList()[0];
                var lblFullName = (Label)header.Children.ToList()[0];
                var lblReportedDate = (Label)header.Children.ToList()[1];

                patientName = lblFullName.Text;
                reportedDate = lblReportedDate.Text;

                // This is true when IsExpanded is false at tap time, so only taps that open a row
                // are logged.
                expanded = !expander.IsExpanded;
            }
            catch (Exception)
            {
                return;
            }

            // Skips taps that collapse a row, and rows whose labels have no text yet.
            if (!expanded || patientName == null || reportedDate == null)
                return;

            var analyticsData = new Dictionary<string, string> {
                { "Username", App.Username },
                { "TenantId", App.TenantId },
                { "Client", App.ClientCode },
                { "SelectedFacility", App.SelectedFacility },
                { "Resident Name", patientName },
                { "Reported Date", reportedDate}
            };
            Analytics.TrackEvent("Tabs - Reports - Critical Labs Screen - Lab Order", analyticsData);
        }

        private static bool ViewModelToViewConverterFunc(bool isLoaded) => !isLoaded;
    }
}
