/*
 * A view model for a discharges report: it asks the census service to load discharges for the
 * chosen date range, then narrows the loaded rows to the selected facility. The census service's
 * loader flag, error text and item stream feed IsDataLoaded, Error and DischargesByResidentList,
 * and each new item list is filtered into DischargesByResidentSelectedList, which drives
 * NoResults. The selected facility is shared with FacilitiesService both ways: the service's
 * facility is copied in, and each non-null local change is written back. A new navigation starts a
 * load, while coming back from the Filter page either reloads (date range changed) or only
 * refilters (facility changed).
 */
using Quavenor.Helpers;
using Quavenor.Models;
using Quavenor.Rest.Dto;
using Quavenor.Services;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Quavenor.ViewModels.Reports
{
    public class ReportDischargesViewModel : NavigationViewModelBase
    {
        #region Properties
        private INavigationService NavigationService { get; }

        private IFacilitiesService FacilitiesService { get; }

        private ICensusService CensusService { get; }

        private IAppCenterService AppCenterService { get; }

        [Reactive]
        public bool Error { get; private set; }

        [ObservableAsProperty]
        public bool Success { get; }

        [Reactive]
        public bool IsDataLoaded { get; set; }

        [ObservableAsProperty]
        public bool NoResults { get; }

        /// <summary>
        /// Private but reactive, so the first observable in SetUpObservables can push every
        /// non-null assignment back to FacilitiesService.
        /// </summary>
        [Reactive]
        private FacilityDto SelectedFacility { get; set; }

        [Reactive]
        public ObservableCollection<DateRangeItem> DateRanges { get; set; }

        public DelegateCommand LaunchFilterCommand => new DelegateCommand(OnLaunchFilterCommandExecuted);

        public ICommand RetryCommand { get; }

        [ObservableAsProperty]
        public string SelectedDateRangeValue { get; }

        [Reactive]
        public ObservableCollection<DischargesByResidentDto> DischargesByResidentList { get; set; }

        [Reactive]
        public ObservableCollection<DischargesByResidentDto> DischargesByResidentSelectedList { get; set; }
        #endregion

        #region Constructor
        public ReportDischargesViewModel(INavigationService navigationService, IAppCenterService appCenterService, ICensusService censusService, IFacilitiesService facilitiesService)
        {
            NavigationService = navigationService;
            FacilitiesService = facilitiesService;
            CensusService = censusService;
            AppCenterService = appCenterService;
            
            RetryCommand = new Command(ExecuteRefreshCommand);

            // Exactly one item starts selected, because SubscribeToLoadData,
            // SelectedDateRangeValue and GetParams all call First(IsSelected), which throws when
            // nothing is selected.
            DateRanges = new ObservableCollection<DateRangeItem>
            {
                new DateRangeItem("Today", false),
                new DateRangeItem("Yesterday", false),
                new DateRangeItem("This Week", true),
                new DateRangeItem("Last Week", false),
                new DateRangeItem("This Month", false),
                new DateRangeItem("Last Month", false),
            };

            DischargesByResidentSelectedList = new ObservableCollection<DischargesByResidentDto>();

            SubscribeToSelectedFacility();
            SetUpObservables();
        }
        #endregion

        #region Commands
        /// <summary>
        /// Clears the filtered list on the calling thread, not through ClearSelectedItems, then
        /// reloads for whichever range is currently selected.
        /// </summary>
        private void ExecuteRefreshCommand()
        {
            Error = false;
            IsDataLoaded = false;
            DischargesByResidentSelectedList.Clear();
            SubscribeToLoadData();
        }

        private async void OnLaunchFilterCommandExecuted()
        {
            // The DateRanges collection itself is passed; GetParams later reads the facility back
            // as a name string, not as a FacilityDto.
            await NavigationService.NavigateAsync(
                "Filter",
                new NavigationParameters {
                    { "FilterList", new[] { Const.Filter.Facility.ToString(), Const.Filter.DateRange.ToString() } },
                    { "SelectedFacility", SelectedFacility },
                    { "DateRangeList", DateRanges }
                },
                true,
                true);
        }
        #endregion

        #region Private Methods
        private void ClearItems()
        {
            DischargesByResidentList?.Clear();
        }

        private void ClearSelectedItems()
        {
            // Queued on the main thread, so in SelectDataFromSelectedFacility this clear runs
            // before the filtering work queued right after it.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DischargesByResidentSelectedList?.Clear();
            });
        }
        #endregion

        #region Subscriptions
        private void SubscribeToLoadData()
        {
            ClearItems();

            // Only the selected item's StartDate and EndDate are sent; the results arrive later
            // through the DischargesByResidentItems subscription.
            DateRangeItem selectedDate = DateRanges.First(x => x.IsSelected);
            CensusService.LoadDischargesByResidents(selectedDate.StartDate, selectedDate.EndDate);
        }
        #endregion

        #region Observables
        private void SetUpObservables()
        {
            this.WhenAnyValue(vm => vm.SelectedFacility)
                .Where(x => x != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => FacilitiesService.SetSelectedFacility(x))
                .Subscribe();

            // The loader value is inverted, so IsDataLoaded is false whenever the loader emits
            // true and true when it emits false.
            this.WhenAnyObservable(vm => vm.CensusService.DischargesByResidentLoader)
                .Select(censusDischargesLoader => !censusDischargesLoader)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => 
                {
                    IsDataLoaded = x;
                })
                .Subscribe();

            // Any non-empty error text sets Error; a null or empty string clears it.
            this.WhenAnyObservable(vm => vm.CensusService.DischargesByResidentError)
                .Select(censusDischargesError => !string.IsNullOrEmpty(censusDischargesError))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => Error = x)
                .Subscribe();

            // The Do step runs before ObserveOn, so the list replacement and refilter are posted
            // with MainThread instead. The list is replaced rather than cleared, so bindings see a
            // new instance.
            this.WhenAnyObservable(vm => vm.CensusService.DischargesByResidentItems)
                .Where(x => x != null)
                .Do(x =>
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        DischargesByResidentList = new ObservableCollection<DischargesByResidentDto>(x);
                        SelectDataFromSelectedFacility();
                    });
                })
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe();

            // Recomputed only when the DateRanges reference is replaced, as GetParams does, not
            // when IsSelected flags change inside the same collection.
            this.WhenAnyValue(vm => vm.DateRanges)
                .Select(dateRanges => dateRanges.First(x => x.IsSelected).Name)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm => vm.SelectedDateRangeValue);

            // For example, loaded true and error false gives Success true; if Error then becomes
            // true, Success drops to false.
            this.WhenAnyValue(vm => vm.IsDataLoaded, vm => vm.Error, (isDataLoaded, error) => isDataLoaded && !error)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm => vm.Success);

            // Tracks the collection reference, so NoResults changes when a new list is assigned
            // but not when the same list is cleared, as ExecuteRefreshCommand does.
            this.WhenAnyValue(vm => vm.DischargesByResidentSelectedList)
                .Select(x => x.Count <= 0)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm => vm.NoResults);

            // Each time Error becomes true the full list is emptied; the facility-filtered list
            // keeps its rows.
            this.WhenAnyValue(vm => vm.Error)
                .Where(x => x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x =>
                {
                    ClearItems();
                })
                .Subscribe();
        }
        #endregion

        /// <summary>
        /// A null or empty full list counts as an error and is logged with the facility name, so
        /// SelectedFacility must already be set. Otherwise rows are kept by matching EntityId; for
        /// example, rows with EntityIds 5, 5 and 7 and a facility DW_EntityID of 5 leave two rows,
        /// and Error is reset to false.
        /// </summary>
        private void SelectDataFromSelectedFacility()
        {
            ClearSelectedItems();

            MainThread.BeginInvokeOnMainThread(
                () =>
                {
                    if (DischargesByResidentList == null || DischargesByResidentList.Count == 0)
                    {
                        Error = true;
                        AppCenterService.TrackError(new Exception("Error getting Discharges data"), new Dictionary<string, string> { { "Message", $"No Discharges info for facility {SelectedFacility.FacName}" } });
                        return;
                    }
                    
                    IEnumerable<DischargesByResidentDto> facilityDischarges = DischargesByResidentList.Where(discharge => discharge.EntityId == SelectedFacility.DW_EntityID);

                    DischargesByResidentSelectedList = new ObservableCollection<DischargesByResidentDto>(facilityDischarges);

                    Error = false;
                });
        }

        /// <summary>
        /// Null emissions and a facility equal by == to the current one are ignored, so the
        /// write-back in SetUpObservables is not re-triggered. A stream error sets Error and logs
        /// it; completion does nothing.
        /// </summary>
        private void SubscribeToSelectedFacility()
        {
            FacilitiesService.GetSelectedFacility()
                            .Subscribe(
                                facility =>
                                {
                                    if (facility == null)
                                    {
                                        return;
                                    }

                                    if (facility == SelectedFacility)
                                    {
                                        return;
                                    }

                                    SelectedFacility = facility;
                                },
                                ex =>
                                {
                                    Error = true;
                                    AppCenterService.TrackError(ex,
                                       new Dictionary<string, string>
                                        {
                                            { "Message", "Error in subscription of GetSelectedFacility" }
                                        });
                                },
                                () =>
                                {
                                });
        }

        #region Overrides
        /// <summary>
        /// Back means returning from the Filter page, so the results are read; New starts the first
        /// load and logs the screen view; any other mode throws.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            switch (parameters.GetNavigationMode())
            {
                case NavigationMode.Back:
                    GetParams(parameters);
                    break;
                case NavigationMode.New:
                    SubscribeToLoadData();
                    AppCenterService.TrackEvent("Report - Discharges Screen");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Either parameter may be absent, and then that part counts as unchanged.
        /// </summary>
        private void GetParams(Prism.Common.IParameters parameters)
        {
            var facilityChanged = false;
            var dateRangeChanged = false;

            if (parameters.ContainsKey("SelectedFacility"))
            {
                FacilityDto previousFacility = SelectedFacility;
                // The facility comes back as a name and is looked up by FacName in the service's
                // current facility list; the comparison below needs both the previous and the
                // found facility to be non-null.
                FacilityDto newFacility = FacilitiesService.GetFacilities().Value.Find(x => x.FacName == (string)parameters["SelectedFacility"]);

                // Facilities are compared by DW_EntityID, so picking the same facility again does
                // not count as a change.
                facilityChanged = previousFacility.DW_EntityID != newFacility.DW_EntityID;

                SelectedFacility = newFacility;
            }

            if (parameters.ContainsKey("DateRangeList"))
            {
                ObservableCollection<DateRangeItem> newDateRanges = (ObservableCollection<DateRangeItem>)parameters["DateRangeList"];
                string newDateRange = newDateRanges.First(x => x.IsSelected).Name;
                string currentDateRange = DateRanges.First(x => x.IsSelected).Name;

                // Ranges are compared by the selected item's Name, not by collection identity.
                dateRangeChanged = newDateRange != currentDateRange;

                DateRanges = newDateRanges;
            }

            // A single filter event is logged when either value changes, using the values now in
            // effect.
            if (dateRangeChanged || facilityChanged)
            {
                AppCenterService.TrackEvent("Report - Discharges Screen - Filter Discharges", new Dictionary<string, string> { { "Facility", SelectedFacility.FacName }, { "DateRange", DateRanges.First(x => x.IsSelected).Name } });
            }

            // A date change triggers a full reload, which refilters for the new facility once
            // items arrive. A facility-only change refilters the rows already loaded without a new
            // request.
            if (dateRangeChanged)
            {
                SubscribeToLoadData();
            }
            else if (facilityChanged)
            {
                SelectDataFromSelectedFacility();
            }
        }
        #endregion
    }
}
