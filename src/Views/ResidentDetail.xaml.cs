/*
 * Shows a resident's detail page by binding view model state to the controls named in the XAML
 * with ReactiveUI. The constructor loads the XAML, sets the binding context, and then registers
 * bindings that exist only while the page is active. Loading, error and success flags choose which
 * top-level area is shown. One access flag toggles the vitals, labs and progress-note sections.
 * Each list pairs its items with a has-items flag and a message text.
 */
using System.Reactive.Disposables;
using Quavenor.Helpers;
using Quavenor.Rest;
using Quavenor.ViewModels;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ResidentDetail : ReactiveContentPage<ResidentDetailViewModel>
	{
		public ResidentDetail ()
		{
			// Must run before the bindings below, since they reach the named controls that
			// InitializeComponent creates.
			InitializeComponent ();
			BindingContext = ViewModel;
			// The lambda runs each time the page activates; every binding goes to
			// disposableRegistration, so all of them are torn down on deactivation and rebuilt on
			// the next activation.
			this.WhenActivated (
				disposableRegistration =>
				{
					this.OneWayBind(ViewModel, vm => vm.IsDataLoaded, view => view.ActivityIndicator.IsVisible, Util.ViewModelToViewConverterFunc)
						.DisposeWith(disposableRegistration);
					this.OneWayBind(ViewModel, vm => vm.Error, view => view.ErrorLayout.IsVisible)
						.DisposeWith(disposableRegistration);
					this.OneWayBind(ViewModel, vm => vm.Success, view => view.ScrollView.IsVisible)
						.DisposeWith(disposableRegistration);
					
					// A two-way Bind, so a pull-to-refresh gesture that sets IsRefreshing on the
					// control also reaches the view model.
					this.Bind(ViewModel, vm => vm.IsRefreshing, view => view.RefreshView.IsRefreshing)
						.DisposeWith(disposableRegistration);
					this.Bind(ViewModel, vm => vm.RefreshCommand, view => view.RefreshView.Command)
						.DisposeWith(disposableRegistration);
					this.OneWayBind(ViewModel, vm => vm.Resident, view => view.ResidentDemographics.Resident)
						.DisposeWith(disposableRegistration);
					
					// ClinicalModelAccess drives the vitals, labs and progress-note sections
					// together, so all three are either shown or hidden as a group.
					this.OneWayBind(ViewModel, vm => vm.ClinicalModelAccess, view => view.CurrentVitalsSection.IsVisible)
						.DisposeWith(disposableRegistration);
					this.OneWayBind(ViewModel, vm => vm.ClinicalModelAccess, view => view.RecentLabsSection.IsVisible)
						.DisposeWith(disposableRegistration);
					this.OneWayBind(ViewModel, vm => vm.ClinicalModelAccess, view => view.RecentProgressNotesSection.IsVisible)
						.DisposeWith(disposableRegistration);

					this.OneWayBind(ViewModel, vm => vm.LabsItems, view => view.LabsCollectionView.ItemsSource)
						.DisposeWith(disposableRegistration);
					// HasLabs feeds both the list and its message; the message goes through
					// Util.ViewModelToViewConverterFunc, while the list takes the flag as it is.
					this.OneWayBind(ViewModel, vm => vm.HasLabs, view => view.LabsCollectionView.IsVisible)
						.DisposeWith(disposableRegistration);
					this.OneWayBind(ViewModel, vm => vm.HasLabs, view => view.LabsMessage.IsVisible, Util.ViewModelToViewConverterFunc)
						.DisposeWith(disposableRegistration);
					this.OneWayBind(ViewModel, vm => vm.LabsMessage, view => view.LabsMessage.Text)
						.DisposeWith(disposableRegistration);

					this.OneWayBind(ViewModel, vm => vm.VitalsItems, view => view.VitalsCollectionView.ItemsSource)
						.DisposeWith(disposableRegistration);
					this.OneWayBind(ViewModel, vm => vm.HasVitals, view => view.VitalsMessage.IsVisible, Util.ViewModelToViewConverterFunc)
						.DisposeWith(disposableRegistration);
					this.OneWayBind(ViewModel, vm => vm.HasVitals, view => view.VitalsCollectionView.IsVisible)
						.DisposeWith(disposableRegistration);
					this.OneWayBind(ViewModel, vm => vm.VitalsMessage, view => view.VitalsMessage.Text)
						.DisposeWith(disposableRegistration);

					this.OneWayBind(ViewModel, vm => vm.ProgressNotesItems, view => view.ProgressNotesGridView.ItemsSource)
						.DisposeWith(disposableRegistration);
					this.OneWayBind(ViewModel, vm => vm.HasProgressNotes, view => view.ProgressNotesGridView.IsVisible)
						.DisposeWith(disposableRegistration);
					this.OneWayBind(
							ViewModel,
							vm => vm.HasProgressNotes,
							view => view.ProgressNotesMessage.IsVisible,
							Util.ViewModelToViewConverterFunc)
						.DisposeWith(disposableRegistration);
					// A tap on a progress-note row runs ViewProgressNoteCommand.
					this.OneWayBind(ViewModel, vm => vm.ViewProgressNoteCommand, view => view.ProgressNotesGridView.ItemClickCommand)
						.DisposeWith(disposableRegistration);
					this.OneWayBind(ViewModel, vm => vm.ProgressNotesMessage, view => view.ProgressNotesMessage.Text)
						.DisposeWith(disposableRegistration);
				}
				);
			
		}
	}
}
