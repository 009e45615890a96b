/*
 * Drives a daily labor report screen. For the date range marked selected, it asks LaborService to
 * load three data sets: a summary, per-employee rows and per-category rows. Each data set reports
 * back through its own loader, error and items observables. Subscriptions wired in the constructor
 * turn those streams into IsDataLoaded, Error and the three raw lists, and once all three lists
 * hold rows, the view model narrows them to the selected facility. Employee rows are then grouped
 * by reporting category group and category with HPPD totals, and the summary becomes three
 * LaborOverview entries. On return from the filter page, a changed date range reloads from the
 * service, while a changed facility only reselects from the lists already loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using DynamicData;
using Quavenor.Helpers;
using Quavenor.Models;
using Quavenor.Rest.Dto;
using Quavenor.Services;
using MoreLinq;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;

namespace Quavenor.ViewModels.Reports
{
    /// <summary>
    /// State is published through ReactiveUI attributes, so assigning a [Reactive] property raises
    /// the change notifications that the pipelines in SetUpObservables listen to.
    /// </summary>
    public class ReportDailyLaborViewModel : NavigationViewModelBase
    {
        #region Services
        private INavigationService NavigationService { get; }
        private IFacilitiesService FacilitiesService { get; }
        private IAppCenterService AppCenterService { get; }
        private ILaborService LaborService { get; }
        #endregion
        
        #region Bool
        /// <summary>
        /// Set by any of the three service error streams, by failures during facility selection and
        /// by a failing facility subscription. Cleared by retry and by a selection pass that
        /// completes.
        /// </summary>
        [Reactive] public bool Error { get; private set; }
        [ObservableAsProperty] public bool Success { get; }
        /// <summary>
        /// True when none of the three loaders reports loading. Retry sets it to false before
        /// reloading.
        /// </summary>
        [Reactive] public bool IsDataLoaded { get; set; }
        /// <summary>
        /// Derived in SetUpObservables from the two selected lists and LaborSummary.
        /// </summary>
        [ObservableAsProperty] public bool NoResults { get; }
        #endregion
                    
        /// <summary>
        /// Selected facility
        /// </summary>
        [Reactive] private FacilityDto SelectedFacility { get; set; }
        /// <summary>
        /// List of date ranges
        /// </summary>
        [Reactive] public ObservableCollection<DateRangeItem> DateRanges { get; set; }
        
        #region Commands
        /// <summary>
        /// Launch the filter for this screen
        /// </summary>
        public DelegateCommand LaunchFilterCommand => new DelegateCommand(OnLaunchFilterCommandExecuted);
        /// <summary>
        /// Bound to the error view. Runs ExecuteRefreshCommand.
        /// </summary>
        public ICommand RetryCommand { get; }
        #endregion
        
        
        /// <summary>
        /// Selected date range
        /// </summary>
        [ObservableAsProperty] public string SelectedDateRangeValue { get; }
        
        /// <summary>
        /// List of labor overview items to display on the screen
        /// </summary>
        public ObservableCollection<LaborOverviewItem> LaborOverview { get; }

        /// <summary>
        /// Selected labor summary
        /// </summary>
        [Reactive] public LaborSummaryDto LaborSummary { get; set; }
        
        /// <summary>
        /// List of labor summaries
        /// </summary>
        [Reactive] public List<LaborSummaryDto> LaborSummaryList { get; set; } 
        
        /// <summary>
        /// Raw per-employee rows for every facility in the selected range, replaced whenever the
        /// service emits a non-null list.
        /// </summary>
        [Reactive] public List<LaborByEmployeeDto> LaborByEmployeeList { get; set; }
        
        /// <summary>
        /// Holds category rows for the selected facility only. Being readonly, it is filled and
        /// cleared in place rather than replaced.
        /// </summary>
        public readonly ObservableCollection<LaborByCategoryDto> LaborByCategorySelectedList;
        [Reactive] public List<LaborByEmployeeDto> LaborByEmployeeSelectedList { get; set; }
        /// <summary>
        /// One group item per reporting category group of the selected facility, rebuilt on each
        /// selection pass.
        /// </summary>
        [Reactive] public ObservableCollection<LaborReportingCategoryGroupItem> ReportingGroupList { get; set; }

        /// <summary>
        /// Raw category rows for every facility in the range. Each category's variance is looked up
        /// from its filtered copy.
        /// </summary>
        [Reactive] public List<LaborByCategoryDto> LaborByCategory { get; set; }
        /// <summary>
        /// Every list is created before SetUpObservables runs. Those pipelines emit an initial
        /// value at once and read Count on these lists, which would throw on null.
        /// </summary>
        public ReportDailyLaborViewModel(
            INavigationService navigationService,
            IAppCenterService appCenterService,
            ILaborService laborService,
            IFacilitiesService facilitiesService)
        {
            LaborOverview = new ObservableCollection<LaborOverviewItem>();
            LaborSummaryList = new List<LaborSummaryDto>();
            LaborByEmployeeList = new List<LaborByEmployeeDto>();
            LaborByEmployeeSelectedList = new List<LaborByEmployeeDto>();
            ReportingGroupList = new ObservableCollection<LaborReportingCategoryGroupItem>();
            LaborByCategory = new List<LaborByCategoryDto>();
            LaborByCategorySelectedList = new ObservableCollection<LaborByCategoryDto>();
            NavigationService = navigationService;
            FacilitiesService = facilitiesService;
            AppCenterService = appCenterService;
            LaborService = laborService;
            
            // Retry reuses the same load path as a first visit, after resetting the status flags.
            RetryCommand = new Xamarin.Forms.Command(ExecuteRefreshCommand);

            // Yesterday starts selected. Every range lookup uses First(x => x.IsSelected), so at
            // least one entry must stay selected or those calls throw.
            DateRanges = new ObservableCollection<DateRangeItem>(new List<DateRangeItem>
            {
                new DateRangeItem("Yesterday", true), 
                new DateRangeItem("This Week", false),
                new DateRangeItem("Last Week", false),
                new DateRangeItem("This Month", false),
                new DateRangeItem("Last Month", false),
            });
            
            SubscribeToSelectedFacility();
            SetUpObservables();
        }

        #region Commands
        /// <summary>
        /// Error view's retry handling 
        /// </summary>
        private void ExecuteRefreshCommand()
        {
            // Resetting both flags drops Success to false until the loader streams report that
            // loading has finished again.
            Error = false;
            IsDataLoaded = false;
            LaborByEmployeeSelectedList.Clear();
            SubscribeToLoadData();
        }

        /// <summary>
        /// Launch the filter if a user presses that button
        /// </summary>
        private async void OnLaunchFilterCommandExecuted() =>
            await NavigationService.NavigateAsync("Filter", new NavigationParameters
            {
                { "FilterList", new[] { Const.Filter.Facility.ToString(), Const.Filter.DateRange.ToString()} },
                { "SelectedFacility", SelectedFacility },
                { "DateRangeList", DateRanges }
            },true);
        #endregion

        /// <summary>
        /// Reset item lists back to empty lists
        /// </summary>
        private void ClearItems()
        {
            // The lists are emptied in place, so the property references do not change and no
            // WhenAnyValue pipeline fires from this call. New data arrives by assignment from the
            // service item streams.
            LaborSummaryList?.Clear();
            LaborByEmployeeList?.Clear();
            LaborByCategory?.Clear();
        }
        
        /// <summary>
        /// Reset selected item lists back to empty lists
        /// </summary>
        private void ClearSelectedItems()
        {
            // Setting LaborSummary to null empties LaborOverview through its pipeline and makes
            // NoResults recompute.
            LaborSummary = null;
            LaborByCategorySelectedList.Clear();
            LaborByEmployeeSelectedList.Clear();
            ReportingGroupList.Clear();
        }
        
        #region Observable subscriptions
        /// <summary>
        /// The three loads receive the start and end dates of the selected range. Their rows,
        /// loading flags and errors come back through the LaborService observables subscribed in
        /// SetUpObservables.
        /// </summary>
        private void SubscribeToLoadData()
        {
            ClearItems();
            LaborService.LoadLaborSummary(DateRanges.First(x => x.IsSelected).StartDate, DateRanges.First(x => x.IsSelected).EndDate);
            LaborService.LoadLaborByEmployees(DateRanges.First(x => x.IsSelected).StartDate, DateRanges.First(x => x.IsSelected).EndDate);
            LaborService.LoadLaborByCategory(DateRanges.First(x => x.IsSelected).StartDate, DateRanges.First(x => x.IsSelected).EndDate);
        }
        /// <summary>
        /// Sets up reactive changes that perform specified tasks
        /// </summary>
        private void SetUpObservables()
        {
            /*
             * Stream data from facility selected from the header
             * Stores it in the shared facility service
             */
            this
                .WhenAnyValue(vm => vm.SelectedFacility)
                .Where(x => x != null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => FacilitiesService.SetSelectedFacility(x))
                .Subscribe();
            
            /* 
             * Take each observable and see if at least one is loading or not
             * Happens each time filter is changed 
             */
            this.WhenAnyObservable(
                    x => x.LaborService.LaborSummaryLoader,
                    x => x.LaborService.LaborByCategoryLoader,
                    x => x.LaborService.LaborByEmployeeLoader,
                    (laborSummaryLoader, laborByCategoryLoader, laborByEmployeeLoader) =>
                        laborSummaryLoader == false && laborByCategoryLoader == false && laborByEmployeeLoader == false)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x =>
                    {
                        // The combined value appears once each loader stream has produced a value.
                        // It is true only when all three report false, so a single loader still
                        // running keeps it false.
                        IsDataLoaded = x;
                    })
                .Subscribe();
            
            /*
             * Listens to each service error to show the error view
             */
            this.WhenAnyObservable(
                    x => x.LaborService.LaborSummaryError,
                    x => x.LaborService.LaborByEmployeeError,
                    x => x.LaborService.LaborByCategoryError,
                    (laborSummaryError, laborByEmployeeError, laborByCategoryError) =>
                        !string.IsNullOrEmpty(laborSummaryError) || !string.IsNullOrEmpty(laborByEmployeeError) || !string.IsNullOrEmpty(laborByCategoryError))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x =>
                {
                    // A non-empty message from any of the three services shows the error view. All
                    // three must be null or empty for Error to clear here.
                    Error = x;
                })
                .Subscribe();
            
            /*
             * Listens to each delegate getting its respective list and setting it to the view model
             */
            this
                .WhenAnyObservable(
                    x => x.LaborService.LaborSummaryItems)
                .Where(x => x != null)
                .Do(x =>
                {
                    // Null emissions are filtered out, so the last non-null list stays in place.
                    // The assignment replaces the reference, which the list-readiness pipeline
                    // below observes.
                    LaborSummaryList = x;
                })
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe();
            
            this
                .WhenAnyObservable(
                    x => x.LaborService.LaborByEmployeeItems)
                .Where(x => x != null)
                .Do(x =>
                {
                    // Same handling as the summary stream: only non-null lists replace the
                    // property.
                    LaborByEmployeeList = x;
                })
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe();
            
            this
                .WhenAnyObservable(
                    x => x.LaborService.LaborByCategoryItems)
                .Where(x => x != null)
                .Do(x =>
                {
                    // Same handling for category rows, whose new reference also feeds the
                    // readiness check.
                    LaborByCategory = x;
                })
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe();    
            
            /*
             * Listens to when the lists are loaded up and triggers the call to select the proper items
             * from the selected facility
             */
            this
                .WhenAnyValue(
                    vm => vm.LaborSummaryList,
                    vm => vm.LaborByEmployeeList,
                    vm => vm.LaborByCategory,
                    (laborSummaryList, laborByEmployeeList, laborByCategory) =>
                        laborSummaryList.Count > 0 && laborByEmployeeList.Count > 0 && laborByCategory.Count > 0)
                .Where(x => x)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x =>
                    {
                        // Runs only when all three lists hold rows. On reload, ClearItems leaves
                        // every count at 0, so the summary and employee assignments each evaluate
                        // false, and only the last of the three assignments produces true and a
                        // selection pass.
                        SelectDataFromSelectedFacility();
                    })
                .Subscribe();
            
            /*
             * Listens to dates changes and changes the date range value
             */
            this
                .WhenAnyValue(vm => vm.DateRanges)
                .Select(dateRanges => dateRanges.First(x => x.IsSelected).Name)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm => vm.SelectedDateRangeValue);
            
            /*
             * Listens for loading data and error changes to update success 
             */
            this.WhenAnyValue(vm => vm.IsDataLoaded, vm => vm.Error, (isDataLoaded, error) => isDataLoaded && !error)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm => vm.Success);
            
            /*
             * Listens to all the lists and checks to see if all of them have items in them.  If not, NoResults is set
             */
            this.WhenAnyValue(
                    vm => vm.LaborByCategorySelectedList,
                    vm => vm.LaborByEmployeeSelectedList,
                    vm => vm.LaborSummary,
                    (categoryList, employeeList, summary) =>
                        categoryList.Count <= 0 && employeeList.Count <= 0 && summary == null)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, x => x.NoResults);

            /*
             * Builds the labor overview list based on selected facility
             */
            this.WhenAnyValue(vm => vm.LaborSummary)
                .Select(labor =>
                {
                    // A null summary yields an empty list, which clears LaborOverview.
                    var list = new List<LaborOverviewItem>();

                    if (labor == null)
                    {
                        return list;
                    }
                    
                    // HPPD is formatted with the current culture. The percentages are
                    // interpolated, so an OverTimePercent of 4.5 shows as "4.5%" in a culture with
                    // a dot separator.
                    list.Add(new LaborOverviewItem("HPPD", labor.ProductiveHPPD.ToString(CultureInfo.CurrentCulture)));
                    list.Add(new LaborOverviewItem("Overtime", $"{labor.OverTimePercent}%"));
                    list.Add(new LaborOverviewItem("Agency", $"{labor.AgencyPercent}%"));
                    
                    return list;
                })
                .Do(list =>
                {
                    // Clear then AddRange keeps the collection instance the view is bound to.
                    LaborOverview.Clear();
                    LaborOverview.AddRange(list);
                })
                .Subscribe();
        }
        
        /// <summary>
        /// Given the selected facility, find the proper information from the lists to set into the lists to bind
        /// </summary>
        private void SelectDataFromSelectedFacility()
        {
            // Runs on the calling thread before the dispatch, so the selected state is already
            // empty when the queued work starts.
            ClearSelectedItems();

            // The remaining work is queued to the main thread because it fills collections bound
            // to the view.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                /* Labor Summary */
                try
                {
                    // Matches on the facility's DW_EntityID, and Find yields null when no row
                    // matches. A null SelectedFacility throws here, and the exception is turned
                    // into Error.
                    LaborSummary =
                        LaborSummaryList.Find(laborSummary => laborSummary.EntityId == SelectedFacility.DW_EntityID);
                }
                catch
                {
                    Error = true;
                }

                try
                {
                    // A missing summary is logged and sets Error, but it does not stop the
                    // category and employee steps.
                    if (LaborSummary == null)
                    {
                        Error = true;
                        AppCenterService.TrackError(new Exception("Error getting Daily Labor Report data"),
                            new Dictionary<string, string> {{"Message", $"No Daily Labor Report info for facility {SelectedFacility.FacName}"}});            
                    }
            
                    /* Labor By Category */
                    if (LaborByCategory != null && LaborByCategory.Count != 0)
                    {
                        // Keeps only category rows whose EntityId matches the facility. The
                        // employee step reads each category's variance from these rows.
                        LaborByCategorySelectedList.AddRange(LaborByCategory.Where(c => c.EntityId == SelectedFacility.DW_EntityID));
                    }
                    
                    // Without category rows, the employee grouping is skipped and the pass ends
                    // with Error set.
                    if (LaborByCategorySelectedList == null || LaborByCategorySelectedList.Count == 0)
                    {
                        Error = true;
                        AppCenterService.TrackError(new Exception("Error getting Daily Labor data"),
                            new Dictionary<string, string> {{"Message", $"No Labor Category info for facility {SelectedFacility.FacName}"}});    
                        return;
                    }

                    /* Labor By Employee */
                    if (LaborByEmployeeList != null && LaborByEmployeeList.Count != 0)
                    {
                        LaborByEmployeeSelectedList.AddRange(
                            LaborByEmployeeList.Where(employee => employee.EntityId == SelectedFacility.DW_EntityID));

                        // Takes one entry per distinct group name, ordered by
                        // ReportingCategoryGroupSortOrder, and DistinctBy keeps the first row seen
                        // for each group. For example, rows Nursing(1), Support(2), Nursing(1)
                        // yield Nursing then Support.
                        foreach (var group in LaborByEmployeeSelectedList.DistinctBy(x => x.ReportingCategoryGroup).OrderBy(x => x.ReportingCategoryGroupSortOrder).Select(x => x.ReportingCategoryGroup).ToList())
                        {
                            // The group's sort order comes from its first employee row, so if rows
                            // of one group disagree, the first wins.
                            var sortOrder = LaborByEmployeeSelectedList.Find(x => x.ReportingCategoryGroup == group).ReportingCategoryGroupSortOrder;
                            // Keeps one representative row per reporting category inside the
                            // group, ordered by ReportingCategorySortOrder.
                            var catList = new ObservableCollection<LaborByEmployeeDto>(LaborByEmployeeSelectedList.Where(x => x.ReportingCategoryGroup == group).DistinctBy(x => x.ReportingCategory).OrderBy(x => x.ReportingCategorySortOrder));
                            var employeeCatList = new ObservableCollection<LaborReportingCategoryItem>();
                            foreach (var category in catList)
                            {
                                var cat = category.ReportingCategory;
                                var catSortOrder = category.ReportingCategorySortOrder;

                                // All employee rows of this group and category, which become the
                                // category item's employee list.
                                var employeeList =
                                    new ObservableCollection<LaborByEmployeeDto>(
                                        LaborByEmployeeSelectedList.Where(x =>
                                            x.ReportingCategoryGroup == group && x.ReportingCategory == cat));

                                // Sums ProductiveHPPD over the category's employee rows and rounds
                                // to two places. For example, 1.234 + 2.345 = 3.579 becomes 3.58.
                                var catProdHppd = LaborByEmployeeSelectedList.Where(x => x.ReportingCategory == cat && x.ReportingCategoryGroup == group)
                                    .Select(x => x.ProductiveHPPD).Sum();
                                catProdHppd = Math.Round(catProdHppd, 2);
                                
                                // First throws when no selected category row has this Category
                                // name. The catch below turns that into Error, and groups added
                                // before the throw stay in ReportingGroupList.
                                var catVarProdHppd = LaborByCategorySelectedList.First(x => x.Category == cat).VarianceFromBudgetProductiveHPPD;

                                // catList is already distinct by ReportingCategory, so this Where
                                // matches only the current row, adding one category item per
                                // category.
                                employeeCatList.AddRange(catList.Where(x => x.ReportingCategory == category.ReportingCategory)
                                    .Select(x => new LaborReportingCategoryItem(cat,catSortOrder, employeeList, catProdHppd, catVarProdHppd)));
                            }

                            // The group totals add up the already rounded category values, and the
                            // HPPD total is rounded again to their two places. A group total can
                            // therefore differ slightly from rounding the raw employee sum.
                            var prodHppd = Math.Round(employeeCatList.Select(x => x.ProductiveHppd)
                                .Sum(), 2);
                            
                            // Category variances are summed as stored, with no rounding step.
                            var varHppd = employeeCatList.Select(x => 
                                x.VarianceFromBudgetProductiveHppd)
                                .Sum();
                            
                            var observableGroup =
                                new LaborReportingCategoryGroupItem(group, sortOrder, employeeCatList, prodHppd, varHppd);
                            
                            // Groups are appended in their sort order, which is the order the view
                            // receives them.
                            ReportingGroupList.Add(observableGroup);
                        }
                    }
                    
                    // An empty group list, such as when the facility has no employee rows, is
                    // logged and sets Error.
                    if (ReportingGroupList == null || ReportingGroupList.Count == 0)
                    {
                        Error = true;
                        AppCenterService.TrackError(new Exception("Error getting Daily Labor Report data"),
                            new Dictionary<string, string> {{"Message", $"No Daily Labor info for facility {SelectedFacility.FacName}"}});
                        return;
                    }
                }
                catch
                {
                    // Any exception in the category or employee steps ends the pass with Error set
                    // and without tracking.
                    Error = true;
                    return;
                }

                // Reached only when categories and groups were found. This clears any Error set
                // earlier, including the flag from a missing summary.
                Error = false;
            });
        }
        #endregion
        
        /// <summary>
        /// Subscribes to a change to the selected facility in the header
        /// And when it changes sends that selection into the screen's SelectedFacility to handle local logic
        /// </summary>
        private void SubscribeToSelectedFacility()
        {
            // The service's facility stream feeds SelectedFacility, ignoring null values and the
            // instance already selected.
            FacilitiesService.GetSelectedFacility().Subscribe(
                facility =>
                {
                    if (facility == null)
                    {
                        return;
                    }

                    // Compares references. Reassigning the current instance would push it back to
                    // FacilitiesService through the first pipeline in SetUpObservables.
                    if (facility == SelectedFacility)
                    {
                        return;
                    }

                    SelectedFacility = facility;
                },
                ex =>
                {
                    // After onError, this subscription receives no further facilities. The failure
                    // is shown as Error and tracked.
                    Error = true;

                    AppCenterService.TrackError(ex,
                        new Dictionary<string, string> {{"Message", "Error in subscription of GetSelectedFacility"}});
                },
                () => { /* complete */ }
            );
        }

        /// <summary>
        /// When navigated to this page from the nav bar
        /// </summary>
        /// <param name="parameters"></param>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            switch(parameters.GetNavigationMode())
            {
                // A new navigation loads everything for the current range. A back navigation
                // carries the filter results.
                case NavigationMode.New:
                    SubscribeToLoadData();
                    AppCenterService.TrackEvent("Tabs - Reports - Daily Labor Screen");
                    break;
                
                case NavigationMode.Back:
                    GetParams(parameters);
                    break;

                default:
                    // Any navigation mode other than New and Back throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// When navigated from this page when the nav bar is clicked
        /// </summary>
        /// <param name="parameters"></param>
        public override void OnNavigatedFrom(INavigationParameters parameters) { }

        /// <summary>
        /// Gets navigation parameters
        /// </summary>
        /// <param name="parameters">Parameters supplied by navigation</param>
        private void GetParams(IParameters parameters)
        {
            var facilityChanged = false;
            var dateRangeChanged = false;

            // The filter returns the facility by name, which is looked up in the service's
            // facility list. The change test compares DW_EntityID, so previousFacility must not be
            // null and the name must match a known facility, or this block throws.
            if (parameters.ContainsKey("SelectedFacility"))
            {
                var previousFacility = SelectedFacility;
                var newFacility = FacilitiesService.GetFacilities().Value.Find(x => x.FacName == (string) parameters["SelectedFacility"]);
                facilityChanged = previousFacility.DW_EntityID != newFacility.DW_EntityID;
                SelectedFacility = newFacility;
            }
            
            if (parameters.ContainsKey("DateRangeList"))
            {
                // Only the selected names are compared, so Yesterday against This Week counts as a
                // change. The returned collection then replaces DateRanges, which refreshes
                // SelectedDateRangeValue.
                var filterDateRange = ((ObservableCollection<DateRangeItem>) parameters["DateRangeList"])
                    .First(x => x.IsSelected).Name;
                var currentDateRange = DateRanges.First(x => x.IsSelected).Name;
                dateRangeChanged = filterDateRange != currentDateRange;
                DateRanges = (ObservableCollection<DateRangeItem>) parameters["DateRangeList"];
            }
            
            if (facilityChanged || dateRangeChanged)
            {
                // Filter use is tracked only when the facility or the range actually changed.
                AppCenterService.TrackEvent("Report - Daily Labor Screen - Filter",
                    new Dictionary<string, string>
                        {{"Facility", SelectedFacility.FacName}, {"DateRange", DateRanges.First(x => x.IsSelected).Name}});
            }
            
            // A new range needs fresh data, and once the three lists reload, the readiness
            // pipeline also reselects for any new facility. A facility change alone reuses the
            // loaded lists; for example, switching facilities while This Week stays selected goes
            // straight to SelectDataFromSelectedFacility.
            if (dateRangeChanged)
            {
                SubscribeToLoadData();
            }
            else if (facilityChanged)
            {
                SelectDataFromSelectedFacility();
            }
        }
    }
}
