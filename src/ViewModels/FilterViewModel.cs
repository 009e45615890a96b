/*
 * Backs a filter screen that receives a list of enabled filters and their current values on
 * forward navigation, lets the user edit facility, date range, note types and vital types, and
 * sends the chosen values back to the previous page on apply. Facilities arrive asynchronously
 * through a subscription made in the constructor before loading is started. Note and vital type
 * selection goes to a "MultiSelect" page, and the results return through OnNavigatedTo in Back
 * mode. A section is shown and returned only when both its filter name and its value parameter
 * came in.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using DynamicData;
using Quavenor.Helpers;
using Quavenor.Models;
using Quavenor.Rest.Dto;
using Quavenor.Services;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Exception = System.Exception;

namespace Quavenor.ViewModels
{
    public class FilterViewModel : NavigationViewModelBase
    {
        INavigationService NavigationService { get; }

        IFacilitiesService FacilitiesService { get; }

        IAppCenterService AppCenterService { get; }

        /// <summary>
        /// Each read of these expression-bodied properties builds a new command object.
        /// </summary>
        public DelegateCommand NavigateBackCommand => new DelegateCommand(OnNavigateBackCommandExecuted);

        public ICommand ApplyCommand => new Command(OnApplyCommandExecuted);

        public DelegateCommand<string> SwipeCommand => new DelegateCommand<string>(OnSwipeCommandExecuted);

        public ICommand SelectNoteTypesCommand => new Command(OnSelectNoteTypesCommandExecuted);

        public ICommand SelectVitalTypesCommand => new Command(OnSelectVitalTypesCommandExecuted);

        /// <summary>
        /// Assigned once by SetTapDateRangeCommand in the constructor, so unlike the commands above
        /// it keeps a single instance.
        /// </summary>
        public ICommand TapDateRangeCommand { get; set; }

        public ICommand RemoveKeywordCommand => new Command<string>(OnRemoveKeywordCommandExecuted);

        public ICommand RemoveVitalTypeCommand => new Command<string>(OnRemoveVitalTypeCommandExecuted);


        [Reactive] public string SelectedDateRange { get; private set; }

        [Reactive] public List<FacilityDto> Facilities { get; set; }

        [Reactive] public List<string> FacilitiesString { get; set; }

        [Reactive] public string SelectedFacility { get; set; }

        /// <summary>
        /// Produced by the ToPropertyEx pipeline in SetUpObservables.
        /// </summary>
        [ObservableAsProperty] public bool IsFacilityLoaded { get; }

        [Reactive] public bool ShowAllNoteTypes { get; set; }

        [Reactive] public bool ShowAllVitalTypes { get; set; }

        [Reactive] public bool ShowFacilityPicker { get; set; }

        [Reactive] public bool ShowDateRange { get; set; }

        [Reactive] public bool ShowNoteTypes { get; set; }

        [Reactive] public bool ShowVitalTypes { get; set; }

        [Reactive] public ObservableCollection<MultiSelectItem> NoteTypesList { get; set; }

        [Reactive] public ObservableCollection<MultiSelectItem> VitalTypesList { get; set; }

        [Reactive] public ObservableCollection<string> FilterItems { get; set; }

        [Reactive] public ObservableCollection<DateRangeItem> DateRanges { get; set; }

        public FilterViewModel(INavigationService navigationService, IFacilitiesService facilitiesService, IAppCenterService appCenterService)
        {
            DateRanges = new ObservableCollection<DateRangeItem>();

            FacilitiesService = facilitiesService;
            AppCenterService = appCenterService;
            NavigationService = navigationService;

            // The facility subscription and the observables are set up before LoadFacilities runs,
            // so a value emitted by loading reaches this view model even if the service's
            // observable does not replay earlier values.
            SubscribeToFacilitiesList();
            SetTapDateRangeCommand();

            SetUpObservables();

            // A synchronous failure while loading is only logged, and construction continues with
            // no facilities.
            try
            {
                FacilitiesService.LoadFacilities();
            }
            catch (Exception ex)
            {
                AppCenterService.TrackError(ex, new Dictionary<string, string> { { "Message", "Unable to load facilities" } });
            }
        }

        void SetUpObservables()
        {
            // While IsFacilityLoaded is false, each SelectedFacility value maps to whether it is
            // non-null. Once it becomes true, the Where drops later values, so it stays true. For
            // example, null gives false, "X" gives true, and a later null is ignored.
            this.WhenAnyValue(vm => vm.SelectedFacility)
                .Where(x => !IsFacilityLoaded)
                .Select(x => x != null)
                .ToPropertyEx(this, vm => vm.IsFacilityLoaded);

            
            this.WhenAnyValue(vm => vm.SelectedDateRange)
                .Do(selectedDateRange => { })
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe();
            
            // ShowAllNoteTypes is true when no item is unchecked, and also for an empty list. For
            // example, A checked and B unchecked gives false. Only a new NoteTypesList triggers
            // this, not an IsChecked change inside an item, which is why the remove handlers
            // rebuild the collection.
            this.WhenAnyValue(vm => vm.NoteTypesList)
                .Where(x => x != null)
                .Select(x => x.Where(item => !item.IsChecked).ToList().Count == 0)
                .Do(x => ShowAllNoteTypes = x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe();
            
            // Same rule as for note types: true only when every vital type item is checked,
            // recomputed only when the collection is replaced.
            this.WhenAnyValue(vm => vm.VitalTypesList)
                .Where(x => x != null)
                .Select(x => x.Where(item => !item.IsChecked).ToList().Count == 0)
                .Do(x => ShowAllVitalTypes = x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe();
        }

        /// <summary>
        /// Sends a snapshot array under this key. OnNavigatedTo reads the same key back in Back
        /// mode.
        /// </summary>
        async void OnSelectNoteTypesCommandExecuted()
        {
            await NavigationService.NavigateAsync("MultiSelect", new NavigationParameters
            {
                {
                    "MultiSelectListNoteTypes", NoteTypesList.ToArray()
                }
            }, true);
        }

        async void OnSelectVitalTypesCommandExecuted()
        {
            await NavigationService.NavigateAsync("MultiSelect", new NavigationParameters
            {
                {
                    "MultiSelectListVitalTypes", VitalTypesList.ToArray()
                }
            }, true);
        }

        /// <summary>
        /// Only the shown sections are returned, under the same keys that OnNavigatedTo reads in
        /// New mode. DateRanges is passed as the collection itself, while the type lists are passed
        /// as arrays.
        /// </summary>
        async void OnApplyCommandExecuted()
        {
            var navigationParameters = new NavigationParameters();

            if (ShowFacilityPicker)
                navigationParameters.Add("SelectedFacility", SelectedFacility);

            if (ShowDateRange)
                navigationParameters.Add("DateRangeList", DateRanges);

            if (ShowNoteTypes)
                navigationParameters.Add("NoteTypesList", NoteTypesList.ToArray());

            if (ShowVitalTypes)
                navigationParameters.Add("VitalTypesList", VitalTypesList.ToArray());

            await NavigationService.GoBackAsync(navigationParameters, true);
        }

        /// <summary>
        /// Returns early when one or no items are checked, so the last checked type cannot be
        /// removed. Otherwise it builds new items and unchecks those whose Text matches. For
        /// example, with A and B checked, removing "A" leaves A unchecked and B checked. The
        /// reassignment triggers the ShowAllNoteTypes recomputation.
        /// </summary>
        void OnRemoveKeywordCommandExecuted(string noteType)
        {
            if (NoteTypesList.Count(x => x.IsChecked) <= 1) return;

            NoteTypesList = new ObservableCollection<MultiSelectItem>(
                NoteTypesList.Select(x => new MultiSelectItem(x.Text, x.Text != noteType && x.IsChecked)).ToList());
        }

        /// <summary>
        /// Same rule as for keywords: at least one vital type stays checked, and items are rebuilt
        /// rather than edited so the ShowAllVitalTypes pipeline reruns.
        /// </summary>
        void OnRemoveVitalTypeCommandExecuted(string vitalType)
        {
            if (VitalTypesList.Count(x => x.IsChecked) <= 1) return;

            VitalTypesList = new ObservableCollection<MultiSelectItem>(
                VitalTypesList.Select(x => new MultiSelectItem(x.Text, x.Text != vitalType && x.IsChecked)).ToList());
        }

        void SetTapDateRangeCommand()
        {
            // Marks the tapped name as selected and every other item as unselected by rebuilding
            // each item. A Days value of zero uses the constructor taking start and end dates, and
            // any other value uses the day-count constructor.
            TapDateRangeCommand = ReactiveCommand.Create<string>(filterItem =>
            {
                SelectedDateRange = filterItem;
                var newItems = new ObservableCollection<DateRangeItem>();
                foreach (var dateRange in DateRanges)
                    newItems.Add(dateRange.Days == 0
                        ? new DateRangeItem(dateRange.Name, dateRange.Name == filterItem, dateRange.StartDate,
                            dateRange.EndDate)
                        : new DateRangeItem(dateRange.Name, dateRange.Name == filterItem, dateRange.Days));

                // newItems must be built before Clear, since the loop reads DateRanges. Clearing
                // and refilling keeps the same collection instance rather than replacing the
                // property.
                DateRanges.Clear();
                DateRanges.AddRange(newItems);
            });
        }

        void SubscribeToFacilitiesList()
        {
            // Null emissions are skipped, and updates are applied on the UI thread.
            // FacilitiesString keeps the names in the same order as Facilities. SelectedFacility
            // holds one of these names, not a FacilityDto.
            FacilitiesService.GetFacilities()
                .Where(x => x != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(facilities =>
                {
                    Facilities = facilities;
                    FacilitiesString = facilities.Select(x => x.FacName).ToList();
                },
                ex =>
                {
                    // Errors from the facility stream are only logged, and the subscription ends
                    // after an error.
                    AppCenterService.TrackError(ex,
                        new Dictionary<string, string> { { "Message", "Error in subscription of GetFacilities" } });
                });
        }

        async void OnNavigateBackCommandExecuted()
        {
            await NavigationService.GoBackAsync();
        }

        async void OnSwipeCommandExecuted(string direction)
        {
            // Any direction other than "Down" is ignored.
            if (direction == "Down") await NavigationService.GoBackAsync();
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            var navigationMode = parameters.GetNavigationMode();
            switch (navigationMode)
            {
                case NavigationMode.Back:
                    // Returning from MultiSelect replaces the list with the returned items, minus
                    // any entry whose Text is "All".
                    if (parameters.ContainsKey("MultiSelectListNoteTypes"))
                    {
                        var noteTypes = new List<MultiSelectItem>(parameters["MultiSelectListNoteTypes"] as MultiSelectItem[])
                            .Where(x => x.Text != "All");

                        NoteTypesList = new ObservableCollection<MultiSelectItem>(noteTypes);
                    }

                    if (parameters.ContainsKey("MultiSelectListVitalTypes"))
                    {
                        var vitalTypes = new List<MultiSelectItem>(parameters["MultiSelectListVitalTypes"] as MultiSelectItem[])
                            .Where(x => x.Text != "All");

                        VitalTypesList = new ObservableCollection<MultiSelectItem>(vitalTypes);
                    }

                    break;
                case NavigationMode.New:
                    // Without a FilterList the screen shows a toast, starts navigating back, and
                    // stops setting up.
                    if (!parameters.ContainsKey("FilterList"))
                    {
                        Application.Current.MainPage.DisplayToastAsync("Error loading filter", 3000);
                        NavigationService.GoBackAsync(null, true);
                        return;
                    }

                    // Filter names are matched against Const.Filter values converted with
                    // ToString.
                    var filter = new List<string>(parameters["FilterList"] as string[]);

                    FilterItems = new ObservableCollection<string>(filter);

                    // Each section needs both its filter name and its value parameter. Otherwise
                    // its Show flag stays false, and OnApplyCommandExecuted does not return that
                    // value.
                    if (FilterItems.Contains(Const.Filter.Facility.ToString()) &&
                        parameters.ContainsKey("SelectedFacility"))
                    {
                        var selectedFacility =
                            parameters["SelectedFacility"] as FacilityDto;
                        SelectedFacility = selectedFacility.FacName;
                        ShowFacilityPicker = true;
                    }

                    if (FilterItems.Contains(Const.Filter.DateRange.ToString()) &&
                        parameters.ContainsKey("DateRangeList"))
                    {
                        var dateRange =
                            parameters["DateRangeList"] as ObservableCollection<DateRangeItem>;
                        // Copies the incoming items into a new collection, so the Clear and
                        // AddRange in TapDateRangeCommand do not change the caller's collection.
                        DateRanges = new ObservableCollection<DateRangeItem>(dateRange);
                        ShowDateRange = true;
                    }

                    if (FilterItems.Contains(Const.Filter.NoteType.ToString()) &&
                        parameters.ContainsKey("NoteTypesList"))
                    {
                        var noteTypes = parameters["NoteTypesList"] as IEnumerable<MultiSelectItem>;
                        NoteTypesList =  new ObservableCollection<MultiSelectItem>(noteTypes);
                        ShowNoteTypes = true;
                    }

                    if (FilterItems.Contains(Const.Filter.VitalType.ToString()) &&
                        parameters.ContainsKey("VitalTypesList"))
                    {
                        var vitalTypes = parameters["VitalTypesList"] as IEnumerable<MultiSelectItem>;
                        VitalTypesList =  new ObservableCollection<MultiSelectItem>(vitalTypes);
                        ShowVitalTypes = true;
                    }

                    break;
                default:
                    // Any navigation mode other than Back or New throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
