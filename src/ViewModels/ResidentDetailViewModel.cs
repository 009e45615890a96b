/*
 * Shows one resident on a page reached by navigation. On a new navigation only, Initialize takes
 * the resident's id and name from the navigation parameters, subscribes to the resident and
 * clinical services' streams, and asks the services to load. Results come back only through those
 * subscriptions, which drop other residents' data, move to the main thread and set the bound
 * properties. Users without the clinical model get neither the clinical subscriptions nor the
 * clinical loads. Refresh and Retry rerun the same loads, and a tapped progress note opens its
 * detail page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;
using Prism.Navigation;
using Quavenor.Rest.Dto;
using Quavenor.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace Quavenor.ViewModels
{
    /// <summary>
    /// One resident: demographics, and for users with the clinical model the current vitals, the
    /// labs of the last 7 days and the progress notes of the last 24 hours, with their counts.
    /// </summary>
    public class ResidentDetailViewModel : NavigationViewModelBase
    {
        private INavigationService NavigationService { get; }
        private IAppCenterService AppCenterService { get; }
        private IResidentService ResidentService { get; }
        private IClinicalService ClinicalService { get; }
        /// <summary>
        /// Set once in Initialize from the navigation parameters; every service call and every
        /// filter in SetUpObservables compares against it.
        /// </summary>
        private string ResidentId { get; set; }

        /// <summary>
        /// Read once in the constructor, so a change to the user's models reaches only a view model
        /// created afterwards; it gates both Load and SetUpObservables.
        /// </summary>
        public bool ClinicalModelAccess { get; }
        public ICommand RefreshCommand { get; }
        public ICommand RetryCommand { get; }
        public ReactiveCommand<ProgressNoteDto, INavigationResult> ViewProgressNoteCommand { get; }

        [Reactive] public string Title { get; private set; }
        [Reactive] public ResidentDto Resident { get; private set; }
        [Reactive] public bool IsDataLoaded { get; private set; }
        [Reactive] public bool Error { get; private set; }
        /// <summary>
        /// Never set directly: the constructor's ToPropertyEx keeps it equal to !Error &amp;&amp;
        /// IsDataLoaded.
        /// </summary>
        public bool Success { [ObservableAsProperty] get; }
        [Reactive] public bool IsRefreshing { get; set; }

        [Reactive] public List<VitalDto> VitalsItems { get; private set; }
        [Reactive] public bool HasVitals { get; private set; }
        [Reactive] public int VitalsCount { get; private set; }
        [Reactive] public string VitalsMessage { get; private set; }
        [Reactive] public List<LabDto> LabsItems { get; private set; }
        [Reactive] public bool HasLabs { get; private set; }
        [Reactive] public int LabsCount { get; private set; }
        [Reactive] public string LabsMessage { get; private set; }
        [Reactive] public List<ProgressNoteDto> ProgressNotesItems { get; private set; }
        [Reactive] public bool HasProgressNotes { get; private set; }
        [Reactive] public int ProgressNotesCount { get; private set; }
        [Reactive] public string ProgressNotesMessage { get; private set; }

        public ResidentDetailViewModel(INavigationService navigationService, IAppCenterService appCenterService,
            IResidentService residentService, IClinicalService clinicalService, IUserService userService)
        {
            NavigationService = navigationService;
            AppCenterService = appCenterService;
            ResidentService = residentService;
            ClinicalService = clinicalService;
            ClinicalModelAccess = userService.HasClinicalModel();

            // Refresh reloads without clearing, so the resident already shown stays on screen
            // while pull-to-refresh runs; Retry clears first and loads as on a first visit.
            RefreshCommand = new Command(() => Load(true));
            RetryCommand = new Command(() => Load(false));
            // The value stored under "ProgressNoteId" is the ProgressNoteDto itself, not an id.
            ViewProgressNoteCommand = ReactiveCommand.CreateFromTask<ProgressNoteDto, INavigationResult>(note =>
                NavigationService.NavigateAsync("ProgressNoteDetail", new NavigationParameters { { "ProgressNoteId", note } }));
            // Without a subscriber to ThrownExceptions, ReactiveUI hands a failed navigation to
            // RxApp.DefaultExceptionHandler, which throws by default; here it is only reported to
            // App Center.
            ViewProgressNoteCommand.ThrownExceptions.Subscribe(ex => AppCenterService.TrackError(ex,
                new Dictionary<string, string> { { "Message", "Failed to open progress note" } }));

            // Example: while loading, Error is false and IsDataLoaded is false, so Success is
            // false. Once loaded it turns true, and any error turns it false again even though
            // IsDataLoaded stays true.
            this.WhenAnyValue(vm => vm.Error, vm => vm.IsDataLoaded, (error, loaded) => !error && loaded)
                .ToPropertyEx(this, vm => vm.Success);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // Only a new navigation sets the page up. Coming back to it, for example from a
            // progress note, would otherwise subscribe a second time and reload.
            if (parameters.GetNavigationMode() != NavigationMode.New) return;
            // ResidentId has to be set before the subscriptions and the load, because every filter
            // and service call reads it.
            ResidentId = parameters.GetValue<string>("ResidentId");
            Title = parameters.GetValue<string>("ResidentName");
            SetUpObservables();
            Load(false);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Prism calls Initialize before this, so ResidentId is already taken from the
            // parameters; the empty-string fallback covers a navigation that passed none.
            if (parameters.GetNavigationMode() == NavigationMode.New)
                AppCenterService.TrackEvent("Resident Detail Screen", new Dictionary<string, string> { { "Resident Id", ResidentId ?? string.Empty } });
        }

        /// <summary>
        /// Loads everything for the resident. The services' lists start empty (null) for this
        /// resident, so the previous resident's are never shown.
        /// </summary>
        private void Load(bool refresh)
        {
            if (refresh) ResidentService.RefreshResident(ResidentId);
            else
            {
                ResidentService.ClearResident();
                ResidentService.LoadResident(ResidentId);
            }
            // Non-clinical users get only the resident itself, matching SetUpObservables, which
            // subscribes to no clinical stream for them.
            if (!ClinicalModelAccess) return;
            ClinicalService.RefreshVitalsItem(ResidentId);
            ClinicalService.RefreshLabsItem(ResidentId);
            ClinicalService.RefreshProgressNotesItem(ResidentId);
        }

        /// <summary>Only this resident's rows count: the services' subjects are shared by every resident.</summary>
        private bool Ours<T>(List<T> rows) where T : Models.Resident => rows == null || rows.All(row => row.ResidentId == ResidentId);

        private void SetUpObservables()
        {
            // A null item, as after a clear, still passes so the page blanks; an item of another
            // resident is dropped.
            ResidentService.ResidentItem
                .Where(resident => resident == null || resident.ResidentId == ResidentId)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(resident => Resident = resident);
            // IsDataLoaded is the inverse of the loader flag, so it stays false from construction
            // until the loader reports false.
            ResidentService.ResidentLoader.ObserveOn(RxApp.MainThreadScheduler).Subscribe(loading => IsDataLoaded = !loading);
            ResidentService.ResidentRefreshLoader.ObserveOn(RxApp.MainThreadScheduler).Subscribe(refreshing => IsRefreshing = refreshing);
            // Any non-empty message counts as an error. An error also clears IsRefreshing, so a
            // failed pull-to-refresh does not keep spinning.
            ResidentService.ResidentError.ObserveOn(RxApp.MainThreadScheduler).Subscribe(error =>
            {
                Error = !string.IsNullOrEmpty(error);
                if (Error) IsRefreshing = false;
            });

            if (!ClinicalModelAccess) return;
            // CombineLatest emits nothing until both the items and the error stream have a value,
            // then again on every change of either. The message prefers the error. With no error,
            // null items give "Loading vitals..." and an empty list gives "No current vitals";
            // HasVitals is false in both. Ours lets null and empty lists through and drops a list
            // holding another resident's rows.
            ClinicalService.ClinicalVitalsItems.Where(Ours).CombineLatest(ClinicalService.ClinicalVitalsError, (items, error) => (items, error))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x =>
                {
                    VitalsItems = x.items;
                    VitalsCount = x.items?.Count ?? 0;
                    HasVitals = VitalsCount > 0;
                    VitalsMessage = x.error ?? (x.items == null ? "Loading vitals..." : "No current vitals");
                });
            // Same pattern as the vitals above, with the labs' own messages.
            ClinicalService.ClinicalLabsItems.Where(Ours).CombineLatest(ClinicalService.ClinicalLabsError, (items, error) => (items, error))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x =>
                {
                    LabsItems = x.items;
                    LabsCount = x.items?.Count ?? 0;
                    HasLabs = LabsCount > 0;
                    LabsMessage = x.error ?? (x.items == null ? "Loading labs..." : "No labs in the last 7 days");
                });
            ClinicalService.ClinicalProgressNotesItems.Where(Ours).CombineLatest(ClinicalService.ClinicalProgressNotesError, (items, error) => (items, error))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(x =>
                {
                    // Sorted newest first into a new list; the count is taken from the unsorted
                    // list, which has the same length.
                    ProgressNotesItems = x.items?.OrderByDescending(note => note.CreatedDate).ToList();
                    ProgressNotesCount = x.items?.Count ?? 0;
                    HasProgressNotes = ProgressNotesCount > 0;
                    ProgressNotesMessage = x.error ?? (x.items == null ? "Loading progress notes..." : "No progress notes in the last 24 hours");
                });
        }
    }
}
