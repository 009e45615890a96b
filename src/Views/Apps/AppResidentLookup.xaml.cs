/*
 * Backs a resident search page by binding view-model state to named controls while the page is
 * active, and disposing every binding on deactivation. Results, loading, error, success and the
 * filter command flow one way into the view, while the search box text stays two-way with the
 * search term. Tapping a list row hands the row to the view model's select command.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using Microsoft.AppCenter.Crashes;

using Quavenor.ViewModels.Apps;

using ReactiveUI;
using ReactiveUI.XamForms;
using Quavenor.Helpers;
using Quavenor.Rest.Dto;
using Xamarin.Forms;

namespace Quavenor.Views.Apps
{
    public partial class AppResidentLookup : ReactiveContentPage<AppResidentLookupViewModel>
    {
        public AppResidentLookup()
        {
            InitializeComponent();

            // The tap handler reads the view model back through BindingContext, so it depends on
            // this assignment.
            BindingContext = ViewModel;

            this.WhenActivated(disposableRegistration =>
            {
                this.OneWayBind(ViewModel,
                    viewModel => viewModel.SearchResults,
                    view => view.SearchResultsListBox.ItemsSource)
                    .DisposeWith(disposableRegistration);

                this.Bind(ViewModel,
                    viewModel => viewModel.SearchTerm,
                    view => view.SearchTextBox.Text)
                    .DisposeWith(disposableRegistration);

                // IsDataLoaded passes through the shared converter function before it sets the
                // indicator's visibility.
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
                        vm => vm.LaunchFilterCommand,
                        view => view.FilterIcon.Command)
                    .DisposeWith(disposableRegistration);
            });
        }

        void SearchResultsListBox_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // A tapped item that is not a ResidentListDto becomes null and is still passed on.
            // Execute returns a cold observable, so the command runs only once Subscribe is
            // called.
            var item = e.Item as ResidentListDto;
            ((AppResidentLookupViewModel)BindingContext).SelectResidentCommand.Execute(item).Subscribe();
        }
    }
}
