/*
 * Drives a hospital-transfers report screen: it asks the census service to load transfers for the
 * chosen date range, reacts to that service's loading, error and item streams, and narrows the
 * loaded rows to the selected facility for display. The selected facility is kept in step with the
 * facilities service in both directions. Returning from the filter screen reapplies filters: a
 * changed date range triggers a new load, while a facility-only change just refilters the rows
 * already loaded. Success and NoResults are derived reactively from the loading flag, the error
 * flag and the filtered list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Quavenor.Helpers;
using Quavenor.Models;
using Quavenor.Rest.Dto;
using Quavenor.Services;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Quavenor.ViewModels.Reports
{
    public class ReportHospitalTransfersViewModel : NavigationViewModelBase
    {
        /// <summary>
        /// Set from the service's error stream, by the facility filter step, and by a failing
        /// facility subscription; whenever it becomes true, the last subscription in
        /// SetUpObservables clears the loaded rows.
        /// </summary>
        [Reactive] public bool Error { get; private set; }
        [ObservableAsProperty] public bool Success { get; }

        private INavigationService NavigationService { get; }
        private IFacilitiesService FacilitiesService { get; }
        private IAppCenterService AppCenterService { get; }

        [Reactive] public bool IsDataLoaded { get; set; }
        [ObservableAsProperty] public bool NoResults { get; }

        [Reactive] private FacilityDto SelectedFacility { get; set; }
        [Reactive] public ObservableCollection<DateRangeItem> DateRanges { get; set; }
        public DelegateCommand LaunchFilterCommand => new DelegateCommand(OnLaunchFilterCommandExecuted);
        [ObservableAsProperty] public string SelectedDateRangeValue { get; }
        private ICensusService CensusService { get; }
        public ICommand RetryCommand { get; }
        [Reactive] public ObservableCollection<HospitalTransferDto> ResidentsHospitalTransfers { get; set; }
        [Reactive] public ObservableCollection<HospitalTransferDto> ResidentsHospitalTransfersSelectedList { get; set; }

        public ReportHospitalTransfersViewModel(INavigationService navigationService,
            IAppCenterService appCenterService, ICensusService censusService, IFacilitiesService facilitiesService)
        {
            ResidentsHospitalTransfers = new ObservableCollection<HospitalTransferDto>();
            ResidentsHospitalTransfersSelectedList = new ObservableCollection<HospitalTransferDto>();
            NavigationService = navigationService;
            FacilitiesService = facilitiesService;
            AppCenterService = appCenterService;
            CensusService = censusService;
            RetryCommand = new Command(ExecuteRefreshCommand);

            // The second argument marks the selected item, so "3 Days" is the default. Several
            // places call First(x => x.IsSelected), which throws if no item is selected, so this
            // list must always keep one selected entry.
            DateRanges = new ObservableCollection<DateRangeItem>
            {
                new DateRangeItem("24 Hours", false, 1),
                new DateRangeItem("3 Days", true, 3),
                new DateRangeItem("7 Days", false, 7)
            };
            
            // Mirrors the service's selected facility into SelectedFacility; SetUpObservables then
            // pushes local changes back to the service.
            SubscribeToSelectedFacility();
            SetUpObservables();
        }

        /// <summary>
        /// Resets both flags and the filtered list, then reloads using whichever date range is
        /// currently selected.
        /// </summary>
        private void ExecuteRefreshCommand()
        {
            Error = false;
            IsDataLoaded = false;
            ClearSelectedItems();
            SubscribeToLoadData();
        }

        /// <summary>
        /// Hands the current facility and the DateRanges collection itself to the filter page; the
        /// chosen values come back as parameters and are read in GetParams.
        /// </summary>
        private async void OnLaunchFilterCommandExecuted() => await NavigationService.NavigateAsync("Filter",
            new NavigationParameters
            {
                {"FilterList", new[] {Const.Filter.Facility.ToString(), Const.Filter.DateRange.ToString()}},
                {"SelectedFacility", SelectedFacility},
                {"DateRangeList", DateRanges}
            }, true);

        private void ClearItems() => ResidentsHospitalTransfers.Clear();

        /// <summary>
        /// The clear is queued on the main thread, so it runs after this method returns rather than
        /// immediately.
        /// </summary>
        private void ClearSelectedItems() =>
            MainThread.BeginInvokeOnMainThread(() => ResidentsHospitalTransfersSelectedList?.Clear());

        /// <summary>
        /// Results do not come back from this call; they arrive later through the
        /// HospitalTransfersItems subscription, which then refilters by facility.
        /// </summary>
        private void SubscribeToLoadData()
        {
            ClearItems();
            CensusService.LoadHospitalTransfers(DateRanges.First(x => x.IsSelected).StartDate,
                DateRanges.First(x => x.IsSelected).EndDate);
        }

        private void SetUpObservables()
        {
            // Null facilities are skipped, so clearing the local value never resets the service's
            // selection.
            this.WhenAnyValue(vm => vm.SelectedFacility)
                .Where(x => x != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => { FacilitiesService.SetSelectedFacility(x); })
                .Subscribe();

            // The loader value is true while a load is in progress, so IsDataLoaded is its
            // negation.
            this.WhenAnyObservable(vm => vm.CensusService.HospitalTransfersLoader)
                .Select(hospitalTransfersLoader => !hospitalTransfersLoader)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => IsDataLoaded = x)
                .Subscribe();

            // Any non-empty message counts as an error; a null or empty message clears the flag.
            this.WhenAnyObservable(vm => vm.CensusService.HospitalTransfersError)
                .Select(hospitalTransfersError => !string.IsNullOrEmpty(hospitalTransfersError))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => Error = x)
                .Subscribe();

            // Null results are dropped here. An empty load reaches the facility filter, which clears
            // the previous rows.
            this.WhenAnyObservable(vm => vm.CensusService.HospitalTransfersItems)
                .Where(x => x != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x =>
                {
                    // The whole collection is replaced rather than refilled, so bindings see a new
                    // ResidentsHospitalTransfers instance.
                    ResidentsHospitalTransfers = new ObservableCollection<HospitalTransferDto>(x);
                    SelectDataFromSelectedFacility();
                });

            this.WhenAnyValue(vm => vm.DateRanges)
                .Select(dateRanges => dateRanges.First(x => x.IsSelected).Name)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm => vm.SelectedDateRangeValue);

            // True only when loading has finished and no error is set; for example, loaded with an
            // error gives false.
            this.WhenAnyValue(vm => vm.IsDataLoaded, vm => vm.Error, (isDataLoaded, error) => isDataLoaded && !error)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm => vm.Success);

            // This watches the list reference, not its contents, so NoResults changes only when
            // the list is replaced, not when ClearSelectedItems empties it.
            this.WhenAnyValue(vm => vm.ResidentsHospitalTransfersSelectedList)
                .Select(x => x.Count <= 0)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm => vm.NoResults);

            this.WhenAnyValue(vm => vm.Error)
                .Where(x => x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => ClearItems())
                .Subscribe();
        }

        /// <summary>
        /// Builds the visible list from the cached rows for the selected facility.
        /// </summary>
        private void SelectDataFromSelectedFacility()
        {
            ClearSelectedItems();

            Device.BeginInvokeOnMainThread(() =>
            {
                // A null or empty cache is treated as an error. For example, a load that returns
                // zero transfers for the range sets Error, logs the facility name, and the Error
                // subscription then clears the rows.
                if (ResidentsHospitalTransfers != null && ResidentsHospitalTransfers.Count != 0)
                {
                    // Rows match when their EntityId equals the facility's DW_EntityID;
                    // SelectedFacility must be non-null here.
                    var facilityTransfers = ResidentsHospitalTransfers.Where(transfer => transfer.EntityId == SelectedFacility.DW_EntityID);
                    ResidentsHospitalTransfersSelectedList = new ObservableCollection<HospitalTransferDto>(facilityTransfers);
                }
                else
                {
                    Error = true;
                    AppCenterService.TrackError(new Exception("Error getting Admissions data"),
                        new Dictionary<string, string>
                        {
                            {"Message", "No Admissions info for facility " + SelectedFacility.FacName}
                        });

                    return;
                }

                // Reached whenever the cache had rows, even if none belong to this facility; in
                // that case the new list is empty and NoResults becomes true.
                Error = false;
            });
        }

        private void SubscribeToSelectedFacility() =>
            FacilitiesService.GetSelectedFacility().Subscribe(facility =>
                {
                    if (facility == null) return;
                    // Skipping an unchanged facility avoids raising SelectedFacility again, which
                    // would push the same value back to the service.
                    if (facility == SelectedFacility) return;
                    SelectedFacility = facility;
                },
                ex =>
                {
                    Error = true;
                    AppCenterService.TrackError(ex,
                        new Dictionary<string, string> {{"Message", "Error in subscription of GetSelectedFacility"}});
                },
                () => { });

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Back means returning from the filter page, so the filters are reapplied; New is the
            // first visit, which loads data and records the screen event. Any other mode throws.
            switch (parameters.GetNavigationMode())
            {
                case NavigationMode.Back:
                    GetParams(parameters);
                    break;
                case NavigationMode.New:
                    SubscribeToLoadData();
                    AppCenterService.TrackEvent("Tabs - Report - Hospital Transfers Screen");
                    break;
                default: throw new ArgumentOutOfRangeException();
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Assumes a facility is already selected and that the returned name matches a FacName from
        /// GetFacilities; otherwise reading DW_EntityID on either value throws.
        /// </summary>
        private void GetParams(IParameters parameters)
        {
            var isFacilityFilterChanged = false;
            var isDateRangeFilterChanged = false;

            if (parameters.ContainsKey("SelectedFacility"))
            {
                var previousFacility = SelectedFacility;
                var newFacility =
                    FacilitiesService.GetFacilities().Value.Find(x => x.FacName == (string) parameters["SelectedFacility"]);
                // Facilities are compared by DW_EntityID, not by name or reference.
                isFacilityFilterChanged = previousFacility.DW_EntityID != newFacility.DW_EntityID;
                SelectedFacility = newFacility;
            }

            if (parameters.ContainsKey("DateRangeList"))
            {
                var dateRangeList = (ObservableCollection<DateRangeItem>) parameters["DateRangeList"];

                var newDateRange = dateRangeList.First(x => x.IsSelected).Name;
                var previousDateRange = DateRanges.First(x => x.IsSelected).Name;
                // Date ranges are compared by the name of their selected item, so picking the same
                // range again counts as no change.
                isDateRangeFilterChanged = newDateRange != previousDateRange;
                DateRanges = dateRangeList;
            }

            if (isDateRangeFilterChanged || isFacilityFilterChanged)
            {
                AppCenterService.TrackEvent("Report - Hospital Transfers Screen - Filter",
                    new Dictionary<string, string>
                    {
                        {"Facility", SelectedFacility.FacName},
                        {"DateRange", DateRanges.First(x => x.IsSelected).Name}
                    });
            }

            // A date range change reloads everything, and the load's results are refiltered by the
            // current facility, so this also covers a facility change made at the same time. A
            // facility-only change just refilters the cached rows without a new request.
            if (isDateRangeFilterChanged)
            {
                SubscribeToLoadData();
            }
            else if (isFacilityFilterChanged)
            {
                // Select the data to show from the selected facility
                SelectDataFromSelectedFacility();
            }
        }
    }
}
