/*
 * Shows an O2 saturation report for the selected facility, made of residents whose oxygen status
 * is "None" and residents with drops greater than one percent. The clinical service supplies
 * observables for items, error text, the load flag and the refresh flag, and SetUpObservables
 * copies them into reactive properties. When both a facility and loaded data are present, the
 * items are filtered by the facility's DW_EntityID into two observable lists with summary flags.
 * The constructor subscribes to the facility, then wires the observers, then asks the service to
 * load. Back navigation disposes the subscriptions, and appearing after an error triggers a
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using DynamicData;
using Quavenor.Helpers;
using Quavenor.Rest.Dto;
using Quavenor.Services;
using Microsoft.AppCenter.Analytics;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Quavenor.ViewModels.Reports
{
    public class ReportO2SatsViewModel : NavigationViewModelBase
    {
        private INavigationService NavigationService { get; }
        public ICommand RefreshCommand { get; }
        public ICommand RetryCommand { get; }
        [Reactive] public bool Error { get; private set; }
        [Reactive] public bool IsRefreshing { get; private set; }

        /// <summary>
        /// Before SetUpObservables creates the helper, _success is null and Success reads false.
        /// </summary>
        public bool Success => _success?.Value ?? false;
        [Reactive] public bool IsDataLoaded { get; set; }

        /// <summary>
        /// This is set only from the facility subscription, and the filtering observers react to
        /// its changes.
        /// </summary>
        [Reactive] private FacilityDto SelectedFacility { get; set; }
        [Reactive] public string ReportDate { get; private set; }
        [Reactive] public bool AllSatsTaken { get; private set; }
        [Reactive] public bool NoChanges { get; private set; }
        [Reactive] public bool ResidentsNotTaken { get; private set; }
        [Reactive] public bool ResidentsSatChange { get; private set; }
        [Reactive] public List<O2SatsDto> ResidentsO2Sats { get; set; }
        [Reactive] public ObservableCollection<O2SatsDto> ResidentsNotTakenSelectedList { get; set; }
        [Reactive] public ObservableCollection<O2SatsDto> ResidentsWithChangeSelectedList { get; set; }

        private IDisposable _facilityDisposable;
        private ObservableAsPropertyHelper<bool> _success;
        private IFacilitiesService FacilitiesService { get; }
        /// <summary>
        /// Holds the four subscriptions to the clinical service's observables so they can be
        /// disposed on back navigation.
        /// </summary>
        private readonly List<IDisposable> _clinicalServiceDisposableList;
        private IAppCenterService AppCenterService { get; }
        private IClinicalService ClinicalService { get; }
        public ReportO2SatsViewModel(INavigationService navigationService, IAppCenterService appCenterService, IClinicalService clinicalService, IFacilitiesService facilitiesService)
        {
            ResidentsO2Sats = new List<O2SatsDto>();
            ResidentsNotTakenSelectedList = new ObservableCollection<O2SatsDto>();
            ResidentsWithChangeSelectedList = new ObservableCollection<O2SatsDto>();
            _clinicalServiceDisposableList = new List<IDisposable>();

            NavigationService = navigationService;
            FacilitiesService = facilitiesService;
            AppCenterService = appCenterService;
            ClinicalService = clinicalService;

            RefreshCommand = new Command(ExecuteRefreshCommand);
            RetryCommand = new Command(RetrySubscription);

            // The observers are wired before LoadClinicalO2Sats is called, so they exist by the
            // time the load starts.
            SubscribeToSelectedFacility();
            SetUpObservables();
            SubscribeToLoadData();
        }

        /// <summary>
        /// The items list is emptied in place without assigning a new list. Fresh items arrive
        /// later through the ClinicalO2SatItems observable.
        /// </summary>
        private void ExecuteRefreshCommand()
        {
            ClearItems();
            ClinicalService.RefreshO2SatsItem();
        }

        /// <summary>
        /// Sets IsRefreshing to true without calling the service. The flag goes back to false when
        /// the refresh-loader observable or an error sets it.
        /// </summary>
        private void RetrySubscription()
        {
            IsRefreshing = true;
        }

        private void ClearItems()
        {
            ResidentsO2Sats.Clear();
        }

        private void ClearSelectedItems()
        {
            ResidentsNotTakenSelectedList.Clear();
            ResidentsWithChangeSelectedList.Clear();
        }

        private void SubscribeToLoadData()
        {
            ClinicalService.LoadClinicalO2Sats();
        }

        private void SetUpObservables()
        {
            // Any non-empty error string sets Error to true, and null or empty sets it to false.
            _clinicalServiceDisposableList.Add(this.WhenAnyObservable(vm => vm.ClinicalService.ClinicalO2SatError)
                .Select((clinicalO2SatError) => !string.IsNullOrEmpty(clinicalO2SatError))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => Error = x)
                .Subscribe());

            // Null item lists are ignored. Assigning a non-null list replaces the property, which
            // fires the ResidentsO2Sats observers below.
            _clinicalServiceDisposableList.Add(this.WhenAnyObservable(vm => vm.ClinicalService.ClinicalO2SatItems)
                .Where(x => x != null)
                .Do(x => ResidentsO2Sats = x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe());

            // The loader flag is inverted, so a true "loading" value means IsDataLoaded is false.
            _clinicalServiceDisposableList.Add(this.WhenAnyObservable(vm => vm.ClinicalService.ClinicalO2SatLoader)
                .Select((clinicalO2SatLoader) => !clinicalO2SatLoader)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => IsDataLoaded = x)
                .Subscribe());

            _clinicalServiceDisposableList.Add(this.WhenAnyObservable(vm => vm.ClinicalService.ClinicalO2SatRefreshLoader)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => IsRefreshing = x)
                .Subscribe());

            // A non-empty list forces IsDataLoaded to true, while an empty list leaves it
            // unchanged.
            this.WhenAnyValue(vm => vm.ResidentsO2Sats)
                .Select(x => x.Count > 0)
                .Where(x => x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => IsDataLoaded = x)
                .Subscribe();

            // An error ends the refresh indicator by setting IsRefreshing to false.
            this.WhenAnyValue(vm => vm.Error)
                .Where(x => x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => IsRefreshing = !x)
                .Subscribe();

            // For example, IsDataLoaded true with Error true gives Success false; only loaded data
            // with no error gives true.
            _success = this.WhenAnyValue(vm => vm.IsDataLoaded, vm => vm.Error, (isDataLoaded, error) => isDataLoaded && !error)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToProperty(this, vm => vm.Success);

            // An error empties both selected lists and resets the date and all four summary flags,
            // so the stale report is not shown.
            this.WhenAnyValue(vm => vm.Error)
                .Where(x => x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x =>
                {
                    ClearSelectedItems();
                    ReportDate = string.Empty;
                    AllSatsTaken = false;
                    NoChanges = false;
                    ResidentsNotTaken = false;
                    ResidentsSatChange = false;
                })
                .Subscribe();

            // Fires once both a facility and loaded data are present, and is skipped while Error
            // is true.
            this.WhenAnyValue(vm => vm.SelectedFacility, vm => vm.IsDataLoaded,
                    (selectedFacility, isDataLoaded) => selectedFacility != null && isDataLoaded)
                .Where(x => x && !Error)
                .Do(_ => SelectDataFromSelectedFacility())
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe();

            // When a refresh finishes without error, the loaded data is selected again once a
            // facility is set.
            this.WhenAnyValue(vm => vm.IsRefreshing)
                .Where(x => !x && !Error)
                .Do(_ =>
                {
                    if (IsDataLoaded && SelectedFacility != null)
                    {
                        SelectDataFromSelectedFacility();
                    }
                })
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe();

            // The report date is taken from the first item's Date, formatted by
            // Util.GetMonthAndDate.
            this.WhenAnyValue(vm => vm.ResidentsO2Sats)
                .Where(x => x.Count > 0)
                .Select(x => x.FirstOrDefault())
                .Select(o2Sat => Util.GetMonthAndDate(o2Sat.Date))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => ReportDate = x)
                .Subscribe();
        }

        private void SelectDataFromSelectedFacility()
        {
            // Both lists are cleared first so that repeated selections don't add duplicates.
            ClearSelectedItems();
            // These edits intend to run on the UI thread.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Only residents whose EntityId matches the facility's DW_EntityID are kept. For
                // example, three such residents with one status "None" give a list of 1,
                // AllSatsTaken false and ResidentsNotTaken true.
                ResidentsNotTakenSelectedList.AddRange(
                    ResidentsO2Sats.Where(resident => resident.EntityId == SelectedFacility.DW_EntityID).Where(resident => resident.OxygenStatus == "None"));
                AllSatsTaken = ResidentsNotTakenSelectedList == null ||
                               ResidentsNotTakenSelectedList.Count == 0;
                ResidentsNotTaken = !AllSatsTaken;

                ResidentsWithChangeSelectedList.AddRange(
                    ResidentsO2Sats.Where(resident => resident.EntityId == SelectedFacility.DW_EntityID).Where(resident => resident.GreaterOnePercentDrops));
                // NoChanges and ResidentsSatChange are always opposites, as are AllSatsTaken and
                // ResidentsNotTaken.
                NoChanges = ResidentsWithChangeSelectedList == null ||
                            ResidentsWithChangeSelectedList.Count == 0;

                ResidentsSatChange = !NoChanges;

                // A successful selection clears Error, which lets Success become true if data is
                // loaded.
                Error = false;
            });
        }

        private void SubscribeToSelectedFacility()
        {
            // A null facility, or one equal to the current facility, is ignored, so the filtering
            // observers don't run again. A stream error sets Error, which resets the report
            // fields, and is tracked.
            _facilityDisposable = FacilitiesService.GetSelectedFacility()
                .Subscribe(
                    (facility) =>
                    {
                        if (facility == null) return;
                        if (facility == SelectedFacility) return;
                        SelectedFacility = facility;
                    },
                    (ex) =>
                    {
                        Error = true;
                        AppCenterService.TrackError(ex,
                            new Dictionary<string, string>
                            {
                                {"Message", "Error in subscription of GetSelectedFacility"}
                            });
                    },
                    () =>
                    {
                    });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Records an analytics event each time this page is navigated to.
            AppCenterService.TrackEvent("Tabs - Reports - O2 Sats Screen");
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // Leaving the page for good (going back) ends the facility subscription and the
            // service-driven subscriptions; a page opened over it leaves them running.
            if (parameters.GetNavigationMode() != NavigationMode.Back) return;
            _facilityDisposable.Dispose();

            // Only the four clinical service subscriptions are in this list, and each is disposed
            // once here.
            foreach (var clinicalServiceDisposable in _clinicalServiceDisposableList)
            {
                clinicalServiceDisposable.Dispose();
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // An error left over from earlier makes the page clear its items and ask the service
            // for a refresh when it appears.
            if (Error)
            {
                ExecuteRefreshCommand();
            }
        }
    }
}
