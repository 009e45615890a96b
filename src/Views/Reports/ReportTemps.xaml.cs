/*
 * Shows a temperature report by binding view-model flags and data to the page's loading, error,
 * content and card visibility, with pull-to-refresh bound both ways. The bindings exist only while
 * the page is activated and are disposed when it deactivates. A separate tap handler on a resident
 * expander header sends an analytics event naming that resident when the tap finds the expander
 * collapsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using Quavenor.ViewModels.Reports;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UXDivers.Grial;
using System.Reactive.Subjects;
using Microsoft.AppCenter.Analytics;

namespace Quavenor.Views.Reports
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReportTemps : ReactiveContentPage<ReportTempsViewModel>
	{
		public ReportTemps()
		{
			InitializeComponent();
			BindingContext = ViewModel;

			this.WhenActivated(disposableRegistration =>
			{
				// The spinner shows while data is not loaded, so the converter inverts
				// IsDataLoaded.
				this.OneWayBind(ViewModel, vm => vm.IsDataLoaded, view => view.ActivityIndicator.IsVisible, isLoaded => !isLoaded)
					.DisposeWith(disposableRegistration);
				this.OneWayBind(ViewModel, vm => vm.Error, view => view.ErrorLayout.IsVisible)
					.DisposeWith(disposableRegistration);
				this.OneWayBind(ViewModel, vm => vm.Success, view => view.ScrollView.IsVisible)
					.DisposeWith(disposableRegistration);

				// Two-way, so the view model can stop the refresh spinner by setting IsRefreshing
				// back to false.
				this.Bind(ViewModel, vm => vm.IsRefreshing, view => view.RefreshView.IsRefreshing)
					.DisposeWith(disposableRegistration);
				this.Bind(ViewModel, vm => vm.RefreshCommand, view => view.RefreshView.Command)
					.DisposeWith(disposableRegistration);

				this.OneWayBind(ViewModel, vm => vm.ReportDate, view => view.DateLabel.Text)
					.DisposeWith(disposableRegistration);

				this.OneWayBind(ViewModel, vm => vm.ResidentsNotTaken, view => view.TempsNotTakenCardView.IsVisible)
					.DisposeWith(disposableRegistration);
				this.OneWayBind(ViewModel, vm => vm.AllTempsTaken, view => view.AllTempsTakenCardView.IsVisible)
					.DisposeWith(disposableRegistration);

				this.OneWayBind(ViewModel, vm => vm.ResidentsHighTemp, view => view.HighTempsCardView.IsVisible)
					.DisposeWith(disposableRegistration);
				this.OneWayBind(ViewModel, vm => vm.NoHighTemps, view => view.AllSatsUnchangedCardView.IsVisible)
					.DisposeWith(disposableRegistration);
			});
		}

		private void LoadResident(object sender, EventArgs eventArgs)
		{
			string residentName;
			bool isExpanded;

			try
			{
				// The casts expect a header StackLayout whose grandparent is the Expander and
				// whose first child is a Label. Any other layout throws, and the catch returns
				// without sending an event.
				var stackLayout = (StackLayout)sender;
				var expander = (Xamarin.CommunityToolkit.UI.Views.Expander)stackLayout.Parent.Parent;
				var label = (Label)stackLayout.Children.ToList()[0];

				residentName = label.Text;
				// The negated state means true when the expander was collapsed at the tap.
				isExpanded = !expander.IsExpanded;				
			}
			catch (Exception)
			{
				return;
			}

			// Collapsed-state taps and unnamed headers send no event.
			if (!isExpanded || residentName == null)
			{
				return;
			}

			var properties = new Dictionary<string, string>
			{
				{ "Username", App.Username },
				{ "TenantId", App.TenantId },
				{ "Client", App.ClientCode },
				{ "SelectedFacility", App.SelectedFacility },
				{ "Resident", residentName }
			};
			Analytics.TrackEvent("Tabs - Reports - Temps Screen - Resident", properties);
		}
	}
}
