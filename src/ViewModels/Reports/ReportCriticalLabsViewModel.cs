/*
 * Drives a critical-labs report screen: it asks ClinicalService to load labs for the selected date
 * range, then watches that service's loading, error and item streams. Arriving items become the
 * full list, which is filtered by the selected facility's entity id into the list the view shows.
 * The facility comes from FacilitiesService, and each non-null change is written back to it. The
 * filter page opened by LaunchFilterCommand returns a facility name and date ranges on back
 * navigation. A date change there reloads the data, while a change of facility alone re-filters
 * the list already loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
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
using System.Reactive.Linq;

namespace Quavenor.ViewModels.Reports
{
    public class ReportCriticalLabsViewModel : NavigationViewModelBase
    {
        #region Properties

        private INavigationService NavigationService { get; }
        private IFacilitiesService FacilitiesService { get; }
        private IAppCenterService AppCenterService { get; }
        private IClinicalService ClinicalService { get; }

        /// <summary>
        /// Set true by the service's error stream, by an empty or null load result, or by a failure
        /// in the facility subscription; becoming true also clears the full list (see
        /// SetUpObservables).
        /// </summary>
        [Reactive]
        public bool Error { get; private set; }

        /// <summary>
        /// True only while IsDataLoaded is true and Error is false.
        /// </summary>
        [ObservableAsProperty]
        public bool Success { get; }

        [Reactive]
        public bool IsDataLoaded { get; set; }

        /// <summary>
        /// Computed from the Count of the selected list when that property is assigned; clearing
        /// the collection in place does not re-evaluate it.
        /// </summary>
        [ObservableAsProperty]
        public bool NoResults { get; }

        /// <summary>
        /// Pushed to FacilitiesService whenever it changes to a non-null value.
        /// </summary>
        [Reactive]
        private FacilityDto SelectedFacility { get; set; }

        /// <summary>
        /// Every lookup uses First(x =&gt; x.IsSelected), so at least one item must be selected or
        /// First throws.
        /// </summary>
        [Reactive]
        public ObservableCollection<DateRangeItem> DateRanges { get; set; }

        /// <summary>
        /// The getter builds a new DelegateCommand on each read.
        /// </summary>
        public DelegateCommand LaunchFilterCommand => new DelegateCommand(OnLaunchFilterCommandExecuted);

        public ICommand RetryCommand { get; }

        [ObservableAsProperty]
        public string SelectedDateRangeValue { get; }

        [Reactive]
        public ObservableCollection<CriticalLabsDto> ResidentsCriticalLabsList { get; set; }

        /// <summary>
        /// Subset of ResidentsCriticalLabsList whose EntityId matches the selected facility's
        /// DW_EntityID.
        /// </summary>
        [Reactive]
        public ObservableCollection<CriticalLabsDto> ResidentsCriticalLabsSelectedList { get; set; }

        #endregion

        #region Constructor

        public ReportCriticalLabsViewModel(INavigationService navigationService, IAppCenterService appCenterService,
            IClinicalService clinicalService, IFacilitiesService facilitiesService)
        {
            ResidentsCriticalLabsList = new ObservableCollection<CriticalLabsDto>();
            ResidentsCriticalLabsSelectedList = new ObservableCollection<CriticalLabsDto>();
            NavigationService = navigationService;
            FacilitiesService = facilitiesService;
            AppCenterService = appCenterService;
            ClinicalService = clinicalService;
            RetryCommand = new Command(ExecuteRefreshCommand);

            // "7 Days" is the one range selected at start.
            DateRanges = new ObservableCollection<DateRangeItem>
            {
                new DateRangeItem("24 Hours", false, 1),
                new DateRangeItem("3 Days", false, 3),
                new DateRangeItem("7 Days", true, 7)
            };

            // WhenAnyValue emits the current value when subscribed, so a facility set here is
            // still pushed back once SetUpObservables runs.
            SubscribeToSelectedFacility();
            SetUpObservables();
        }

        /// <summary>
        /// Resets both flags and empties the shown list before reloading, so the view leaves its
        /// error state right away.
        /// </summary>
        private void ExecuteRefreshCommand()
        {
            Error = false;
            IsDataLoaded = false;
            ResidentsCriticalLabsSelectedList.Clear();
            SubscribeToLoadData();
        }

        #endregion

        #region Commands

        private async void OnLaunchFilterCommandExecuted()
        {
            // The selected facility is passed as an object, but GetParams reads the returned
            // "SelectedFacility" value as a facility name string.
            await NavigationService.NavigateAsync("Filter", new NavigationParameters
            {
                {
                    "FilterList", new[]
                    {
                        Const.Filter.Facility.ToString(), Const.Filter.DateRange.ToString()
                    }
                },

                {
                    "SelectedFacility", SelectedFacility
                },

                {
                    "DateRangeList", DateRanges
                }
            }, true, true);
        }

        #endregion

        #region Private functions

        private void ClearItems()
        {
            ResidentsCriticalLabsList?.Clear();
        }

        private void ClearSelectedItems()
        {
            // The clear runs on the main thread, queued before the filtering queued just after it.
            MainThread.BeginInvokeOnMainThread(() => { ResidentsCriticalLabsSelectedList?.Clear(); });
        }

        private void SubscribeToLoadData()
        {
            ClearItems();

            // Nothing is returned here; results arrive through ClinicalCriticalLabsItems and are
            // handled in SetUpObservables.
            ClinicalService.LoadClinicalCriticalLabs(DateRanges.First(x => x.IsSelected).StartDate,
                DateRanges.First(x => x.IsSelected).EndDate);
        }

        private void SetUpObservables()
        {
            this.WhenAnyValue(vm => vm.SelectedFacility)
                .Where(x => x != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => { FacilitiesService.SetSelectedFacility(x); })
                .Subscribe();

            // The loader flag is true while a request runs, so IsDataLoaded is its negation.
            this.WhenAnyObservable(vm => vm.ClinicalService.ClinicalCriticalLabsLoader)
                .Select(clinicalCriticalLabsLoader => !clinicalCriticalLabsLoader)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => { IsDataLoaded = x; })
                .Subscribe();

            // Any non-empty error string from the service sets Error.
            this.WhenAnyObservable(vm => vm.ClinicalService.ClinicalCriticalLabsError)
                .Select(clinicalCriticalLabsError => !string.IsNullOrEmpty(clinicalCriticalLabsError))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => { Error = x; })
                .Subscribe();

            // Do runs before ObserveOn, so the full list is assigned on whatever thread emits;
            // SelectDataFromSelectedFacility moves to the main thread itself.
            this.WhenAnyObservable(vm => vm.ClinicalService.ClinicalCriticalLabsItems)
                .Where(x => x != null)
                .Do(x =>
                {
                    ResidentsCriticalLabsList = new ObservableCollection<CriticalLabsDto>(x);
                    SelectDataFromSelectedFacility();
                })
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe();

            // Re-evaluated only when the DateRanges collection is replaced, which GetParams does
            // on back navigation.
            this.WhenAnyValue(vm => vm.DateRanges)
                .Select(dateRanges => dateRanges.First(x => x.IsSelected).Name)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm => vm.SelectedDateRangeValue);

            this.WhenAnyValue(vm => vm.IsDataLoaded, vm => vm.Error, (isDataLoaded, error) => isDataLoaded && !error)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm => vm.Success);

            this.WhenAnyValue(vm => vm.ResidentsCriticalLabsSelectedList)
                .Select(x => x.Count <= 0)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm => vm.NoResults);

            this.WhenAnyValue(vm => vm.Error)
                .Where(x => x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => { ClearItems(); })
                .Subscribe();
        }

        /// <summary>
        /// Example: items with EntityId 5, 5 and 9 and a facility whose DW_EntityID is 5 give a
        /// shown list of two items. SelectedFacility must be non-null on both branches.
        /// </summary>
        private void SelectDataFromSelectedFacility()
        {
            ClearSelectedItems();

            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (ResidentsCriticalLabsList != null && ResidentsCriticalLabsList.Count != 0)
                {
                    var residentsCriticalLabs =
                        ResidentsCriticalLabsList.Where(x => x.EntityId == SelectedFacility.DW_EntityID);

                    ResidentsCriticalLabsSelectedList =
                        new ObservableCollection<CriticalLabsDto>(residentsCriticalLabs);
                }
                else
                {
                    // A null or empty full list is treated as an error and reported with the
                    // facility name.
                    Error = true;
                    AppCenterService.TrackError(new Exception("Error getting Critical Labs data"),
                        new Dictionary<string, string>
                        {
                            {"Message", "No Critical Labs info for facility " + SelectedFacility.FacName}
                        });

                    return;
                }

                // Error is cleared only after a successful filter.
                Error = false;
            });
        }

        #endregion

        #region Facility subscription

        //This subscription is for the facility selected by the user in the Selection module
        private void SubscribeToSelectedFacility()
        {
            // Null facilities and the facility already shown (compared with ==) are ignored.
            FacilitiesService.GetSelectedFacility()
                .Subscribe(facility =>
                    {
                        //if the facility is null do nothing
                        if (facility == null) return;
                        //if the new facility is equal to the one displayed do nothing
                        if (facility == SelectedFacility) return;
                        //change the current displayed facility
                        SelectedFacility = facility;
                    }, ex =>
                    {
                        // A failed facility stream only sets Error and reports it;
                        // SelectedFacility keeps its value.
                        Error = true;
                        AppCenterService.TrackError(ex,
                            new Dictionary<string, string>
                            {
                                {"Message", "Error in subscription of GetSelectedFacility"}
                            });
                    },
                    () => { });
        }

        #endregion

        #region Navigation
        /// <summary>
        /// Back means a return from the filter page with its choices. New triggers the first load
        /// and tracks the screen. Any other mode throws.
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
                    AppCenterService.TrackEvent("Tabs - Report - Critical Labs Screen");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters) { }

        private void GetParams(IParameters parameters)
        {
            var facilityChanged = false;
            var dateRangeChanged = false;

            if (parameters.ContainsKey("SelectedFacility"))
            {
                var currentFacility = SelectedFacility;
                // The returned name is matched against FacName to find the facility object; both
                // it and the current facility are dereferenced below.
                var facilities = FacilitiesService.GetFacilities().Value;
                var selectedFacility = facilities.Find(x => x.FacName == (string) parameters["SelectedFacility"]);

                // Facilities are compared by entity id, not by reference.
                facilityChanged = currentFacility.DW_EntityID != selectedFacility.DW_EntityID;

                SelectedFacility = selectedFacility;
            }

            if (parameters.ContainsKey("DateRangeList"))
            {
                var newDateRanges = (ObservableCollection<DateRangeItem>) parameters["DateRangeList"];
                var newName = newDateRanges.First(x => x.IsSelected).Name;
                var oldName = DateRanges.First(x => x.IsSelected).Name;
                // Example: the old selection is "7 Days" and the new one is "3 Days", so the names
                // differ and the data is reloaded.
                dateRangeChanged = newName != oldName;
                DateRanges = newDateRanges;
            }

            // The filter event is tracked once when either value changed, with the values now in
            // effect.
            if (dateRangeChanged || facilityChanged)
            {
                AppCenterService.TrackEvent(
                    "Report - Critical Labs Screen - Filter",
                    new Dictionary<string, string>
                    {
                        {"Facility", SelectedFacility.FacName},
                        {"DateRange", DateRanges.First(x => x.IsSelected).Name},
                    });
            }
            
            //if the date range changed reload the items for the new range
            if (dateRangeChanged)
            {
                // A reload already re-filters by facility when its items arrive, so a facility
                // change needs no separate step here.
                SubscribeToLoadData();
            }
            //if only the facility changed filter the already loaded items
            else if (facilityChanged)
            {
                // Only the facility changed, so the loaded list is filtered again without a new
                // request.
                SelectDataFromSelectedFacility();
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
        }
        #endregion
    }
}
