/*
 * Shows the current census report, binding view model state to page controls while the page is
 * active and sending an analytics event when a payer section is tapped open. The bindings are
 * created inside WhenActivated and disposed when the page deactivates. The tap handler finds the
 * payer name by walking the tapped header's visual tree.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using Quavenor.Helpers;
using Quavenor.ViewModels.Reports;
using Microsoft.AppCenter.Analytics;
using Prism.Mvvm;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UXDivers.Grial;

namespace Quavenor.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportCurrentCensus : ReactiveContentPage<ReportCurrentCensusViewModel>
    {
        public ReportCurrentCensus()
        {
            InitializeComponent();
            // Points the XAML bindings at the same view model that the code-behind bindings use.
            BindingContext = ViewModel;
            this.WhenActivated(disposableRegistration =>
            {
                this.OneWayBind(ViewModel, vm => vm.LaunchFilterCommand, view => view.FilterIcon.Command)
                    .DisposeWith(disposableRegistration);
                // IsDataLoaded passes through a shared converter before it sets the loading
                // indicator's visibility.
                this.OneWayBind(ViewModel, vm => vm.IsDataLoaded, view => view.ActivityIndicator.IsVisible, Util.ViewModelToViewConverterFunc)
                    .DisposeWith(disposableRegistration);
                this.OneWayBind(ViewModel, vm => vm.Error, view => view.ErrorLayout.IsVisible)
                    .DisposeWith(disposableRegistration);
                this.OneWayBind(ViewModel, vm => vm.Success, view => view.ScrollView.IsVisible)
                    .DisposeWith(disposableRegistration);
                this.OneWayBind(ViewModel, vm => vm.SelectedDateRangeValue, view => view.DateLabel.Text)
                    .DisposeWith(disposableRegistration);
                this.OneWayBind(ViewModel, vm => vm.NoResults, view => view.NoResultsLabel.IsVisible)
                    .DisposeWith(disposableRegistration);
                this.OneWayBind(ViewModel, vm => vm.RingSeries, v => v.CensusSummaryStats.ItemsSource)
                    .DisposeWith(disposableRegistration);
            });
        }

        /// <summary>
        /// Handles a tap on a payer expander header, so the sender must be the header Grid.
        /// </summary>
        private void LoadCensusPayer(object sender, EventArgs eventArgs)
        {
            string payerName;
            bool isExpanded;
            try
            {
                var expanderHeader = (Grid) sender; 
                // Expects the header grid to sit two parents below the Expander, with a
                // StackLayout whose first child is the payer Label; any other layout makes a cast
                // throw.
                var expander = (Xamarin.CommunityToolkit.UI.Views.Expander) expanderHeader.Parent.Parent;
                var header = expanderHeader.Children.ToList()[0];
                var payerLabel = ((StackLayout) header).Children.ToList()[0];
                payerName = ((Label) payerLabel).Text;
                // Inverts the expander's state as read at tap time, so an event is sent only when
                // the expander reads as collapsed.
                isExpanded = !expander.IsExpanded;
            }
            catch (Exception)
            {
                // A failed cast or a missing child skips tracking without raising an error.
                return;
            }

            // Collapsing taps and labels without text send nothing.
            if (!isExpanded || payerName == null) return;
            var properties = new System.Collections.Generic.Dictionary<string, string>
            {
                { "Username", App.Username },
                { "TenantId", App.TenantId },
                { "Client", App.ClientCode },
                { "SelectedFacility", App.SelectedFacility },
                { "Payer", payerName }
            };
            // Sends one event with the current user, tenant, client, facility and payer name as
            // properties.
            Analytics.TrackEvent("Tabs - Reports - Daily Census Screen - Payer", properties);
        }
    }
}
