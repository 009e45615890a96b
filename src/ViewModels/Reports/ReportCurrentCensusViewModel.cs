/*
 * Loads a daily census report for one facility and date range and shapes it for the report screen.
 * On first navigation, SubscribeToLoadData asks the census service for summary and per-resident
 * data for the selected range. The subscriptions built in SetUpObservables then copy the service's
 * loading, error and item streams into properties. Once both lists hold items,
 * SelectDataFromSelectedFacility picks out the facility's summary and residents and groups
 * residents by payer, and the summary drives the ring chart. When the filter page returns,
 * GetParams either reloads the data (range changed) or only reselects (facility changed).
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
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
using Command = Xamarin.Forms.Command;

#endregion

namespace Quavenor.ViewModels.Reports
{
    public class ReportCurrentCensusViewModel : NavigationViewModelBase
    {
        /// <summary>
        /// Set by the two service error streams, by SelectDataFromSelectedFacility and by a failed
        /// facility subscription; cleared by a retry or a successful selection.
        /// </summary>
        [Reactive] public bool Error { get; private set; }

        [ObservableAsProperty] public bool Success { get; }

        /// <summary>
        /// True only while neither loader stream reports loading, so both requests must finish
        /// before it turns true.
        /// </summary>
        [Reactive] public bool IsDataLoaded { get; set; }

        /// <summary>
        /// Watches the property reference, so it is recomputed when CensusByResidentSelectedList is
        /// replaced, not when the same instance is cleared or added to.
        /// </summary>
        [ObservableAsProperty] public bool NoResults { get; }

        /// <summary>
        /// Set from the facilities service stream and from GetParams; each non-null value is pushed
        /// back to FacilitiesService.SetSelectedFacility.
        /// </summary>
        [Reactive] private FacilityDto SelectedFacility { get; set; }

        /// <summary>
        /// Code reading this collection calls First(x =&gt; x.IsSelected), so exactly one item is
        /// expected to be selected; an empty selection throws.
        /// </summary>
        [Reactive] public ObservableCollection<DateRangeItem> DateRanges { get; set; }

        /// <summary>
        /// A new DelegateCommand is created on every read of this property.
        /// </summary>
        public DelegateCommand LaunchFilterCommand => new DelegateCommand(OnLaunchFilterCommandExecuted);

        public ICommand RetryCommand { get; }

        [ObservableAsProperty] public string SelectedDateRangeValue { get; }

        /// <summary>
        /// Rebuilt with three entries (Actual, Medicare, QMix) whenever CensusSummary changes, and
        /// emptied when it is null.
        /// </summary>
        [Reactive] public ObservableCollection<FlowRingData> RingSeries { get; set; }

        [Reactive] public CensusSummaryDto CensusSummary { get; set; }

        /// <summary>
        /// Holds rows for all facilities as emitted by the service; the selected facility's row is
        /// found later by entity id.
        /// </summary>
        [Reactive] public List<CensusSummaryDto> CensusSummaryList { get; set; }

        [Reactive] public List<CensusByResidentDto> CensusByResidentList { get; set; }

        [Reactive] public ObservableCollection<CensusByResidentDto> CensusByResidentSelectedList { get; set; }

        /// <summary>
        /// Payer groups built only from the selected facility's residents with TotalCensus of 1,
        /// ordered by payer sort order and then by payer name.
        /// </summary>
        [Reactive] public ObservableCollection<CensusPayerListItem> CensusList { get; set; }

        [SuppressMessage("ReSharper", "RedundantLogicalConditionalExpressionOperand")]
        public ReportCurrentCensusViewModel(INavigationService navigationService, IAppCenterService appCenterService,
            ICensusService censusService, IFacilitiesService facilitiesService)
        {
            // These collections must exist before SetUpObservables runs, because its selectors
            // read Count on them and First on DateRanges as soon as they subscribe.
            RingSeries = new ObservableCollection<FlowRingData>();
            CensusSummaryList = new List<CensusSummaryDto>();
            CensusByResidentList = new List<CensusByResidentDto>();
            CensusByResidentSelectedList = new ObservableCollection<CensusByResidentDto>();
            CensusList = new ObservableCollection<CensusPayerListItem>();

            NavigationService = navigationService;
            FacilitiesService = facilitiesService;
            CensusService = censusService;
            AppCenterService = appCenterService;

            RetryCommand = new Command(ExecuteRefreshCommand);

            // Today starts as the selected range, so the first load covers today.
            DateRanges = new ObservableCollection<DateRangeItem>
            {
                new DateRangeItem("Today", true),
                new DateRangeItem("Yesterday", false)
            };

            SubscribeToSelectedFacility();
            SetUpObservables();
        }

        private INavigationService NavigationService { get; }
        private IFacilitiesService FacilitiesService { get; }
        private ICensusService CensusService { get; }
        private IAppCenterService AppCenterService { get; }

        /// <summary>
        /// Resets the flags and reloads with the currently selected range; the selection itself is
        /// redone once the new lists arrive.
        /// </summary>
        private void ExecuteRefreshCommand()
        {
            Error = false;
            IsDataLoaded = false;
            CensusByResidentSelectedList.Clear();
            SubscribeToLoadData();
        }

        private async void OnLaunchFilterCommandExecuted()
        {
            // Opens the filter page modally with the current facility and the DateRanges instance;
            // the choices come back through a Back navigation, which GetParams handles.
            await NavigationService.NavigateAsync("Filter", new NavigationParameters
            {
                {"FilterList", new[] {Const.Filter.Facility.ToString(), Const.Filter.DateRange.ToString()}},
                {"SelectedFacility", SelectedFacility},
                {"DateRangeList", DateRanges}
            }, true);
        }

        /// <summary>
        /// Empties the lists in place; because the property references do not change, the selection
        /// subscription does not fire here.
        /// </summary>
        private void ClearItems()
        {
            CensusSummaryList?.Clear();
            CensusByResidentList?.Clear();
        }

        private void ClearSelectedItems()
        {
            // Setting this to null also empties RingSeries through the CensusSummary subscription.
            CensusSummary = null;
            CensusByResidentSelectedList.Clear();
            CensusList.Clear();
        }

        private void SubscribeToLoadData()
        {
            // Both requests use the single selected item's StartDate and EndDate; results arrive
            // through the service's streams, not as return values.
            ClearItems();
            //Load Census Summary by selected date range
            CensusService.LoadCensusSummary(DateRanges.First(x => x.IsSelected).StartDate,
                DateRanges.First(x => x.IsSelected).EndDate);
            //Load Census by Resident by selected date range
            CensusService.LoadCensusByResidents(DateRanges.First(x => x.IsSelected).StartDate,
                DateRanges.First(x => x.IsSelected).EndDate);
        }

        private void SetUpObservables()
        {
            this.WhenAnyValue(vm => vm.SelectedFacility).Where(x => x != null).ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => { FacilitiesService.SetSelectedFacility(x); }).Subscribe();

            // Combines the latest value of each loader; for example, summary done and residents
            // still loading gives false.
            this.WhenAnyObservable(vm => vm.CensusService.CensusSummaryLoader,
                    vm => vm.CensusService.CensusByResidentLoader,
                    (censusSummaryLoader, censusByResidentLoader) => !censusSummaryLoader && !censusByResidentLoader)
                .ObserveOn(RxApp.MainThreadScheduler).Do(x => { IsDataLoaded = x; }).Subscribe();

            // Error is set while either error stream holds a message, so an empty message from one
            // does not hide the other's error.
            this.WhenAnyObservable(vm => vm.CensusService.CensusSummaryError,
                    vm => vm.CensusService.CensusByResidentError,
                    (censusSummaryError, censusByResidentError) =>
                        !string.IsNullOrEmpty(censusSummaryError) || !string.IsNullOrEmpty(censusByResidentError))
                .ObserveOn(RxApp.MainThreadScheduler).Do(x => { Error = x; }).Subscribe();

            // The assignment in Do runs before ObserveOn, so it happens on whichever thread the
            // service emits on.
            this.WhenAnyObservable(vm => vm.CensusService.CensusSummaryItems).Where(x => x != null)
                .Do(x => { CensusSummaryList = x; }).ObserveOn(RxApp.MainThreadScheduler).Subscribe();

            this.WhenAnyObservable(vm => vm.CensusService.CensusByResidentItems).Where(x => x != null)
                .Do(x => { CensusByResidentList = x; }).ObserveOn(RxApp.MainThreadScheduler).Subscribe();

            // Selection runs only when both lists are non-empty, and is re-run whenever either
            // list is replaced. For example, 5 summaries with 0 residents is filtered out; when
            // residents then arrive, the condition is true and selection starts.
            this.WhenAnyValue(vm => vm.CensusSummaryList, vm => vm.CensusByResidentList,
                    (censusSummaryList, censusByResidentList) => censusSummaryList.Count > 0 &&
                                                                 censusByResidentList.Count > 0)
                .Where(x => x)
                .ObserveOn(RxApp.MainThreadScheduler).Do(x => { SelectDataFromSelectedFacility(); })
                .Subscribe();

            // Updates only when DateRanges is replaced, as GetParams does, not when an item's
            // IsSelected flag changes.
            this.WhenAnyValue(vm => vm.DateRanges)
                .Select(dateRanges => dateRanges.First(x => x.IsSelected).Name).ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm => vm.SelectedDateRangeValue);

            // Success needs both: the data loaded and no error.
            this.WhenAnyValue(vm => vm.IsDataLoaded, vm => vm.Error, (isDataLoaded, error) => isDataLoaded && !error).ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm => vm.Success);

            this.WhenAnyValue(vm => vm.CensusByResidentSelectedList)
                .Select(x => x.Count <= 0).ObserveOn(RxApp.MainThreadScheduler).ToPropertyEx(this, vm => vm.NoResults);

            this.WhenAnyValue(vm => vm.CensusSummary).Do(summary =>
            {
                RingSeries.Clear();

                if (summary == null)
                    return;

                // Fractions become whole percents, and the int cast cuts off the remainder: 0.876
                // × 100 = 87.6, which becomes 87 and is shown as "87%".
                var actualPercent = (int) (summary.ActualCensusPercent * 100);
                var medicarePercent = (int) (summary.MedicareCensusPercent * 100);
                var qMixPercent = (int) (summary.QMixCensusPercent * 100);

                // Each color is read from the application resources by key and cast to Color, so
                // the key must exist there.
                RingSeries.Add(new FlowRingData(actualPercent,
                    $"{actualPercent}%",
                    "Actual",
                    (Color) Application.Current.Resources["LogoTriadicGreenColor"]
                ));
                RingSeries.Add(new FlowRingData(medicarePercent,
                    $"{medicarePercent}%",
                    "Medicare",
                    (Color) Application.Current.Resources["LogoDarkBlueColor"]
                ));
                RingSeries.Add(new FlowRingData(qMixPercent,
                    $"{qMixPercent}%",
                    "QMix",
                    (Color) Application.Current.Resources["LogoTriadicPinkColor"]
                ));
            }).Subscribe();
        }

        private void SelectDataFromSelectedFacility()
        {
            ClearSelectedItems();
            // ClearSelectedItems runs at once; the matching itself is queued to the main thread.
            MainThread.BeginInvokeOnMainThread(() =>
                {
                    // A summary matches when its EntityId equals the facility's DW_EntityID. With
                    // no match, Error is set, the miss is reported, and the resident lists stay
                    // empty.
                    CensusSummary =
                        CensusSummaryList.Find(censusSummary =>
                            censusSummary.EntityId == SelectedFacility.DW_EntityID);

                    if (CensusSummary == null)
                    {
                        Error = true;
                        AppCenterService.TrackError(new Exception("Error getting Daily Census Report data"),
                            new Dictionary<string, string>
                                {{"Message", "No Daily Census Report info for facility " + SelectedFacility.FacName}});
                        return;
                    }

                    if (CensusByResidentList != null && CensusByResidentList.Count != 0)
                    {
                        var residents = CensusByResidentList.Where(resident =>
                            resident.EntityId == SelectedFacility.DW_EntityID);
                        // Replacing the instance, rather than filling it, is what makes NoResults
                        // recompute.
                        CensusByResidentSelectedList = new ObservableCollection<CensusByResidentDto>(residents);

                        // ToList takes a snapshot of the qualifying residents before they are
                        // added to payer groups.
                        foreach (var resident in CensusByResidentSelectedList.Where(d => d.TotalCensus == 1).ToList())
                        {
                            // Groups by payer value: two residents with the same payer land in one
                            // group, and a new payer creates a new group holding that resident.
                            var payerGroup =
                                CensusList.FirstOrDefault(payer => payer.Payer == resident.Payer);
                            if (payerGroup != null)
                                payerGroup.Residents.Add(resident);
                            else
                                CensusList.Add(new CensusPayerListItem(resident.Payer, resident.PayerSortOrder,
                                    new ObservableCollection<CensusByResidentDto>
                                    {
                                        resident
                                    }));
                        }

                        // Replacing CensusList with a sorted copy raises a property change, so
                        // bound views see the new order.
                        CensusList = new ObservableCollection<CensusPayerListItem>(CensusList
                            .OrderBy(x => x.PayerSortOrder).ThenBy(x => x.Payer));
                    }

                    // An empty resident selection counts as an error even though a summary was
                    // found.
                    if (CensusByResidentSelectedList == null || CensusByResidentSelectedList.Count == 0)
                    {
                        Error = true;
                        AppCenterService.TrackError(new Exception("Error getting Census Resident data"),
                            new Dictionary<string, string>
                                {{"Message", "No Census Resident info for facility " + SelectedFacility.FacName}});
                        return;
                    }

                    // Reached only when both a summary and at least one resident were found, so an
                    // earlier error flag is cleared.
                    Error = false;
                }
            );
        }

        private void SubscribeToSelectedFacility()
        {
            // Null values and values equal to the current facility are skipped, so an emission
            // that matches the current selection does not trigger another SetSelectedFacility. A
            // stream error sets Error and is reported with a message.
            FacilitiesService.GetSelectedFacility().Subscribe(facility =>
                {
                    if (facility == null)
                        return;

                    if (facility == SelectedFacility)
                        return;

                    SelectedFacility = facility;
                },
                ex =>
                {
                    Error = true;
                    AppCenterService.TrackError(ex,
                        new Dictionary<string, string> {{"Message", "Error in subscription of GetSelectedFacility"}});
                },
                () => { }
            );
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Back means a return from the filter page; New starts the first load and records the
            // screen event; any other mode throws.
            switch (parameters.GetNavigationMode())
            {
                case NavigationMode.Back:
                    GetParams(parameters);
                    break;
                case NavigationMode.New:
                    SubscribeToLoadData();

                    AppCenterService.TrackEvent("Report - Daily Census Screen");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        private void GetParams(IParameters parameters)
        {
            //Capture old facility
            var facilityChanged = false;
            if (parameters.ContainsKey("SelectedFacility"))
            {
                var previousFacility = SelectedFacility;
                // The returned parameter is a facility name, so the facility is looked up by
                // FacName in the service's current facility list.
                var newFacility =
                    FacilitiesService.GetFacilities().Value.Find(x => x.FacName == (string) parameters["SelectedFacility"]);

                // Compares by entity id, so picking the same facility again counts as no change.
                facilityChanged = previousFacility.DW_EntityID != newFacility.DW_EntityID;

                SelectedFacility = newFacility;
            }

            //Capture old date range
            var dateRangeChanged = false;
            if (parameters.ContainsKey("DateRangeList"))
            {
                // The returned collection replaces DateRanges, which also updates
                // SelectedDateRangeValue.
                var newDateRange = (ObservableCollection<DateRangeItem>) parameters["DateRangeList"];
                var newDateRangeName = newDateRange.First(x => x.IsSelected).Name;

                var oldDateRangeName = DateRanges.First(x => x.IsSelected).Name;

                dateRangeChanged = newDateRangeName != oldDateRangeName;

                DateRanges = newDateRange;
            }

            if (dateRangeChanged || facilityChanged)
                AppCenterService.TrackEvent(
                    "Report - Daily Census Screen - Filter",
                    new Dictionary<string, string>
                    {
                        {"Facility", SelectedFacility.FacName},
                        {"DateRange", DateRanges.First(x => x.IsSelected).Name}
                    }
                );

            //Validate if filters let you reload API Endpoint
            if (dateRangeChanged)
            {
                // A range change needs new data; when the service emits the new lists, the list
                // subscription reselects the facility, so the explicit reselection below is
                // skipped.
                SubscribeToLoadData();
                return;
            }

            //Validate if filters make calculations again or not
            if (facilityChanged) SelectDataFromSelectedFacility();
        }
    }
}
