/*
 * Loads census and labor data through the two services and turns it into the dashboard for the
 * selected facility. Load only starts the service calls; results arrive on observables.
 * SetUpObservables caches those results into private lists and combines the loader and error
 * streams into IsDataLoaded, Error and Success. Once a facility is selected and Success holds,
 * SelectCensus and SelectLabor filter the cached lists by the facility's entity id into tiles,
 * grids and trend series. Later changes of period, payer or labor category rebuild only the trend
 * series. Sections the user has no model for are neither loaded nor waited on.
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
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace Quavenor.ViewModels
{
    /// <summary>
    /// Today's census and yesterday's direct-care labor for the selected facility: overview tiles,
    /// the payer and labor-category grids, and trend charts by period and series. Each section is
    /// loaded only when the user has its model; a facility change refilters what is loaded.
    /// </summary>
    public class DashboardViewModel : ViewModelBase
    {
        /// <summary>
        /// Each payer or labor-category row is 40 units tall, so a grid's height is its row count
        /// times 40: five rows give 200.
        /// </summary>
        private const double GridRowHeight = 40;

        private ICensusService CensusService { get; }
        private ILaborService LaborService { get; }
        private IFacilitiesService FacilitiesService { get; }
        private IAppCenterService AppCenterService { get; }
        /// <summary>
        /// Read once in the constructor; this view model's sections do not change with the user's
        /// models afterwards.
        /// </summary>
        private bool HasCensus { get; }
        private bool HasLabor { get; }

        public ICommand RefreshCommand { get; }
        public ICommand RetryCommand { get; }
        public ICommand SelectPayerCommand { get; }
        public ICommand SelectLaborCategoryCommand { get; }

        public bool NoDashboardAccess { get; }
        /// <summary>
        /// Starts false, so the view treats data as loading until the combined loaders first report
        /// that everything is done.
        /// </summary>
        [Reactive] public bool IsDataLoaded { get; private set; }
        [Reactive] public bool Error { get; private set; }
        /// <summary>
        /// Filled by ToPropertyEx in SetUpObservables: true when everything waited on has loaded
        /// and no error is set.
        /// </summary>
        public bool Success { [ObservableAsProperty] get; }
        [Reactive] public bool IsRefreshing { get; set; }
        [Reactive] public bool CensusSuccess { get; private set; }
        [Reactive] public bool LaborSuccess { get; private set; }

        [Reactive] public string CensusTitleString { get; private set; }
        [Reactive] public ObservableCollection<CensusOverviewItem> CensusOverview { get; private set; }
        [Reactive] public ObservableCollection<CensusMetric> CensusMetrics { get; private set; }
        [Reactive] public ObservableCollection<CensusByPayerDto> CensusByPayerSelectedList { get; private set; }
        [Reactive] public double PayerGridHeight { get; private set; }
        /// <summary>
        /// QuickFilter maps these periods to trend buckets: Last7D to days, Last4W to weeks and
        /// LastYear to months.
        /// </summary>
        public List<string> Periods { get; } = new List<string> { Const.Last7D, Const.Last4W, Const.LastYear };
        [Reactive] public string SelectedPeriod { get; set; } = Const.Last7D;
        [Reactive] public FlowSeriesData SelectedPeriodData { get; private set; } = new FlowSeriesData();
        [Reactive] public ObservableCollection<DashboardFilterItem> Payers { get; private set; }

        [Reactive] public string LaborTitleString { get; private set; }
        [Reactive] public ObservableCollection<LaborOverviewItem> LaborOverview { get; private set; }
        [Reactive] public ObservableCollection<LaborByCategoryDto> LaborByCategorySelectedList { get; private set; }
        [Reactive] public double LaborCategoryGridHeight { get; private set; }
        [Reactive] public string LaborSelectedPeriod { get; set; } = Const.Last7D;
        [Reactive] public FlowSeriesData LaborSelectedPeriodData { get; private set; } = new FlowSeriesData();
        [Reactive] public ObservableCollection<DashboardFilterItem> LaborCategories { get; private set; }

        /// <summary>
        /// Private but reactive, so WhenAnyValue can watch it. It is set only from the facilities
        /// service and never to null.
        /// </summary>
        [Reactive] private FacilityDto SelectedFacility { get; set; }
        /// <summary>
        /// Each field holds the last non-null list from one service stream. Every selection filters
        /// these lists by facility rather than calling the services again.
        /// </summary>
        private List<CensusSummaryDto> _censusSummaries;
        private List<CensusByPayerDto> _censusByPayer;
        private List<CensusTrendDto> _censusTrend;
        private List<LaborSummaryDto> _laborSummaries;
        private List<LaborTrendDto> _laborTrend;
        private List<LaborByCategoryDto> _laborByCategory;

        public DashboardViewModel(ICensusService censusService, ILaborService laborService, IFacilitiesService facilitiesService,
            IUserService userService, IAppCenterService appCenterService)
        {
            CensusService = censusService;
            LaborService = laborService;
            FacilitiesService = facilitiesService;
            AppCenterService = appCenterService;
            // Set before SetUpObservables runs, because it uses them to choose which streams to
            // wait on.
            HasCensus = userService.HasCensusModel();
            HasLabor = userService.HasPayrollModel();
            NoDashboardAccess = !HasCensus && !HasLabor;

            Payers = Filters(new[] { Const.Actual, Const.Mcr, Const.QMix }, Const.Actual);
            LaborCategories = Filters(new[] { Const.Hppd, Const.Ot, Const.Agency }, Const.Hppd);
            RefreshCommand = new Command(Load);
            RetryCommand = new Command(Load);
            // Replacing the whole Payers collection, rather than flagging one item, changes the
            // property itself. That makes the trend subscription on Payers fire and the chart
            // redraw.
            SelectPayerCommand = new Command<DashboardFilterItem>(item => Payers = Filters(Payers.Select(p => p.Name), item.Name));
            // Tapping the category that is already selected still replaces the collection and
            // redraws the trend.
            SelectLaborCategoryCommand = new Command<DashboardFilterItem>(item => LaborCategories = Filters(LaborCategories.Select(c => c.Name), item.Name));

            SetUpObservables();
            // The subscriptions are set up before Load, so the view model is listening when the
            // load starts; a user with neither model never loads.
            if (!NoDashboardAccess) Load();
        }

        private static ObservableCollection<DashboardFilterItem> Filters(IEnumerable<string> names, string selected) =>
            new ObservableCollection<DashboardFilterItem>(names.Select(name => new DashboardFilterItem(name, name == selected)));

        /// <summary>Loads (or reloads) the sections the user has.</summary>
        private void Load()
        {
            if (HasCensus)
            {
                // The census summary and by-payer data are requested for today only; the trend and
                // labor calls take no dates.
                CensusService.LoadCensusSummary(DateTime.Today, DateTime.Today);
                CensusService.LoadCensusByPayer(DateTime.Today, DateTime.Today);
                CensusService.LoadCensusTrend();
            }
            if (HasLabor)
            {
                LaborService.LoadLaborDirectCareSummary();
                LaborService.LoadLaborDirectCareTrend();
                LaborService.LoadLaborByCategory();
            }
        }

        private void SetUpObservables()
        {
            FacilitiesService.GetSelectedFacility()
                .Where(x => x != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(facility => SelectedFacility = facility);

            // The lists are kept as they arrive, before their loader clears, so they are there when
            // the load counts as done.
            CensusService.CensusSummaryItems.Where(x => x != null).Subscribe(x => _censusSummaries = x);
            CensusService.CensusByPayerItems.Where(x => x != null).Subscribe(x => _censusByPayer = x);
            CensusService.CensusTrendItems.Where(x => x != null).Subscribe(x => _censusTrend = x);
            LaborService.LaborDirectCareSummaryItems.Where(x => x != null).Subscribe(x => _laborSummaries = x);
            LaborService.LaborDirectCareTrendItems.Where(x => x != null).Subscribe(x => _laborTrend = x);
            LaborService.LaborByCategoryItems.Where(x => x != null).Subscribe(x => _laborByCategory = x);

            // Only the loaders of the sections that are loaded count: the others start true and
            // would never clear.
            var loaders = new List<IObservable<bool>>();
            var errors = new List<IObservable<string>>();
            if (HasCensus)
            {
                loaders.AddRange(new[] { CensusService.CensusSummaryLoader, CensusService.CensusByPayerLoader, CensusService.CensusTrendLoader });
                errors.AddRange(new[] { CensusService.CensusSummaryError, CensusService.CensusByPayerError, CensusService.CensusTrendError });
            }
            if (HasLabor)
            {
                loaders.AddRange(new[] { LaborService.LaborDirectCareSummaryLoader, LaborService.LaborDirectCareTrendLoader, LaborService.LaborByCategoryLoader });
                errors.AddRange(new[] { LaborService.LaborDirectCareSummaryError, LaborService.LaborDirectCareTrendError, LaborService.LaborByCategoryError });
            }
            if (loaders.Count == 0)
            {
                // Nothing to load: no spinner, just the no-access message.
                IsDataLoaded = true;
                // Returning early skips the Success, refresh and selection subscriptions, which
                // would have nothing to wait for.
                return;
            }

            // CombineLatest waits until every loader has emitted once, then reports loaded only
            // while all of them report false. A single loader turning true again makes
            // IsDataLoaded false.
            loaders.CombineLatest(values => values.All(loading => !loading))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(loaded => IsDataLoaded = loaded);
            // Any non-empty error text from any section sets Error; it clears only when every
            // error is null or empty again.
            errors.CombineLatest(values => values.Any(error => !string.IsNullOrEmpty(error)))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(error => Error = error);

            this.WhenAnyValue(vm => vm.IsDataLoaded, vm => vm.Error, (loaded, error) => loaded && !error)
                .ToPropertyEx(this, vm => vm.Success);

            // A finished load or an error ends the pull-to-refresh spinner.
            this.WhenAnyValue(vm => vm.IsDataLoaded, vm => vm.Error, (loaded, error) => loaded || error)
                .Where(done => done)
                .Subscribe(_ => IsRefreshing = false);

            // Runs on each change of facility or Success while both hold. Switching facility
            // reselects everything from the cached lists without reloading, and a finished reload
            // reselects for the current facility.
            this.WhenAnyValue(vm => vm.SelectedFacility, vm => vm.Success, (facility, success) => facility != null && success)
                .Where(ready => ready)
                .Subscribe(_ =>
                {
                    SelectCensus();
                    SelectLabor();
                });
            // Guarded by CensusSuccess, so a period or payer change before a summary is found,
            // when SelectedFacility may still be null, does nothing; SelectCensus draws the trend
            // itself.
            this.WhenAnyValue(vm => vm.SelectedPeriod, vm => vm.Payers).Where(_ => CensusSuccess).Subscribe(_ => SelectCensusTrend());
            this.WhenAnyValue(vm => vm.LaborSelectedPeriod, vm => vm.LaborCategories).Where(_ => LaborSuccess).Subscribe(_ => SelectLaborTrend());
        }

        /// <summary>
        /// Rows are matched by entity id against the selected facility's DW_EntityID; callers run
        /// only once SelectedFacility is set.
        /// </summary>
        private bool OfFacility(int entityId) => entityId == SelectedFacility.DW_EntityID;

        private void SelectCensus()
        {
            // The first summary row for the facility is used; a missing list or row marks the
            // census section as failed for this facility.
            var summary = HasCensus ? _censusSummaries?.Find(x => OfFacility(x.EntityId)) : null;
            CensusSuccess = summary != null;
            if (summary == null)
            {
                // A missing summary is reported only for a user who has census; without the model
                // the section is simply left empty.
                if (HasCensus) AppCenterService.TrackError(new Exception("No census for the facility"),
                    new Dictionary<string, string> { { "Message", "Dashboard census not found" } });
                return;
            }

            // In a custom format "/" is the culture's date separator, so the title's separator
            // follows the device culture.
            CensusTitleString = $"{Const.DailyCensusString} {summary.FullDate:MM/dd/yyyy}";
            CensusOverview = new ObservableCollection<CensusOverviewItem>
            {
                Overview(Const.Actual, summary.ActualCensus, summary.VarianceFromYesterday, trend => trend.ActualCensus),
                Overview(Const.Mcr, summary.MedicareCensus, summary.VarianceFromYesterdayMedicare, trend => trend.MedicareCensus),
                Overview(Const.QMix, summary.QMix, summary.VarianceFromYesterdayQMix, trend => trend.QMix),
            };
            CensusMetrics = new ObservableCollection<CensusMetric>
            {
                new CensusMetric("Admissions", summary.Admissions, QuavenorIconsFont.Admissions),
                new CensusMetric("Readmissions", summary.Readmissions, QuavenorIconsFont.Admissions),
                new CensusMetric("Discharges", summary.Discharges, QuavenorIconsFont.Discharges),
                new CensusMetric("To Hospital", summary.DischargesToHospital, QuavenorIconsFont.HospitalTransfer),
            };
            // A missing by-payer list gives an empty grid with a height of zero instead of
            // throwing.
            CensusByPayerSelectedList = new ObservableCollection<CensusByPayerDto>(_censusByPayer?.Where(x => OfFacility(x.EntityId)) ?? Enumerable.Empty<CensusByPayerDto>());
            PayerGridHeight = CensusByPayerSelectedList.Count * GridRowHeight;
            SelectCensusTrend();
        }

        /// <summary>
        /// Each tile's sparkline is the day series of its own measure, bounded by Max and Min:
        /// values 97, 101 and 99 give 101 and 97.
        /// </summary>
        private CensusOverviewItem Overview(string name, int census, int variance, Func<CensusTrendDto, int> measure)
        {
            var days = CensusSeries(Const.DayFilter, measure);
            return new CensusOverviewItem(name, census, variance, days.Select(x => (int)x.Value).ToArray(), Max(days), Min(days));
        }

        private void SelectLabor()
        {
            var summary = HasLabor ? _laborSummaries?.Find(x => OfFacility(x.EntityId)) : null;
            LaborSuccess = summary != null;
            if (summary == null)
            {
                if (HasLabor) AppCenterService.TrackError(new Exception("No labor for the facility"),
                    new Dictionary<string, string> { { "Message", "Dashboard labor not found" } });
                return;
            }

            LaborTitleString = $"{Const.DailyLaborString} {summary.FullDate:MM/dd/yyyy}";
            LaborOverview = new ObservableCollection<LaborOverviewItem>
            {
                LaborTile(Const.Hppd, summary.ProductiveHPPD.ToString(), trend => trend.ProductiveHPPD),
                LaborTile(Const.Ot, $"{summary.OverTimePercent}%", trend => trend.OverTimePercent),
                LaborTile(Const.Agency, $"{summary.AgencyPercent}%", trend => trend.AgencyPercent),
            };
            LaborByCategorySelectedList = new ObservableCollection<LaborByCategoryDto>(_laborByCategory?.Where(x => OfFacility(x.EntityId)) ?? Enumerable.Empty<LaborByCategoryDto>());
            LaborCategoryGridHeight = LaborByCategorySelectedList.Count * GridRowHeight;
            SelectLaborTrend();
        }

        private LaborOverviewItem LaborTile(string name, string total, Func<LaborTrendDto, double> measure)
        {
            var days = LaborSeries(Const.DayFilter, measure);
            // Labor values keep their fractions in the sparkline, unlike the whole numbers of the
            // census tiles.
            return new LaborOverviewItem(name, total, days.Select(x => x.Value).ToArray(), Max(days), Min(days));
        }

        /// <summary>The facility's trend buckets of one period, oldest first.</summary>
        private List<FlowEntryData> CensusSeries(string quickFilter, Func<CensusTrendDto, int> measure) =>
            (_censusTrend ?? new List<CensusTrendDto>()).Where(x => OfFacility(x.EntityId) && x.QuickFilter == quickFilter)
                .OrderByDescending(x => x.Offset).Select(x => new FlowEntryData(measure(x), x.DPMedium)).ToList();

        /// <summary>
        /// Uses the same filter and order as CensusSeries, with a double measure so fractional
        /// values survive.
        /// </summary>
        private List<FlowEntryData> LaborSeries(string quickFilter, Func<LaborTrendDto, double> measure) =>
            (_laborTrend ?? new List<LaborTrendDto>()).Where(x => OfFacility(x.EntityId) && x.QuickFilter == quickFilter)
                .OrderByDescending(x => x.Offset).Select(x => new FlowEntryData(measure(x), x.DPMedium)).ToList();

        /// <summary>
        /// Max and Min are rounded outward to whole numbers for the chart's integer range: 7.2
        /// gives a Max of 8, and an empty series gives 0 for both.
        /// </summary>
        private static int Max(List<FlowEntryData> series) => series.Count == 0 ? 0 : (int)Math.Ceiling(series.Max(x => x.Value));

        private static int Min(List<FlowEntryData> series) => series.Count == 0 ? 0 : (int)Math.Floor(series.Min(x => x.Value));

        /// <summary>
        /// Any period other than Last4W or LastYear, including an unknown one, falls back to the
        /// day buckets.
        /// </summary>
        private static string QuickFilter(string period) =>
            period == Const.Last4W ? Const.WeekFilter : period == Const.LastYear ? Const.MonthFilter : Const.DayFilter;

        private static FlowSeriesData Series(List<FlowEntryData> series) =>
            new FlowSeriesData(Max(series), Min(series), new ObservableCollection<FlowEntryData>(series));

        private void SelectCensusTrend()
        {
            // Depends on exactly one payer being selected. Filters guarantees this while the names
            // come from Payers itself.
            var payer = Payers.First(x => x.IsSelected).Name;
            Func<CensusTrendDto, int> measure = payer == Const.Mcr ? (Func<CensusTrendDto, int>)(x => x.MedicareCensus)
                : payer == Const.QMix ? x => x.QMix : x => x.ActualCensus;
            // Replacing SelectedPeriodData, rather than changing it in place, raises a single
            // property change for the bound chart.
            SelectedPeriodData = Series(CensusSeries(QuickFilter(SelectedPeriod), measure));
        }

        private void SelectLaborTrend()
        {
            var category = LaborCategories.First(x => x.IsSelected).Name;
            // Same rule as the census trend: the selected category chooses the measure, and HPPD
            // applies when neither of the others matches.
            Func<LaborTrendDto, double> measure = category == Const.Ot ? (Func<LaborTrendDto, double>)(x => x.OverTimePercent)
                : category == Const.Agency ? x => x.AgencyPercent : x => x.ProductiveHPPD;
            LaborSelectedPeriodData = Series(LaborSeries(QuickFilter(LaborSelectedPeriod), measure));
        }
    }
}
