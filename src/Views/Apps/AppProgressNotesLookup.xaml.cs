/*
 * Connects a progress-note lookup page to its ReactiveUI view model. When the page activates, it
 * binds the autocomplete's text, selected item and data source, and the command on the filter
 * icon. It also ties view model flags to whether the results list, labels, keyword panel, activity
 * indicator, error layout and scroll view are visible. Every binding is registered for disposal
 * when the page deactivates. Two event handlers pass user actions on to view model commands: one
 * for tapping a result and one for finishing input in the autocomplete.
 */
using Quavenor.Rest.Dto;
using Quavenor.ViewModels.Apps;
using ReactiveUI;
using ReactiveUI.XamForms;
using System;
using System.Reactive.Disposables;
using Quavenor.Helpers;
using Quavenor.ViewModels;
using Syncfusion.SfAutoComplete.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SfAutoComplete = Syncfusion.SfAutoComplete.XForms.SfAutoComplete;

namespace Quavenor.Views.Apps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppProgressNotesLookup : ReactiveContentPage<AppProgressNotesLookupViewModel>
    {
        public AppProgressNotesLookup()
		{
            // Creates the named XAML controls that the activation bindings and both handlers refer
            // to.
            InitializeComponent();
            
            //Initialize page data context
            BindingContext = ViewModel;

            this.WhenActivated(disposableRegistration =>
            {
                //Add UI bindings:
                this.OneWayBind(ViewModel,
                        vm => vm.SearchResults,
                        v => v.SearchResultsListBox.ItemsSource)
                    .DisposeWith(disposableRegistration);
                
                this.OneWayBind(ViewModel,
                        viewModel => viewModel.ShowList,
                        view => view.SearchResultsListBox.IsVisible)
                    .DisposeWith(disposableRegistration);
                
                // ShowList drives both the list and this label, but the label's value passes
                // through Util.ViewModelToViewConverterFunc, so its visibility is whatever that
                // converter returns for the flag.
                this.OneWayBind(ViewModel,
                        viewModel => viewModel.ShowList,
                        view => view.NoResultsLabel.IsVisible,
                        Util.ViewModelToViewConverterFunc)
                    .DisposeWith(disposableRegistration);
                
                // A two-way binding: typing updates SearchTerm, and changes to SearchTerm in the
                // view model replace the box's text.
                this.Bind(ViewModel, 
                        viewModel => viewModel.SearchTerm, 
                        view => view.AutoComplete.Text)
                    .DisposeWith(disposableRegistration);
                
                // Also two-way, so choosing a suggestion sets SelectedKeyword, and setting
                // SelectedKeyword in code changes the selection shown.
                this.Bind(ViewModel,
                        viewModel => viewModel.SelectedKeyword,
                        view => view.AutoComplete.SelectedItem)
                    .DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel,
                        viewModel => viewModel.PredefinedKeywordList,
                        view => view.AutoComplete.DataSource)
                    .DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel,
                        viewModel => viewModel.ShowSelectedKeywords,
                        view => view.SearchResultsMessageLabel.IsVisible,
                        Util.ViewModelToViewConverterFunc)
                    .DisposeWith(disposableRegistration);
                
                this.OneWayBind(ViewModel,
                        viewModel => viewModel.ShowSelectedKeywords,
                        view => view.KeywordsWrapPanel.IsVisible)
                    .DisposeWith(disposableRegistration);
                
                // The activity indicator follows IsDataLoaded only through the converter, not as
                // the raw flag.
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
        
        private void SearchResultsListBox_OnItemTapped(Object sender, ItemTappedEventArgs e)
        {
            // The as-cast yields null for any tapped item that is not a ProgressNoteDto, and that
            // null is still passed to the command.
            var progressNote = e.Item as ProgressNoteDto;
            ((AppProgressNotesLookupViewModel)BindingContext).SelectProgressNoteCommand.Execute(progressNote).Subscribe();
        }
        
        /// <summary>
        /// Runs the search with a null parameter, so the typed text reaches the view model only
        /// through the SearchTerm binding.
        /// </summary>
        private void AutoComplete_OnCompleted(object sender, EventArgs e)
        {
            ((AppProgressNotesLookupViewModel)BindingContext).SearchCommand.Execute(null);
        }
    }
}
