/*
 * Code-behind for the abnormal-vitals report page. While the page is active, it binds the view
 * model's filter command, loading, error, success, date-range and no-results state onto page
 * elements. It also handles taps on a resident row header: it pulls the resident name out of the
 * row's nested grids and sends an analytics event when the row opens.
 */
using Quavenor.ViewModels.Reports;
using ReactiveUI;
using ReactiveUI.XamForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Reports
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReportAbnormalVitals : ReactiveContentPage<ReportAbnormalVitalsViewModel>
	{
		public ReportAbnormalVitals()
		{
			InitializeComponent();

			BindingContext = ViewModel;

			// Bindings made here are disposed when the page deactivates, so they do not outlive
			// it.
			this.WhenActivated(disposableRegistration =>
			{
				this
					.OneWayBind(ViewModel, vm => vm.LaunchFilterCommand, view => view.FilterIcon.Command)
					.DisposeWith(disposableRegistration);

				// The spinner is visible only while IsDataLoaded is false.
				this.OneWayBind(ViewModel,
						vm => vm.IsDataLoaded, view => view.ActivityIndicator.IsVisible,
						ViewModelToViewConverterFunc)
					.DisposeWith(disposableRegistration);

				this
					.OneWayBind(ViewModel, vm => vm.Error, view => view.ErrorLayout.IsVisible)
					.DisposeWith(disposableRegistration);

				this
					.OneWayBind(ViewModel, vm => vm.Success, view => view.ScrollView.IsVisible)
					.DisposeWith(disposableRegistration);

				this
					.OneWayBind(ViewModel, vm => vm.SelectedDateRangeValue, view => view.DateLabel.Text)
					.DisposeWith(disposableRegistration);

                this
                    .OneWayBind(ViewModel, vm => vm.NoResults, view => view.NoResultsLabel.IsVisible)
                    .DisposeWith(disposableRegistration);
                
            });
		}

		/// <summary>
		/// Inverts the flag, for example loaded true gives indicator hidden.
		/// </summary>
		private static bool ViewModelToViewConverterFunc(bool isLoaded)
		{
			return !isLoaded;
		}

		private void LoadResident(object sender, EventArgs eventArgs)
		{
			string resident;
			bool isExpanded;

			try
			{
				// The sender must be the header grid whose grandparent is the Expander.
				var gridLayout = (Grid) sender;
				var expander = (Expander) gridLayout.Parent.Parent;

				var children = gridLayout.Children.ToList();
				var firstInnerGrid = (Grid) children[0];
				var innerChildren = firstInnerGrid.Children.ToList();
				// Index 0 is the resident name label. Any cast or index mismatch throws and the
				// catch drops the event.
				var firstLabel = (Label) innerChildren[0];

				resident = firstLabel.Text;

				// This negates the expander's current state, so the event counts as an opening
				// only when the expander still reports collapsed.
				isExpanded = !expander.IsExpanded;
			}
			catch (Exception)
			{
				return;
			}

			// Collapsing rows and rows without a name are not tracked.
			if (!isExpanded || resident == null)
			{
				return;
			}

			var data = new Dictionary<string, string>
			{
				{"Username", App.Username},
				{"TenantId", App.TenantId},
				{"Client", App.ClientCode},
				{"SelectedFacility", App.SelectedFacility},
				{"Resident Name", resident}
			};
			Microsoft.AppCenter.Analytics.Analytics.TrackEvent("Tabs - Reports - Abnormal Vitals Screen - Resident", data);
		}
	}
}
