/*
 * Builds a per-facility temperature report from data that the clinical service publishes. The
 * constructor subscribes to the selected-facility stream and wires reactive pipelines that copy
 * the service's error, loader, refresh-loader and item streams into bindable properties. It then
 * asks the service to load. When a facility is set and data is loaded with no error, that
 * facility's residents are split into those with TempStatus "None" and those flagged HighTemp, and
 * each list gets a pair of opposite flags. An error clears both lists and every flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using DynamicData;
using Quavenor.Helpers;
using Quavenor.Rest.Dto;
using Quavenor.Services;
using Prism.Navigation;
using ReactiveUI.Fody.Helpers;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Quavenor.ViewModels.Reports
{
    public class ReportTempsViewModel : NavigationViewModelBase
    {
        /// <summary>
        /// Kept so the selected-facility subscription can be ended in OnNavigatedFrom.
        /// </summary>
        IDisposable _facilityDisposable;
        /// <summary>
        /// Holds the four subscriptions to clinical service streams made in SetUpObservables, so
        /// they can be disposed together.
        /// </summary>
        readonly List<IDisposable> _clinicalServiceDisposableList;

        INavigationService NavigationService { get; }
        IFacilitiesService FacilitiesService { get; }
        IAppCenterService AppCenterService { get; }
        IClinicalService ClinicalService { get; }

        [Reactive]
        public bool Error { get; private set; }
        [Reactive]
        public bool IsRefreshing { get; private set; }
        [ObservableAsProperty]
        public bool Success { get; }
        [Reactive]
        public bool IsDataLoaded { get; set; }
        /// <summary>
        /// Reactive so the selection pipelines in SetUpObservables run again whenever a different
        /// facility is assigned.
        /// </summary>
        [Reactive]
        FacilityDto SelectedFacility { get; set; }
        public ICommand RefreshCommand { get; }
        public ICommand RetryCommand { get; }

        [Reactive]
        public string ReportDate { get; private set; }
        [Reactive]
        public bool AllTempsTaken { get; private set; }
        [Reactive]
        public bool NoHighTemps { get; private set; }
        [Reactive]
        public bool ResidentsNotTaken { get; private set; }
        [Reactive]
        public bool ResidentsHighTemp { get; private set; }

        [Reactive]
        public List<HighTempsDto> ResidentsTemps { get; set; }
        [Reactive]
        public ObservableCollection<HighTempsDto> ResidentsNotTakenSelectedList { get; set; }
        [Reactive]
        public ObservableCollection<HighTempsDto> ResidentsWithHighSelectedList { get; set; }

        public ReportTempsViewModel(INavigationService navigationService,
                                     IAppCenterService appCenterService,
                                     IClinicalService clinicalService,
                                     IFacilitiesService facilitiesService)
        {
            // The collections are created before any pipeline is wired, so pipelines that read
            // them start from empty, non-null instances.
            ResidentsTemps = new List<HighTempsDto>();
            ResidentsNotTakenSelectedList = new ObservableCollection<HighTempsDto>();
            ResidentsWithHighSelectedList = new ObservableCollection<HighTempsDto>();
            _clinicalServiceDisposableList = new List<IDisposable>();

            RefreshCommand = new Command(ExecuteRefreshCommand);
            // Retry only sets IsRefreshing. A later false value from the service's refresh loader
            // is what triggers the reselection pipeline.
            RetryCommand = new Command(() => IsRefreshing = true);

            NavigationService = navigationService;
            FacilitiesService = facilitiesService;
            AppCenterService = appCenterService;
            ClinicalService = clinicalService;

            // WhenAnyValue emits the current value when subscribed, so a facility set here is
            // still seen by the pipelines created afterwards.
            SubscribeToSelectedFacility();

            SetUpObservables();
            // Loading is requested last, so every pipeline is already listening when the service
            // publishes results.
            SubscribeToLoadData();
        }

        void ExecuteRefreshCommand()
        {
            // Clear empties the list in place, and the property itself keeps the same reference.
            // Pipelines watching ResidentsTemps therefore only fire when the service pushes a new
            // list.
            ClearItems();
            ClinicalService.RefreshTempsItem();
        }

        void ClearItems()
        {
            ResidentsTemps.Clear();
        }

        void ClearSelectedItems()
        {
            ResidentsNotTakenSelectedList.Clear();
            ResidentsWithHighSelectedList.Clear();
        }

        void SubscribeToLoadData()
        {
            ClinicalService.LoadClinicalTemps();
        }

        void SetUpObservables()
        {
            // A non-empty error string maps to true, and a null or empty one maps to false. Error
            // therefore follows the service and clears again once its message is empty.
            _clinicalServiceDisposableList.Add(this.WhenAnyObservable(vm => vm.ClinicalService.ClinicalTempsError)
                  .Select(clinicalTempsError => !string.IsNullOrEmpty(clinicalTempsError))
                  .ObserveOn(RxApp.MainThreadScheduler)
                  .Do(x => Error = x)
                  .Subscribe());

            // Null emissions are skipped, so the previously received list stays in place.
            _clinicalServiceDisposableList.Add(this
                    .WhenAnyObservable(vm => vm.ClinicalService.ClinicalTempsItems)
                    .Where(x => x != null)
                    .Do(x => ResidentsTemps = x)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Subscribe());

            // The loader flag is inverted: while the service reports loading (true), IsDataLoaded
            // is false.
            _clinicalServiceDisposableList.Add(this.WhenAnyObservable(vm => vm.ClinicalService.ClinicalTempsLoader)
                .Select(clinicalTempsLoader => !clinicalTempsLoader)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => IsDataLoaded = x)
                .Subscribe()
            );

            _clinicalServiceDisposableList.Add(this.WhenAnyObservable(vm => vm.ClinicalService.ClinicalTempsRefreshLoader)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => IsRefreshing = x)
                .Subscribe()
            );

            // A non-empty list marks data as loaded. An empty list leaves IsDataLoaded as it was.
            this.WhenAnyValue(vm => vm.ResidentsTemps)
            .Where(x => x.Count > 0)
            .Select(x => x != null)
            .ObserveOn(RxApp.MainThreadScheduler)
            .Do(x => IsDataLoaded = x)
            .Subscribe();

            // An error switches the refresh indicator off, so a failed refresh does not stay
            // spinning.
            this.WhenAnyValue(vm => vm.Error)
            .Where(x => x)
            .ObserveOn(RxApp.MainThreadScheduler)
            .Do(x => IsRefreshing = !x)
            .Subscribe();

            // Resets every output of SelectDataFromSelectedFacility, so no result from an earlier
            // facility or load stays visible after an error.
            this.WhenAnyValue(vm => vm.Error)
            .Where(x => x)
            .ObserveOn(RxApp.MainThreadScheduler)
            .Do(x =>
            {
                ClearSelectedItems();
                ReportDate = string.Empty;
                AllTempsTaken = false;
                NoHighTemps = false;
                ResidentsNotTaken = false;
                ResidentsHighTemp = false;
            })
            .Subscribe();

            // Success needs both inputs. For example, IsDataLoaded true with Error true gives
            // false, and IsDataLoaded true with Error false gives true.
            this.WhenAnyValue(vm => vm.IsDataLoaded, vm => vm.Error, (isDataLoaded, error) => isDataLoaded && !error)
            .ObserveOn(RxApp.MainThreadScheduler)
            .ToPropertyEx(this, vm => vm.Success);

            // Fires each time the facility or the load state changes while both are present and no
            // error is set.
            this.WhenAnyValue(vm => vm.SelectedFacility, vm => vm.IsDataLoaded, (selectedFacility, isDataLoaded) => selectedFacility != null && isDataLoaded)
                .Where(x => x && !Error)
                .Do(_ => SelectDataFromSelectedFacility())
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe();

            // This reselects after a refresh finishes without an error, but only if data is
            // loaded and a facility is set.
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

            // The report date comes only from the first entry, so the list is expected to cover a
            // single date.
            this.WhenAnyValue(vm => vm.ResidentsTemps)
                .Where(x => x.Count > 0)
                .Select(x => x.FirstOrDefault())
                .Select(temp => Util.GetMonthAndDate(temp.Date))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => ReportDate = x)
                .Subscribe();
        }

        void SelectDataFromSelectedFacility()
        {
            // The lists are cleared before the main-thread block queues, so the additions below
            // always start from empty lists.
            ClearSelectedItems();

            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Residents are matched to the facility by EntityId against DW_EntityID. Only
                // entries whose TempStatus is exactly "None" count as not taken.
                ResidentsNotTakenSelectedList.AddRange(ResidentsTemps.Where(resident => resident.EntityId == SelectedFacility.DW_EntityID).Where(resident => resident.TempStatus == "None"));
                // Each flag pair is complementary. For example, an empty not-taken list gives
                // AllTempsTaken true and ResidentsNotTaken false, and three entries give the
                // reverse.
                AllTempsTaken = ResidentsNotTakenSelectedList == null || ResidentsNotTakenSelectedList.Count == 0;
                ResidentsNotTaken = !AllTempsTaken;

                // The filter is independent of the one above, so a resident can appear in both
                // lists.
                ResidentsWithHighSelectedList.AddRange(ResidentsTemps.Where(resident => resident.EntityId == SelectedFacility.DW_EntityID).Where(resident => resident.HighTemp));
                NoHighTemps = ResidentsWithHighSelectedList == null || ResidentsWithHighSelectedList.Count == 0;
                ResidentsHighTemp = !NoHighTemps;
                // A completed selection clears Error, which lets Success turn true again when data
                // is loaded.
                Error = false;
            });
        }

        void SubscribeToSelectedFacility()
        {
            _facilityDisposable = FacilitiesService.GetSelectedFacility().Subscribe
                    (facility =>
                    {
                        // Null emissions are ignored, so an existing selection is never cleared
                        // from this stream.
                        if (facility == null)
                        {
                            return;
                        }

                        // Skipping a facility equal (under ==) to the current one avoids
                        // re-running the selection pipeline for no change.
                        if (facility == SelectedFacility)
                        {
                            return;
                        }

                        SelectedFacility = facility;
                    }, ex =>
                    {
                    //Handle Error
                    Error = true;
                        // Setting Error above already triggers the clearing pipeline. This call
                        // also reports the exception along with a fixed message.
                        AppCenterService.TrackError(ex, new Dictionary<string, string> { { "Message", "Error in subscription of GetSelectedFacility" } });
                    }, () => { });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Records a screen-view event on every navigation to this page.
            AppCenterService.TrackEvent("Tabs - Report - Temps Screen");
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            // The facility subscription and the four service subscriptions end here when the page
            // is left for good (going back); a page opened over it leaves them running.
            if (parameters.GetNavigationMode() != NavigationMode.Back) return;
            _facilityDisposable.Dispose();
            foreach (var clinicalServiceDisposable in _clinicalServiceDisposableList)
            {
                clinicalServiceDisposable.Dispose();
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Coming back to the page after an error triggers a full refresh instead of showing
            // the empty, cleared state.
            if (Error)
            {
                ExecuteRefreshCommand();
            }
        }
    }
}
