/*
 * Loads progress notes for the facility and time window the user has chosen, then narrows them by
 * note type and by keywords found in the note text. The selected facility comes from
 * FacilitiesService, and each new one starts a request on ClinicalService. The service's loading,
 * error and item streams then feed IsDataLoaded, Error and ProgressNotesList. Replacing
 * ProgressNotesList rebuilds the suggested keywords, the note type checklist and SearchResults,
 * and any later change to the keyword or note type selection reruns FilterList. The Filter page
 * returns its choices on back navigation, where GetParams decides between reloading from the
 * service and refiltering locally.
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
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace Quavenor.ViewModels.Apps
{
    public class AppProgressNotesLookupViewModel : NavigationViewModelBase
    {
        /// <summary>
        /// Holds the subscription to FacilitiesService.GetSelectedFacility made in
        /// SubscribeToSelectedFacility.
        /// </summary>
        private IDisposable _facilityDisposable;
        /// <summary>
        /// Of the ClinicalService subscriptions, only the error stream's is stored here; the others
        /// are not kept.
        /// </summary>
        private List<IDisposable> _clinicalServiceDisposableList;

        private IAppCenterService AppCenterService { get; }
        private IClinicalService ClinicalService { get; }
        private INavigationService NavigationService { get; }
        private IFacilitiesService FacilitiesService { get; }

        [Reactive]
        public string SearchTerm { get; set; }

        [Reactive]
        public bool ShowSelectedKeywords { get; set; }

        [Reactive]
        public bool ShowSuggestedKeywordList { get; set; }

        [Reactive]
        public int SuggestedKeywordListHeight { get; private set; }

        [Reactive]
        public ObservableCollection<ProgressNoteDto> SearchResults { get; set; }

        [Reactive]
        public ObservableCollection<ProgressNoteDto> ProgressNotesList { get; set; }

        [Reactive]
        public bool Error { get; private set; }

        [ObservableAsProperty]
        public bool Success { get; }

        [ObservableAsProperty]
        public bool ShowList { get; }

        [Reactive]
        public bool IsDataLoaded { get; set; }

        [Reactive]
        private FacilityDto SelectedFacility { get; set; }

        [Reactive]
        public string SelectedKeyword { get; set; }

        [Reactive]
        public ObservableCollection<string> SelectedKeywordList { get; set; }

        [Reactive]
        public ObservableCollection<string> PredefinedKeywordList { get; set; }

        [Reactive]
        public ObservableCollection<MultiSelectItem> NoteTypesList { get; set; }

        [Reactive]
        public ObservableCollection<DateRangeItem> DateRanges { get; set; }

        public ReactiveCommand<ProgressNoteDto, INavigationResult> SelectProgressNoteCommand { get; }
        public ICommand RetryCommand { get; }
        public ICommand SearchCommand { get; }
        /// <summary>
        /// Both properties build a new command object each time they are read.
        /// </summary>
        public DelegateCommand LaunchFilterCommand => new DelegateCommand(OnLaunchFilterCommandExecuted);
        public ICommand RemoveKeywordCommand => new Command<string>(OnRemoveKeywordCommandExecuted);

        public AppProgressNotesLookupViewModel(
            IAppCenterService appCenterService,
            INavigationService navigationService,
            IFacilitiesService facilitiesService,
            IClinicalService clinicalService)
        {
            SearchResults = new ObservableCollection<ProgressNoteDto>();
            ProgressNotesList = new ObservableCollection<ProgressNoteDto>();
            SelectedKeywordList = new ObservableCollection<string>();
            PredefinedKeywordList = new ObservableCollection<string>();
            NoteTypesList = new ObservableCollection<MultiSelectItem>();
            _clinicalServiceDisposableList = new List<IDisposable>();

            AppCenterService = appCenterService;
            NavigationService = navigationService;
            FacilitiesService = facilitiesService;
            ClinicalService = clinicalService;

            SelectProgressNoteCommand = ReactiveCommand.CreateFromTask<ProgressNoteDto, INavigationResult>(
                progressNote => ExecuteSelectProgressNoteCommand(progressNote));
            RetryCommand = new Command(ExecuteRefreshCommand);
            SearchCommand = new Command(ExecuteSearchCommand);

            // The third argument is read back as Days and is passed to the service as the window
            // length, so 24, 72 and 168 cover one, three and seven days. The first entry starts
            // selected, which SubscribeToLoadData needs because it takes the first selected item.
            DateRanges = new ObservableCollection<DateRangeItem>
            {
                new DateRangeItem("24 Hours", true, 24),
                new DateRangeItem("3 Days", false, 72),
                new DateRangeItem("7 Days", false, 168),
            };

            // The observables are wired before the facility subscription, so a facility delivered
            // at once by the service already finds the item, loader and error pipelines in place.
            SetUpObservables();
            SubscribeToSelectedFacility();
        }

        private void OnRemoveKeywordCommandExecuted(string keyword)
        {
            SelectedKeywordList.Remove(keyword);
            // Replacing the collection with a copy changes the property reference, which is what
            // makes the SelectedKeywordList observers rerun FilterList and update
            // ShowSelectedKeywords; Remove alone only edits the same instance.
            SelectedKeywordList = new ObservableCollection<string>(SelectedKeywordList);
        }

        /// <summary>
        /// Keywords must be non-empty after Util.TrimPunctuation, a single word and not already
        /// chosen, compared without regard to case. For example, with "fall" already selected,
        /// "Fall" is refused with a toast and the list is left as it was.
        /// </summary>
        private void AddKeywordToSelectedList(string keyword)
        {
            var trimmedKeyword = Util.TrimPunctuation(keyword);
            if (string.IsNullOrEmpty(trimmedKeyword))
            {
                return;
            }

            if (trimmedKeyword.Split(' ').Length > 1)
            {
                Application.Current.MainPage.DisplayToastAsync("Keyword can't have spaces");
                return;
            }

            if (SelectedKeywordList.Select(x => x.ToLower()).Contains(trimmedKeyword.ToLower()))
            {
                Application.Current.MainPage.DisplayToastAsync(trimmedKeyword + " is already chosen");
                return;
            }

            SelectedKeywordList.Add(trimmedKeyword);
            // As in OnRemoveKeywordCommandExecuted, the copy is what triggers refiltering.
            // Clearing SearchTerm empties the entry once the keyword is accepted.
            SelectedKeywordList = new ObservableCollection<string>(SelectedKeywordList);
            SearchTerm = string.Empty;
        }

        private void ExecuteSearchCommand()
        {
            // A term equal to a suggested keyword after trimming and lowering, such as " Fall "
            // against "fall", is not added here. A null SearchTerm yields null, matches nothing,
            // and is passed on as an empty string that AddKeywordToSelectedList rejects.
            if (!PredefinedKeywordList.Any(x => x.ToLower().Equals(SearchTerm?.Trim().ToLower())))
            {
                AddKeywordToSelectedList(SearchTerm ?? string.Empty);
            }
        }

        private async void OnLaunchFilterCommandExecuted()
        {
            // The Filter page opens only once data has loaded without an error, so
            // SelectedFacility, NoteTypesList and DateRanges hold loaded values when they are
            // handed over.
            if (!Success)
            {
                return;
            }

            await NavigationService.NavigateAsync("Filter", new NavigationParameters
            {
                { "FilterList", new[] { Const.Filter.Facility.ToString(), Const.Filter.Region.ToString(), Const.Filter.Portfolio.ToString(), Const.Filter.DateRange.ToString(), Const.Filter.NoteType.ToString() } },
                { "SelectedFacility", SelectedFacility },
                { "NoteTypesList", NoteTypesList },
                { "DateRangeList", DateRanges }
            }, true, true);
        }

        private void ExecuteRefreshCommand()
        {
            Error = false;
            IsDataLoaded = false;
            // The list is cleared in place and not replaced, so the ProgressNotesList observer does
            // not fire. The old SearchResults stay visible until new data arrives.
            ProgressNotesList.Clear();
            SubscribeToLoadData();
        }

        private Task<INavigationResult> ExecuteSelectProgressNoteCommand(ProgressNoteDto progressNote)
        {
            // The whole DTO is passed, although the key is "ProgressNoteId".
            var parameters = new NavigationParameters { { "ProgressNoteId", progressNote } };
            return NavigationService.NavigateAsync("ProgressNoteDetail", parameters);
        }

        private void SubscribeToLoadData()
        {
            // The result is not returned here; it arrives through the ClinicalService loader,
            // error and item streams subscribed to in SetUpObservables. SelectedFacility must be
            // non-null, and First throws if no date range is selected.
            ClinicalService.LoadClinicalProgressNotesByEntity(SelectedFacility.DW_EntityID, DateRanges.First(x => x.IsSelected).Days);    
        }

        private IEnumerable<ProgressNoteDto> FilterNoteTypes()
        {
            // The selection is evaluated lazily for each note. If no note type is checked, every
            // note is filtered out.
            var selectedNoteTypes = NoteTypesList.Where(x => x.IsChecked).Select(x => x.Text);
            return ProgressNotesList.Where(x => selectedNoteTypes.Contains(x.ProgressNoteType));
        }

        private void SetUpObservables()
        {
            // Skip(1) drops the first non-null facility, which is the one received from
            // FacilitiesService itself. Only later changes, such as a facility chosen on the
            // Filter page, are written back to the service.
            this.WhenAnyValue(vm => vm.SelectedFacility)
                .Where(x => x != null)
                .Skip(1)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => FacilitiesService.SetSelectedFacility(x))
                .Subscribe();

            this.WhenAnyValue(x => x.SelectedKeyword)
                .Where(x => !string.IsNullOrEmpty(x))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(keyword => AddKeywordToSelectedList(keyword))
                .Subscribe();

            // Recomputed only when the list height changes. Because SearchTerm?.Trim().Length is
            // null for a null term, and null != 0 is true, a null term counts as non-empty here.
            this.WhenAnyValue(vm => vm.SuggestedKeywordListHeight)
                .Select(_ => SuggestedKeywordListHeight > 0 && SearchTerm?.Trim().Length != 0)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => ShowSuggestedKeywordList = x)
                .Subscribe();

            // WhenAnyValue also emits the initial empty list, so FilterList and the analytics
            // event run once during construction. Do runs before ObserveOn, so FilterList runs on
            // the thread that set the property.
            this.WhenAnyValue(x => x.SelectedKeywordList)
                .Do(selectedKeywordList =>
                {
                    FilterList();

                    var keywords = string.Join(",", selectedKeywordList);
                    AppCenterService.TrackEvent("Apps - Progress Notes Lookup Screen - Search Keyword", new Dictionary<string, string>
                    {
                        { "Keywords", keywords },
                    });
                })
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe();

            this.WhenAnyValue(x => x.SelectedKeywordList)
                .Select(keywordsList => keywordsList != null && keywordsList.Count > 0)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => ShowSelectedKeywords = x)
                .Subscribe();

            // The loader stream reports whether a load is in progress, so IsDataLoaded is its
            // negation and becomes true when loading ends.
            this.WhenAnyObservable(vm => vm.ClinicalService.ClinicalProgressNotesByEntityLoader)
                .Select(progressNotesLoader => !progressNotesLoader)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => IsDataLoaded = x)
                .Subscribe();

            _clinicalServiceDisposableList.Add(this.WhenAnyObservable(vm => vm.ClinicalService.ClinicalProgressNotesByEntityError)
                .Select(progressNotesError => !String.IsNullOrEmpty(progressNotesError))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => Error = x)
                .Subscribe());

            // Null item sets are ignored, and the previous ProgressNotesList stays in place.
            this.WhenAnyObservable(vm => vm.ClinicalService.ClinicalProgressNotesByEntityItems)
                .Where(x => x != null)
                .Do(x =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Replacing the collection rather than editing it is what fires the
                        // ProgressNotesList observer, which rebuilds keywords, note types and
                        // SearchResults. Adding items to the existing collection would change
                        // nothing downstream.
                        ProgressNotesList = new ObservableCollection<ProgressNoteDto>(x);
                    });
                })
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe();

            // An empty or null list is filtered out, so a load that returns no notes leaves
            // SearchResults, the suggested keywords and the note types as they were.
            this.WhenAnyValue(vm => vm.ProgressNotesList)
                .Where(x => x != null && x.Count > 0)
                .Do(x =>
                {
                    SearchResults = new ObservableCollection<ProgressNoteDto>(ProgressNotesList);

                    // KeyWords is a comma-separated string per note. For example, "Fall,Skin" on
                    // one note and "fall" on another give the sorted, distinct list ["fall",
                    // "skin"].
                    var keywords = ProgressNotesList.Select(pn => pn.KeyWords).Where(kw => !string.IsNullOrEmpty(kw));
                    var wordsList = new List<string>();
                    foreach (var keyword in keywords)
                    {
                        wordsList.AddRange(keyword.Split(','));
                    }

                    PredefinedKeywordList = new ObservableCollection<string>(wordsList.Select(kw => kw.ToLower()).Distinct().OrderBy(kw => kw));

                    var noteTypes = ProgressNotesList.Select(pn => pn.ProgressNoteType).Distinct().ToList();
                    // All is also true for an empty list, so the first load always takes this
                    // branch and builds items with MultiSelectItem's default state.
                    if (NoteTypesList.All(noteType => noteType.IsChecked))
                    {
                        NoteTypesList = new ObservableCollection<MultiSelectItem>(noteTypes.Select(noteType => new MultiSelectItem(noteType)));
                    }
                    else if (NoteTypesList.Any(noteType => noteType.IsChecked))
                    {
                        // When only some types were checked, each surviving type keeps its
                        // previous state by Text and a type seen for the first time starts
                        // unchecked. For example, old {A checked, B unchecked} with new types A
                        // and C gives A checked and C unchecked.
                        NoteTypesList = new ObservableCollection<MultiSelectItem>(noteTypes.Select(newNoteType =>
                        {
                            var isChecked = NoteTypesList.FirstOrDefault(noteType => noteType.Text == newNoteType)?.IsChecked == true;
                            return new MultiSelectItem(newNoteType, isChecked);
                        }));
                    }
                    else
                    {
                        NoteTypesList = new ObservableCollection<MultiSelectItem>(noteTypes.Select(noteType => new MultiSelectItem(noteType)));
                    }

                    // Runs the note type and keyword filters so that SearchResults reflects the
                    // current selections, replacing the unfiltered copy set at the start of this
                    // block.
                    FilterList();
                })
                .Subscribe();

            // ShowList is false for an empty result, so the view can show an empty state instead
            // of the list.
            this.WhenAnyValue(vm => vm.SearchResults)
                .Where(x => x != null)
                .Select(x => x.Count > 0)
                .ToPropertyEx(this, vm => vm.ShowList);

            // Success needs both a finished load and no error; OnLaunchFilterCommandExecuted
            // checks it before opening the Filter page.
            this.WhenAnyValue(vm => vm.IsDataLoaded, vm => vm.Error, (isDataLoaded, error) => isDataLoaded && !error)
                .ObserveOn(RxApp.MainThreadScheduler)
                .ToPropertyEx(this, vm => vm.Success);
        }

        private void FilterList()
        {
            // Note types are applied first, so keyword matching only sets SelectedKeyWords on
            // notes that pass the type filter.
            var filteredByNoteType = FilterNoteTypes().ToList();
            SearchResults = new ObservableCollection<ProgressNoteDto>(
                FilterListBySelectedKeywords(filteredByNoteType));
        }

        private IEnumerable<ProgressNoteDto> FilterListBySelectedKeywords(List<ProgressNoteDto> list)
        {
            if (list.Count == 0)
            {
                return list;
            }

            foreach (var progressNoteDto in list)
            {
                // With no keywords selected, each note is matched against its own KeyWords so the
                // view can highlight them, and no note is removed. Otherwise the selected keywords
                // are used. A term matches only a whole space-separated word of the lowered
                // NoteText after Util.TrimPunctuation, so with "fall" selected, "no fall today"
                // gives SelectedKeyWords ["fall"], while "fallen" does not match.
                var matchTerms = (SelectedKeywordList.Count == 0
                        ? new ObservableCollection<string>(progressNoteDto.KeyWords?.Split(',') ?? Array.Empty<string>())
                        : SelectedKeywordList)
                    .Where(term => progressNoteDto.NoteText != null && progressNoteDto.NoteText.ToLower().Split(' ')
                        .Select(Util.TrimPunctuation).Contains(term.ToLower()));

                // This writes SelectedKeyWords onto the shared DTOs in ProgressNotesList, so each
                // filter pass overwrites the previous result on those same objects.
                progressNoteDto.SelectedKeyWords = matchTerms.Distinct().ToArray();
            }

            // With keywords selected, a note is kept only if at least one keyword matched in the
            // loop above.
            return SelectedKeywordList.Count == 0
                ? list
                : list.Where(x => x.SelectedKeyWords.Length != 0).ToList();
        }

        private void SubscribeToSelectedFacility()
        {
            _facilityDisposable = FacilitiesService.GetSelectedFacility().Subscribe(facility =>
            {
                if (facility == null)
                {
                    return;
                }

                // Returning when the incoming facility equals the current one stops a second load
                // when the same facility is delivered again.
                if (facility == SelectedFacility)
                {
                    return;
                }

                SelectedFacility = facility;

                // SelectedFacility is set first because SubscribeToLoadData reads its DW_EntityID.
                SubscribeToLoadData();
            }, ex =>
            {
                // A failure of the facility stream is shown through Error, which also makes
                // Success false.
                Error = true;
                AppCenterService.TrackError(ex, new Dictionary<string, string>
                {
                    { "Message", "Error in subscription of GetSelectedFacility" }
                });
            }, () => { });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Returning from the Filter page applies its results, and a fresh visit only records
            // analytics. Any other navigation mode throws ArgumentOutOfRangeException.
            switch (parameters.GetNavigationMode())
            {
                case NavigationMode.Back:
                    GetParams(parameters);
                    break;
                case NavigationMode.New:
                    AppCenterService.TrackEvent("Apps - Progress Notes Lookup Screen");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void GetParams(IParameters parameters)
        {
            var facilityChanged = false;
            var dateRangeChanged = false;
            var noteTypesChanged = false;

            if (parameters.ContainsKey("SelectedFacility"))
            {
                var oldFacility = SelectedFacility;
                // The Filter page returns the facility by FacName, so it is looked up again in the
                // service's facility list. A change is decided by DW_EntityID, not by the object
                // reference.
                var newFacility = FacilitiesService.GetFacilities().Value.Find(x => x.FacName == (string)parameters["SelectedFacility"]);
                facilityChanged = oldFacility.DW_EntityID != newFacility.DW_EntityID;
                SelectedFacility = newFacility;
            }

            if (parameters.ContainsKey("DateRangeList"))
            {
                var newDateRangeList = (ObservableCollection<DateRangeItem>)parameters["DateRangeList"];
                // Date ranges are compared by the Name of their selected item, so a returned list
                // with the same selection counts as unchanged.
                string newDateRangeSelected = newDateRangeList.First(x => x.IsSelected).Name;
                string oldDateRangeSelected = DateRanges.First(x => x.IsSelected).Name;
                dateRangeChanged = newDateRangeSelected != oldDateRangeSelected;
                DateRanges = newDateRangeList;
            }

            if (parameters.ContainsKey("NoteTypesList"))
            {
                var oldNoteTypesList = NoteTypesList;
                var newNoteTypesList = (MultiSelectItem[])parameters["NoteTypesList"];
                // A change is detected when any current type's checked state differs from the item
                // with the same Text in the returned list. First throws if a current type is
                // missing from that list.
                if (oldNoteTypesList.Any(note =>
                    newNoteTypesList.First(x => x.Text == note.Text).IsChecked != note.IsChecked))
                {
                    noteTypesChanged = true;
                }
                NoteTypesList = new ObservableCollection<MultiSelectItem>(newNoteTypesList);
            }

            // The analytics event is sent only when at least one filter actually changed.
            if (dateRangeChanged || facilityChanged || noteTypesChanged)
            {
                AppCenterService.TrackEvent("Apps - Progress Notes Lookup Screen - Filter Progress Notes",
                    new Dictionary<string, string>
                    {
                        { "Facility", SelectedFacility.FacName },
                        { "DateRange", DateRanges.First(x => x.IsSelected).Name },
                        { "NoteTypes", string.Join(",", NoteTypesList.Where(x => x.IsChecked).Select(x => x.Text))}
                    });
            }

            // A new facility or date range needs fresh data from the service, and the reloaded
            // items refilter through the ProgressNotesList observer. A change only to note types
            // is handled by refiltering the data already loaded.
            if (dateRangeChanged || facilityChanged)
            {
                SubscribeToLoadData();
            }
            else if (noteTypesChanged)
            {
                FilterList();
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public override void OnAppearing()
        {
            base.OnAppearing();
        }
    }
}
