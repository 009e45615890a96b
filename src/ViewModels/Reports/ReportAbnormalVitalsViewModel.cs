/*
 * Drives a report page that lists residents' abnormal vital readings for one facility over a
 * chosen date range, narrowed to the checked vital types. Loading goes through ClinicalService:
 * SubscribeToLoadData starts a request, and the service's loader, error and items observables,
 * wired in SetUpObservables, set IsDataLoaded, Error and OriginalResidentsAbnormalVitals. Each new
 * raw list, or a change of checked vital types, runs FilterList, which groups the readings into
 * one entry per resident in ResidentsAbnormalVitals. Filter choices are edited on a separate
 * Filter page and read back by GetParams on back navigation. The selected facility is kept in step
 * with FacilitiesService in both directions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using MoreLinq;
using Quavenor.Helpers;
using Quavenor.Models;
using Quavenor.Rest.Dto;
using Quavenor.Services;
using Prism.AppModel;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
namespace Quavenor.ViewModels.Reports
{
    public class ReportAbnormalVitalsViewModel : NavigationViewModelBase
    {
        public ReportAbnormalVitalsViewModel(INavigationService navigationService, IAppCenterService appCenterService,
            IClinicalService clinicalService, IFacilitiesService facilitiesService)
        {
            VitalTypesList = new ObservableCollection<MultiSelectItem>();
            OriginalResidentsAbnormalVitals = new ObservableCollection<AbnormalVitalDto>();
            ResidentsAbnormalVitals = new ObservableCollection<AbnormalVitalsResidentListItem>();
            NavigationService = navigationService;
            FacilitiesService = facilitiesService;
            AppCenterService = appCenterService;
            ClinicalService = clinicalService;
            RetryCommand = new Command(ExecuteRefreshCommand);
            // The one-day range starts selected. Later code calls First on the selected range, so
            // exactly one item should keep IsSelected, or First throws.
            DateRanges = new ObservableCollection<DateRangeItem>
            {
                new DateRangeItem("24 Hours", true, 1),
                new DateRangeItem("3 Days", false, 3),
                new DateRangeItem("7 Days", false, 7)
            };

            // Replaces the empty collection made above. Each Text must equal a reading's Type
            // string exactly, since filtering matches them with Contains.
            VitalTypesList = new ObservableCollection<MultiSelectItem>
            {
                new MultiSelectItem("Weight"),
                new MultiSelectItem("Pain Level"),
                new MultiSelectItem("Respiration"),
                new MultiSelectItem("BP - Systolic"),
                new MultiSelectItem("Temperature"),
                new MultiSelectItem("Pulse"),
                new MultiSelectItem("O2 sats"),
                new MultiSelectItem("Blood Sugar")
            };

            // SubscribeToLoadData reads SelectedFacility.DW_EntityID, so this subscription must
            // have delivered a facility before the first load starts.
            SubscribeToSelectedFacility();

            SetUpObservables();
        }

        private INavigationService NavigationService { get; }
        private IFacilitiesService FacilitiesService { get; }
        private IAppCenterService AppCenterService { get; }
        private IClinicalService ClinicalService { get; }

        #region Public Properties

        [Reactive] public bool Error { get; private set; }
        [ObservableAsProperty] public bool Success { get; }

        [Reactive] public bool IsDataLoaded { get; set; }
        [ObservableAsProperty] public bool NoResults { get; }
        [Reactive] private FacilityDto SelectedFacility { get; set; }
        [Reactive] public ObservableCollection<DateRangeItem> DateRanges { get; set; }
        [Reactive] public ObservableCollection<MultiSelectItem> VitalTypesList { get; set; }
        public ICommand RetryCommand { get; }

        /// <summary>
        /// The getter builds a new DelegateCommand on every read.
        /// </summary>
        public DelegateCommand LaunchFilterCommand => new DelegateCommand(OnLaunchFilterCommandExecuted);

        [ObservableAsProperty] public string SelectedDateRangeValue { get; }

        [Reactive]
        public ObservableCollection<AbnormalVitalDto> OriginalResidentsAbnormalVitals { get; set; }

        [Reactive]
        public ObservableCollection<AbnormalVitalsResidentListItem> ResidentsAbnormalVitals { get; set; }

        #endregion

        #region Navigation

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Back means a return from the Filter page with changed choices. New means a first
            // visit, which starts the initial load.
            switch (parameters.GetNavigationMode())
            {
                case NavigationMode.Back:
                    GetParams(parameters);
                    break;

                case NavigationMode.New:
                    SubscribeToLoadData();
                    AppCenterService.TrackEvent("Tabs - Report - Abnormal Vitals Screen");
                    break;

                default:
                    // Any other navigation mode throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override void OnAppearing() {
            base.OnAppearing();
        }

        #endregion

        /// <summary>
        /// Resets both flags so Success turns false until the service reports again, then reloads
        /// with the current facility and range.
        /// </summary>
        private void ExecuteRefreshCommand()
        {
            Error = false;
            IsDataLoaded = false;
            ResidentsAbnormalVitals.Clear();
            SubscribeToLoadData();
        }

        private async void OnLaunchFilterCommandExecuted()
        {
            // The filter page opens only after a load has finished without error.
            if (!Success)
            {
                return;
            }

            var navigationParams = new NavigationParameters
            {
                {
                    "FilterList", new[]
                    {
                        Const.Filter.Facility.ToString(),
                        Const.Filter.DateRange.ToString(),
                        Const.Filter.VitalType.ToString()
                    }
                },
                {
                    "SelectedFacility", SelectedFacility
                },
                {
                    "DateRangeList", DateRanges
                },
                {
                    "VitalTypesList", VitalTypesList
                }
            };

            // The Filter page gets the current selections, and its results come back through
            // OnNavigatedTo in Back mode.
            await NavigationService.NavigateAsync("Filter", navigationParams, true, true);
        }

        private void ClearItems()
        {
            ResidentsAbnormalVitals.Clear();
        }

        private void GetParams(IParameters parameters)
        {
            // Each flag records whether one filter really changed, which decides between a server
            // reload and a local refilter.
            var isFacilityNew = false;
            var isDateRangeNew = false;
            var isVitalTypesNew = false;

            if (parameters.ContainsKey("SelectedFacility"))
            {
                var oldFacility = SelectedFacility;
                // The facility comes back as its name and is resolved against the service's
                // facility list. The DW_EntityID comparison expects both the previous selection
                // and a match to exist.
                var newFacility = FacilitiesService.GetFacilities().Value
                    .Find(x => x.FacName == (string) parameters["SelectedFacility"]);
                isFacilityNew = oldFacility.DW_EntityID != newFacility.DW_EntityID;
                SelectedFacility = newFacility;
            }

            if (parameters.ContainsKey("DateRangeList"))
            {
                var newDateRange = (ObservableCollection<DateRangeItem>) parameters["DateRangeList"];
                // Ranges are compared by the name of the selected item, so picking the same range
                // again causes no reload.
                var oldSelection = DateRanges.First(x => x.IsSelected).Name;
                var newSelection = newDateRange.First(x => x.IsSelected).Name;
                isDateRangeNew = oldSelection != newSelection;
                DateRanges = newDateRange;
            }

            if (parameters.ContainsKey("VitalTypesList"))
            {
                var vitalTypes = VitalTypesList;
                var newVitalTypesList = (MultiSelectItem[]) parameters["VitalTypesList"];
                // Each current type is looked up by Text in the returned array, so every current
                // type must appear there or First throws. One differing IsChecked marks the types
                // as changed.
                if (vitalTypes.Any(vitalType => newVitalTypesList.First(x => x.Text == vitalType.Text).IsChecked != vitalType.IsChecked))
                {
                    isVitalTypesNew = true;
                }

                VitalTypesList = new ObservableCollection<MultiSelectItem>(newVitalTypesList);
            }

            // A filter event is tracked only when something actually changed. It logs the checked
            // vital types.
            if (isDateRangeNew || isFacilityNew || isVitalTypesNew)
            {
                AppCenterService.TrackEvent("Report - Abnormal Vitals Screen - Filter Abnormal Vitals",
                    new Dictionary<string, string>
                    {
                        {"Facility", SelectedFacility.FacName},
                        {"DateRange", DateRanges.First(x => x.IsSelected).Name},
                        {"VitalTypes", string.Join(",", VitalTypesList.Where(x => x.IsChecked).Select(x => x.Text))}
                    });
            }

            // Facility and range are query arguments, so changing either asks the service for new
            // data.
            if (isDateRangeNew || isFacilityNew)
            {
                SubscribeToLoadData();
            }

            // Vital types are filtered locally. For example, if only Pulse is unchecked, no
            // request is made and FilterList drops the Pulse readings from the list already held.
            if (isVitalTypesNew)
            {
                FilterList();
            }
        }

        private void SubscribeToSelectedFacility()
        {
            FacilitiesService.GetSelectedFacility().Subscribe(facility =>
            {
                if (facility == null)
                {
                    return;
                }

                // Skipping the facility already held also absorbs the echo that SetUpObservables
                // causes by pushing SelectedFacility back into the service.
                if (facility == SelectedFacility)
                {
                    return;
                }

                SelectedFacility = facility;
            }, ex =>
            {
                // A failing subscription sets Error, which clears the list and turns Success
                // false.
                Error = true;
                AppCenterService.TrackError(ex,
                    new Dictionary<string, string>
                    {
                        {"Message", "Error in subscription of GetSelectedFacility"}
                    });
            });
        }

        private void SubscribeToLoadData()
        {
            ClearItems();
            // Both dates come from the single selected DateRangeItem.
            ClinicalService.LoadClinicalAbnormalVitals(SelectedFacility.DW_EntityID,
                DateRanges.First(x => x.IsSelected).StartDate, DateRanges.First(x => x.IsSelected).EndDate);
        }

        private void SetUpObservables()
        {
            // Any non-null selection made here, including one from GetParams, becomes the
            // service's shared selected facility.
            this.WhenAnyValue(vm => vm.SelectedFacility)
                .Where(x => x != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => { FacilitiesService.SetSelectedFacility(x); })
                .Subscribe();

            // The loader value is inverted, so IsDataLoaded is false while a load is running and
            // true once it ends, with readings, with none or with an error.
            this.WhenAnyObservable(vm => vm.ClinicalService.ClinicalAbnormalVitalsLoader)
                .Select(clinicalAbnormalVitalsLoader => !clinicalAbnormalVitalsLoader)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => { IsDataLoaded = x; })
                .Subscribe();

            // Any non-empty error message counts as an error, and a null or empty one clears it.
            this.WhenAnyObservable(vm => vm.ClinicalService.ClinicalAbnormalVitalsError)
                .Select(clinicalAbnormalVitalsError => !string.IsNullOrEmpty(clinicalAbnormalVitalsError))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => { Error = x; })
                .Subscribe();

            // Null results are ignored. An empty result replaces the earlier list, so no readings
            // of another facility or range stay behind.
            this.WhenAnyObservable(vm => vm.ClinicalService.ClinicalAbnormalVitalsItems)
                .Where(x => x != null)
                .Do(x =>
                {
                    // The raw list is replaced and refiltered on the UI thread, because FilterList
                    // assigns properties bound to the view.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        OriginalResidentsAbnormalVitals = new ObservableCollection<AbnormalVitalDto>(x);
                        FilterList();
                    });
                })
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe();

            // Feeds the label showing the current range's name. It updates only when DateRanges is
            // replaced, as GetParams does.
            this
                .WhenAnyValue(vm => vm.DateRanges)
                .Select(dateRanges => dateRanges.First(x => x.IsSelected).Name)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm => vm.SelectedDateRangeValue);

            // Success needs both: the data loaded and no error.
            this.WhenAnyValue(vm => vm.IsDataLoaded, vm => vm.Error, (isDataLoaded, error) => isDataLoaded && !error).ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm => vm.Success);

            // A non-empty list also marks the page as loaded.
            this.WhenAnyValue(vm => vm.OriginalResidentsAbnormalVitals)
                .Select(x => x.Count > 0)
                .Where(x => x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => { IsDataLoaded = x; })
                .Subscribe();

            // NoResults is re-evaluated when the property gets a new collection, as FilterList
            // assigns one.
            this.WhenAnyValue(vm => vm.ResidentsAbnormalVitals).Select(x => x.Count <= 0)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm => vm.NoResults);

            // Any error empties the displayed resident list.
            this.WhenAnyValue(vm => vm.Error).Where(x => x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => { ClearItems(); })
                .Subscribe();
        }

        /// <summary>
        /// Builds one entry per resident who has at least one reading in the given list, sorted by
        /// full name, with that resident's readings attached newest first.
        /// </summary>
        private IEnumerable<AbnormalVitalsResidentListItem> CreateListByResident(IEnumerable<AbnormalVitalDto> list)
        {
            // DistinctBy keeps the first reading of each resident as the source for the resident
            // entry.
            var listByResident = list.DistinctBy(vital => vital.ResidentId)
                .Select(vitalDto => new AbnormalVitalsResidentListItem(vitalDto))
                .OrderBy(resident => resident.ResidentFullName)
                .ToList();

            listByResident.ForEach(resident =>
            {
                // Readings come from the unfiltered OriginalResidentsAbnormalVitals, so unchecked
                // types are attached too. For example, with only Pulse checked, a resident with
                // Pulse at 9:00 and Weight at 10:00 gets both here, and
                // FilterResidentListByVitalTypes later removes Weight.
                foreach (var abnormalVitalDto in OriginalResidentsAbnormalVitals.Where(vital =>
                    resident.ResidentId == vital.ResidentId))
                {
                    var listItem =
                        new AbnormalVitalsListItem(abnormalVitalDto, Util.GetIconForVital(abnormalVitalDto.Type));

                    if (resident.AbnormalVitalsListItems != null)
                    {
                        resident.AbnormalVitalsListItems.Add(listItem);
                    }
                    else
                    {
                        resident.AbnormalVitalsListItems = new List<AbnormalVitalsListItem> {listItem};
                    }
                }

                // Sorts each resident's readings by DateTime, newest first.
                resident.AbnormalVitalsListItems = new List<AbnormalVitalsListItem>(resident.AbnormalVitalsListItems
                    .OrderByDescending(vital => vital.DateTime));
            });

            return listByResident;
        }

        private IEnumerable<AbnormalVitalDto> FilterOriginalListByVitalTypes()
        {
            // Type strings must equal the checked Text values exactly.
            var selectedVitalTypes = VitalTypesList.Where(x => x.IsChecked).Select(x => x.Text);

            return OriginalResidentsAbnormalVitals
                .Where(x => selectedVitalTypes.Contains(x.Type))
                .ToList();
        }

        private void FilterList()

        {
            // Three steps: keep readings of checked types, group by resident with all of each
            // resident's readings, then strip the unchecked types from each resident.
            var filteredList = FilterOriginalListByVitalTypes();
            var listByResident = CreateListByResident(filteredList);
            var filterResidentListByVitalTypes = FilterResidentListByVitalTypes(listByResident);
            ResidentsAbnormalVitals = new ObservableCollection<AbnormalVitalsResidentListItem>(filterResidentListByVitalTypes);
        }

        private IEnumerable<AbnormalVitalsResidentListItem> FilterResidentListByVitalTypes(
            IEnumerable<AbnormalVitalsResidentListItem> listByResident)
        {
            var selectedVitalTypes = VitalTypesList.Where(x => x.IsChecked).Select(x => x.Text);

            var filteredList = listByResident.ToList();
            // The resident objects are changed in place; only the list holding them is new.
            foreach (var resident in filteredList)
            {
                resident.AbnormalVitalsListItems = new List<AbnormalVitalsListItem>(resident.AbnormalVitalsListItems
                    .Where(x => selectedVitalTypes.Contains(x.Type)));
            }

            return filteredList;
        }
    }
}
