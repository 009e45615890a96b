/*
 * Displays an oxygen saturation report page by binding view model state to the visibility of a
 * loading indicator, error layout, scroll view and four result cards, and to a pull-to-refresh
 * control. The bindings are created each time the page activates and disposed through the
 * activation registration when it deactivates, so repeated activation does not stack them. Tapping
 * a resident row inside an expander sends an App Center analytics event naming that resident.
 */
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Quavenor;
using Quavenor.ViewModels.Reports;
using ReactiveUI;
using System;
using System.Linq;
using System.Reactive.Disposables;
using Microsoft.AppCenter.Analytics;
using Xamarin.CommunityToolkit.UI.Views;

namespace Quavenor.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportO2Sats : ReactiveContentPage<ReportO2SatsViewModel>
    {
        public ReportO2Sats()
        {
            InitializeComponent();
            // Sets the XAML binding context to the view model used by the ReactiveUI bindings.
            BindingContext = ViewModel;
            
            this.WhenActivated(disposableRegistration =>
            {
                // The converter inverts the flag, so the indicator shows only while data is not
                // loaded.
                this.OneWayBind(ViewModel, vm => vm.IsDataLoaded, view => view.ActivityIndicator.IsVisible, ViewModelToViewConverterFunc)
                    .DisposeWith(disposableRegistration);
                
                this.OneWayBind(ViewModel, vm => vm.Error, view => view.ErrorLayout.IsVisible)
                    .DisposeWith(disposableRegistration);
                
                this.OneWayBind(ViewModel, vm => vm.Success, view => view.ScrollView.IsVisible)
                    .DisposeWith(disposableRegistration);
                
                // This binding runs both ways, so a pull gesture sets IsRefreshing on the view
                // model, and the view model clearing it stops the spinner.
                this.Bind(ViewModel, vm => vm.IsRefreshing, view => view.RefreshView.IsRefreshing)
                    .DisposeWith(disposableRegistration);
                
                this.Bind(ViewModel, vm => vm.RefreshCommand, view => view.RefreshView.Command)
                    .DisposeWith(disposableRegistration);
                
                this.OneWayBind(ViewModel, vm => vm.ReportDate, view => view.DateLabel.Text)
                    .DisposeWith(disposableRegistration);
                
                this.OneWayBind(ViewModel, vm => vm.ResidentsNotTaken, view => view.SatsNotTakenCardView.IsVisible)
                    .DisposeWith(disposableRegistration);
                
                this.OneWayBind(ViewModel, vm => vm.AllSatsTaken, view => view.AllSatsTakenCardView.IsVisible)
                    .DisposeWith(disposableRegistration);
                
                this.OneWayBind(ViewModel, vm => vm.ResidentsSatChange, view => view.SatsChangedCardView.IsVisible)
                    .DisposeWith(disposableRegistration);
                
                this.OneWayBind(ViewModel, vm => vm.NoChanges, view => view.AllSatsUnchangedCardView.IsVisible)
                    .DisposeWith(disposableRegistration);
                
            });
        }

        /// <summary>
        /// For example, an IsDataLoaded of false yields true, so the activity indicator stays
        /// visible.
        /// </summary>
        private static bool ViewModelToViewConverterFunc(bool isLoaded)
        {
            return !isLoaded;
        }

        /// <summary>
        /// Expects the sender to be a StackLayout whose grandparent is an Expander and whose first
        /// child is a Label holding the resident name.
        /// </summary>
        private void LoadResident(object sender, EventArgs eventArgs)
        {
            string residentName;
            bool expanded;
            
            // A failed cast, a missing parent, or an empty Children list throws here and ends the
            // handler silently with no event.
            try
            {
                var item = (StackLayout)sender;
                var parent = (Expander)item.Parent.Parent;
                residentName = ((Label)item.Children.ToList()[0]).Text;
                // Inverts the expander's current state, so an event is sent only when IsExpanded
                // is false when the handler runs.
                expanded = !parent.IsExpanded;
            }
            catch (Exception)
            {
                return;
            }
            
            if (!expanded || residentName == null) 
                return;
            
            var eventTrack = new System.Collections.Generic.Dictionary<string, string>()
            {
                {"Username", App.Username},
                {"TenantId", App.TenantId},
                {"Client", App.ClientCode},
                {"SelectedFacility", App.SelectedFacility},
                {"Resident", residentName}
            };

            Analytics.TrackEvent("Tabs - Reports - O2 Sats Screen - Resident", eventTrack);
        }
    }
}
