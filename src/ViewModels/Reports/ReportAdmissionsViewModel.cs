/*
 * Shows admissions by resident for one facility over a chosen date range. The census service loads
 * admissions for the selected range and publishes item, loading and error observables. This view
 * model mirrors those into AdmissionsByResidentList, IsDataLoaded and Error, then filters the list
 * by the selected facility's entity id into AdmissionsByResidentSelectedList. The selected
 * facility is kept in step with the facilities service in both directions. Choices returned from
 * the filter page either reload data (date range changed) or only refilter the cached list
 * (facility changed).
 */
using Quavenor.Helpers;
using Quavenor.Models;
using Quavenor.Rest.Dto;
using Quavenor.Services;
using Prism.Commands;
using Prism.Common;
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
    public class ReportAdmissionsViewModel : NavigationViewModelBase
    {
        public ReportAdmissionsViewModel(INavigationService navigationService,
                                IAppCenterService appCenterService,
                                ICensusService censusService,
                                IFacilitiesService facilitiesService)
        {
            AdmissionsByResidentSelectedList = new ObservableCollection<AdmissionsByResidentDto>();
            NavigationService = navigationService;
            FacilitiesService = facilitiesService;
            CensusService = censusService;
            AppCenterService = appCenterService;

            RetryCommand = new Command(ExecuteRefreshCommand);

            // "This Week" is the only item created selected; every First(x => x.IsSelected) in
            // this class depends on some item staying selected and throws if none is.
            DateRanges = new ObservableCollection<DateRangeItem>

            {
                new DateRangeItem("Today", false),
                new DateRangeItem("Yesterday", false),
                new DateRangeItem("This Week", true),
                new DateRangeItem("Last Week", false),
                new DateRangeItem("This Month", false),
                new DateRangeItem("Last Month", false)
            };
            // Both pipeline set-ups run once here, so every subscription lives as long as the view
            // model.
            SubscribeToSelectedFacility();
            SetUpObservables();
        }

        #region Private Properties

        private INavigationService NavigationService { get; }
        private IFacilitiesService FacilitiesService { get; }
        private ICensusService CensusService { get; }
        private IAppCenterService AppCenterService { get; }

        #endregion
        #region Public Properties

        [Reactive]
        public bool Error { get; private set; }

        [ObservableAsProperty]
        public bool Success { get; }

        [Reactive]
        public bool IsDataLoaded { get; set; }

        [ObservableAsProperty]
        public bool NoResults { get; }

        #endregion
        #region Properties

        [Reactive]
        private FacilityDto SelectedFacility { get; set; }

        [Reactive]
        public ObservableCollection<DateRangeItem> DateRanges { get; set; }

        /// <summary>
        /// Each read of this property builds a new DelegateCommand.
        /// </summary>
        public DelegateCommand LaunchFilterCommand => new DelegateCommand(OnLaunchFilterCommandExecuted);

        public ICommand RetryCommand { get; }

        [ObservableAsProperty]
        public string SelectedDateRangeValue { get; }

        [Reactive]
        public ObservableCollection<AdmissionsByResidentDto> AdmissionsByResidentList { get; set; }

        [Reactive]
        public ObservableCollection<AdmissionsByResidentDto> AdmissionsByResidentSelectedList { get; set; }

        #endregion
        #region Refresh Methods

        /// <summary>
        /// Bound to RetryCommand: resets both flags and the filtered list, then reloads using the
        /// currently selected date range.
        /// </summary>
        private void ExecuteRefreshCommand()
        {
            Error = false;
            IsDataLoaded = false;

            AdmissionsByResidentSelectedList.Clear();
            SubscribeToLoadData();
        }
        #endregion
        #region Commands Methods

        private async void OnLaunchFilterCommandExecuted()
        {
            // The filter page receives the facility and this DateRanges collection; its choices
            // come back through OnNavigatedTo in Back mode and are applied by GetParams.
            await NavigationService.NavigateAsync("Filter", new NavigationParameters
            {
                {"FilterList", new[]{Const.Filter.Facility.ToString(), Const.Filter.DateRange.ToString()}},
                { "SelectedFacility", SelectedFacility },
                { "DateRangeList", DateRanges}
            }, true, true);
        }

        private void ClearItems()
        {
            AdmissionsByResidentList?.Clear();

        }

        /// <summary>
        /// The clear is queued on the main thread, so it runs ahead of anything queued after it,
        /// such as the rebuild in SelectDataFromSelectedFacility.
        /// </summary>
        private void ClearSelectedItems()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                AdmissionsByResidentSelectedList?.Clear();

            });
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Results are not returned here; they arrive through the AdmissionsByResidentItems
        /// subscription in SetUpObservables.
        /// </summary>
        private void SubscribeToLoadData()
        {
            ClearItems();

            CensusService
                .LoadAdmissionsByResidents(
                    DateRanges.First(x => x.IsSelected).StartDate,
                    DateRanges.First(x => x.IsSelected).EndDate);
        }

        private void SetUpObservables()
        {
            // Pushes each non-null selection back to the facilities service;
            // SubscribeToSelectedFacility ignores the same reference coming back, so the round
            // trip does not reassign SelectedFacility.
            this.WhenAnyValue(vm => vm.SelectedFacility)
                .Where(x => x != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => FacilitiesService.SetSelectedFacility(x))
                .Subscribe();

            // The loader stream is true while loading, so it is inverted: IsDataLoaded becomes
            // true once loading ends.
            this.WhenAnyObservable(vm => vm.CensusService.AdmissionsByResidentLoader)
                .Select(censusAdmissionsLoader => !censusAdmissionsLoader)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => IsDataLoaded = x)
                .Subscribe();

            // Any non-empty error text from the service sets Error; null or empty clears it.
            this.WhenAnyObservable(vm => vm.CensusService.AdmissionsByResidentError)
                .Select(censusAdmissionsError => !string.IsNullOrEmpty(censusAdmissionsError))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => Error = x)
                .Subscribe();

            // Null emissions are skipped; each non-null batch replaces the full list and is then
            // filtered by the selected facility.
            this.WhenAnyObservable(vm => vm.CensusService.AdmissionsByResidentItems)
                .Where(x => x != null)
                .Do(x =>
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        AdmissionsByResidentList = new ObservableCollection<AdmissionsByResidentDto>(x);
                        SelectDataFromSelectedFacility();
                    });
                })
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe();

            // Re-evaluates only when DateRanges itself is reassigned, as GetParams does, not when
            // an item's IsSelected changes inside the same collection.
            this.WhenAnyValue(vm => vm.DateRanges)
              .Select(dateRanges =>
              {
                  return dateRanges.First(x => x.IsSelected).Name;
              })
              .ObserveOn(RxApp.MainThreadScheduler)
              .ToPropertyEx(this, vm => vm.SelectedDateRangeValue);

            // Success is true only when loading finished without error, e.g. IsDataLoaded true and
            // Error false gives true; Error true gives false.
            this.WhenAnyValue(vm => vm.IsDataLoaded, vm => vm.Error, (isDataLoaded, error) => isDataLoaded && !error)
              .ObserveOn(RxApp.MainThreadScheduler)
              .ToPropertyEx(this, vm => vm.Success);

            // Re-evaluated when the selected list is reassigned; calling Clear on the existing
            // collection does not re-raise this, so NoResults keeps its last value until a new
            // collection is assigned.
            this.WhenAnyValue(vm => vm.AdmissionsByResidentSelectedList)
             .Select(x => x.Count <= 0)
             .ObserveOn(RxApp.MainThreadScheduler)
             .ToPropertyEx(this, vm => vm.NoResults);

            // Whenever Error turns true the unfiltered list is emptied as well.
            this.WhenAnyValue(vm => vm.Error)
                .Where(x => x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x =>
                {
                    ClearItems();
                })
                .Subscribe();
        }

        /// <summary>
        /// Example: items with EntityId 10, 10 and 12 and a facility with DW_EntityID 10 give a
        /// two-item selected list. A null or empty full list instead sets Error and reports it to
        /// App Center, leaving the selected list cleared.
        /// </summary>
        private void SelectDataFromSelectedFacility()
        {
            ClearSelectedItems();
            MainThread.BeginInvokeOnMainThread(() =>
            {
                if (AdmissionsByResidentList != null &&
                    AdmissionsByResidentList.Count != 0)
                {
                    var selectedItems = AdmissionsByResidentList.Where(admission => admission.EntityId == SelectedFacility.DW_EntityID);

                    AdmissionsByResidentSelectedList =
                   new ObservableCollection<AdmissionsByResidentDto>(selectedItems);
                }
                else
                {
                    Error = true;

                    AppCenterService.TrackError(new Exception("Error getting Admissions data"),
                                               new Dictionary<string, string> { { "Message", $"No Admissions info for facility {SelectedFacility.FacName}" } });
                    return;
                }

                Error = false;
            });
        }
        

        /// <summary>
        /// Null facilities and the instance already held are ignored; a failure in the stream sets
        /// Error and is reported.
        /// </summary>
        private void SubscribeToSelectedFacility()
        {
            FacilitiesService.GetSelectedFacility()
                .Subscribe(facility =>
                {
                    if (facility == null)
                    {
                        return;
                    }

                    if (ReferenceEquals(facility, SelectedFacility))
                    {
                        return;
                    }
                    SelectedFacility = facility;
                }, ex =>
                {
                    Error = true;

                    AppCenterService.TrackError(ex, new Dictionary<string, string> { { "Message", "Error in subscription of GetSelectedFacility" } });
                }, () =>
                {
                });
        }

        #endregion
        #region Overrides of NavigationViewModelBase

        /// <summary>
        /// Back means a return from the filter page, so its parameters are applied; New is the
        /// first arrival, which loads data and records a screen view; other modes throw.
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
                    AppCenterService.TrackEvent("Report - Admissions Screen");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Each change flag stays false unless its parameter is present and differs from the
        /// current value.
        /// </summary>
        private void GetParams(IParameters parameters)
        {
            var facilityChanged = false;
            var dateRangeChanged = false;

            if (parameters.ContainsKey("SelectedFacility"))
            {
                var oldSelectedFacility = SelectedFacility;

                // The facility comes back as a name string and is resolved against the cached
                // facility list by FacName.
                var newSelectedFacility = FacilitiesService.GetFacilities().Value.Find(x => x.FacName == (string)parameters["SelectedFacility"]);

                // Changes are judged by entity id, not by name or reference.
                facilityChanged = oldSelectedFacility.DW_EntityID != newSelectedFacility.DW_EntityID;

                SelectedFacility = newSelectedFacility;
            }

            if (parameters.ContainsKey("DateRangeList"))
            {
                var newSelectedDateRange = (ObservableCollection<DateRangeItem>)parameters["DateRangeList"];

                var newDateRangeName = newSelectedDateRange.First(x => x.IsSelected).Name;

                var currentDateRangeName = DateRanges.First(x => x.IsSelected).Name;

                dateRangeChanged = newDateRangeName != currentDateRangeName;

                DateRanges = newSelectedDateRange;
            }

            // One analytics event is recorded per filter change, whichever value changed.
            if (dateRangeChanged || facilityChanged)
            {
                AppCenterService.TrackEvent("Report - Admissions Screen - Filter Admissions",
                    new Dictionary<string, string>
                    {
                        { "Facility", SelectedFacility.FacName},
                        { "DateRange", DateRanges.First(x => x.IsSelected).Name}
                    });
            }

            // A reload refilters by the new facility when its items arrive, so returning here
            // avoids filtering twice.
            if (dateRangeChanged)
            {
                SubscribeToLoadData();
                return;
            }

            if (facilityChanged)
            {
                // Facility-only changes refilter the cached list without calling the census
                // service again.
                SelectDataFromSelectedFacility();
            }
        }
        #endregion
    }
}
