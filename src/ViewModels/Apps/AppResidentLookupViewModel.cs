/*
 * Drives a resident lookup screen. On first navigation it asks the resident service to load
 * residents for the selected facility. The service's loading, error and item streams are copied
 * into bindable properties on the main thread. The selected facility comes from the facilities
 * service's stream and is sent back to that service whenever it changes. Returning from the filter
 * page may swap the facility and reload. A throttled search term filters the loaded list into
 * SearchResults.
 */
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Quavenor.Helpers;
using Quavenor.Rest.Dto;
using Quavenor.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Quavenor.ViewModels.Apps
{
     /// <summary>
     /// Lists residents of the selected facility and filters them by name. Success needs both the
     /// data loaded and no error.
     /// </summary>
     public class AppResidentLookupViewModel : NavigationViewModelBase
     {
         #region services

         private IAppCenterService AppCenterService { get; }

         private IResidentService ResidentService { get; }

         private INavigationService NavigationService { get; }

         private IFacilitiesService FacilitiesService { get; }

         #endregion

         #region properties

         [Reactive] public string SearchTerm { get; set; }

         [Reactive] public ObservableCollection<ResidentListDto> SearchResults { get; set; }

         [Reactive] public ObservableCollection<ResidentListDto> ResidentsList { get; set; }

         [Reactive] public bool Error { get; private set; }

         [ObservableAsProperty] public bool Success { get; }

         [Reactive] public bool IsDataLoaded { get; set; }

         #endregion

         #region Selection Filters

         /// <summary>
         /// Set by the facilities stream or by GetParams. Every non-null value is pushed back to
         /// FacilitiesService by the first pipeline in SetUpObservables.
         /// </summary>
         [Reactive] private FacilityDto SelectedFacility { get; set; }

         #endregion

         #region commands

         public ReactiveCommand<ResidentListDto, INavigationResult> SelectResidentCommand { get; }

         /// <summary>
         /// The getter is expression-bodied, so each read builds a new DelegateCommand instance.
         /// </summary>
         public DelegateCommand LaunchFilterCommand =>
             new DelegateCommand(OnLaunchFilterCommandExecuted);

         public ICommand RetryCommand { get; }

         #endregion

         public AppResidentLookupViewModel(
             IAppCenterService appCenterService,
             IResidentService residentService,
             INavigationService navigationService,
             IFacilitiesService facilitiesService)
         {
             // ResidentsList is created before the observables are set up because the search
             // pipeline and ExecuteRefreshCommand read it.
             ResidentsList = new ObservableCollection<ResidentListDto>();

             AppCenterService = appCenterService;
             NavigationService = navigationService;
             ResidentService = residentService;
             FacilitiesService = facilitiesService;
             SelectResidentCommand =
                 ReactiveCommand.CreateFromTask<ResidentListDto, INavigationResult>(resident =>
                     ExecuteSelectResidentCommand(resident));
             RetryCommand = new Command(ExecuteRefreshCommand);

             SetUpObservables();
             SubscribeToSelectedFacility();
         }

         #region method

         /// <summary>
         /// Retry clears both flags and the list, then asks for a reload for the current
         /// SelectedFacility. New data does not come back from this call. It arrives later through
         /// the ResidentsItem, ResidentsLoader and ResidentsError streams.
         /// </summary>
         private void ExecuteRefreshCommand()
         {
             Error = false;
             IsDataLoaded = false;
             ResidentsList.Clear();
             SubscribeToLoadData();
         }

         private Task<INavigationResult> ExecuteSelectResidentCommand(ResidentListDto resident)
         {
             var parameters = new NavigationParameters
             {
                 { "ResidentId", resident.ResidentId },
                 { "ResidentName", resident.ResidentFullName }
             };
             return NavigationService.NavigateAsync("ResidentDetail", parameters);
         }

         /// <summary>
         /// Taps do nothing until Success is true. The Filter page opens modally with the facility
         /// filter and the current facility. Its choice comes back through OnNavigatedTo in Back
         /// mode.
         /// </summary>
         private async void OnLaunchFilterCommandExecuted()
         {
             if (!Success)
             {
                 return;
             }
             var parameters = new NavigationParameters
             {
                 {"FilterList", new[] {Const.Filter.Facility.ToString()}},
                 {"SelectedFacility", SelectedFacility}
             };
             await NavigationService.NavigateAsync("Filter", parameters, useModalNavigation: true);
         }

         /// <summary>
         /// Matching is a case-insensitive substring test, done by lowercasing both sides. For
         /// example, term "ann" matches "Joanna Smith". A null, empty or whitespace term returns a
         /// copy of the whole list. Either way a new collection is returned, never ResidentsList
         /// itself.
         /// </summary>
         private ObservableCollection<ResidentListDto> SearchResidentNames(string term)
         {
             return string.IsNullOrWhiteSpace(term)
                 ? new ObservableCollection<ResidentListDto>(ResidentsList)
                 : new ObservableCollection<ResidentListDto>(
                     ResidentsList.Where(x => x.ResidentFullName.ToLower().Contains(term.ToLower())));
         }

         /// <summary>
         /// Precondition: SelectedFacility must be non-null, or reading DW_EntityID throws.
         /// </summary>
         private void SubscribeToLoadData()
         {
             ResidentService.LoadResidents(SelectedFacility.DW_EntityID);
         }

         #region Subscriptions

         private void SetUpObservables()
         {
             this
                 .WhenAnyValue(x => x.SelectedFacility)
                 .Where(x => x != null)
                 .ObserveOn(RxApp.MainThreadScheduler)
                 .Do(x =>
                 {
                     FacilitiesService.SetSelectedFacility(x);
                 }).Subscribe();

             // Throttle only passes a term after 800 ms without further typing. Trimming before
             // DistinctUntilChanged means "ann " after "ann" does not filter again.
             this
                 .WhenAnyValue(x => x.SearchTerm)
                 .Throttle(TimeSpan.FromMilliseconds(800))
                 .Select(term => term?.Trim())
                 .DistinctUntilChanged()
                 .ObserveOn(RxApp.MainThreadScheduler)
                 .Do(x =>
                 {
                     SearchResults = SearchResidentNames(x);
                 }).Subscribe();

             this.WhenAnyObservable(vm => vm.ResidentService.ResidentsLoader)
                 .Select(residentsLoader => !residentsLoader)
                 .ObserveOn(RxApp.MainThreadScheduler)
                 .Do(x =>
                 {
                     IsDataLoaded = x;
                 })
                 .Subscribe();
             
             this.WhenAnyObservable(vm => vm.ResidentService.ResidentsError)
                 .Select(residentsListError => !string.IsNullOrEmpty(residentsListError))
                 .ObserveOn(RxApp.MainThreadScheduler)
                 .Do(x =>
                 {
                     Error = x;
                 })
                 .Subscribe();
             
             this.WhenAnyObservable(vm => vm.ResidentService.ResidentsItem)
                 .Where(x => x != null)
                 .Do(x =>
                 {
                     Device.BeginInvokeOnMainThread(() =>
                     {
                         ResidentsList = new ObservableCollection<ResidentListDto>(x);
                         // The current search term is applied again so a reload keeps the visible
                         // filter.
                         SearchResults = SearchResidentNames(SearchTerm?.Trim());
                     });
                 })
                 .ObserveOn(RxApp.MainThreadScheduler)
                 .Subscribe();
             
             // Take(1) limits this to the first non-empty list. SearchTerm starts as null, and
             // trimming null gives null. Setting it to "" is therefore a distinct value, and after
             // the 800 ms throttle SearchResults fills with the whole list.
             this.WhenAnyValue(x => x.ResidentsList)
                 .Where(x => x != null && x.Count > 0) // Prevent initial and invalid model
                 .Take(1)
                 .Do(x =>
                 {
                     SearchTerm = string.Empty;
                 })
                 .Subscribe();

             // Success is combined from both flags, so a failed load blocks the filter.
             this.WhenAnyValue(x => x.IsDataLoaded, x => x.Error, (isDataLoaded, error) => isDataLoaded && !error)
                 .ObserveOn(RxApp.MainThreadScheduler)
                 .ToPropertyEx(this, x => x.Success);
         }

         /// <summary>
         /// Null facilities and facilities equal to the current one by == are ignored, so
         /// SelectedFacility is not reset needlessly. A stream error marks the screen as failed and
         /// reports it to App Center.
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

                         if (facility == SelectedFacility)
                         {
                             return;
                         }

                         SelectedFacility = facility;
                     },
                     ex =>
                     {
                         Error = true;
                         AppCenterService.TrackError(ex, new Dictionary<string, string>
                         {
                             {"Message", "Error in subscription of GetSelectedFacility"}
                         });
                     });
         }

         #endregion

         #region Lifecycle

         /// <summary>
         /// Back means the app returned from another page, such as Filter. New means a first open,
         /// which loads residents and records a screen event. Any other navigation mode throws
         /// ArgumentOutOfRangeException.
         /// </summary>
         public override void OnNavigatedTo(INavigationParameters parameters)
         {
             switch (parameters.GetNavigationMode())
             {
                 case NavigationMode.Back:
                     GetParams(parameters);
                     break;
                 case NavigationMode.New:
                     // Loading reads SelectedFacility, so a facility must already have arrived
                     // through SubscribeToSelectedFacility.
                     SubscribeToLoadData();
                     AppCenterService.TrackEvent("Apps - Resident Lookup Screen");
                     break;
                 default:
                     throw new ArgumentOutOfRangeException();
             }
         }

         /// <summary>
         /// The facility name returned by the filter page is matched by FacName against the
         /// facilities service's list. Residents reload only when the DW_EntityID differs from the
         /// previous facility's.
         /// </summary>
         private void GetParams(IParameters parameters)
         {
             var isFacilitySelectionChanged = false;
             if (parameters.ContainsKey("SelectedFacility"))
             {
                 var previousFacility = SelectedFacility;
                 // Find returns null if no facility has that name. Then reading
                 // facility.DW_EntityID throws, as does a null previousFacility.
                 var facility = FacilitiesService
                     .GetFacilities()
                     .Value
                     .Find(x => x.FacName == (string) parameters["SelectedFacility"]);
                 isFacilitySelectionChanged = previousFacility.DW_EntityID != facility.DW_EntityID;
                 SelectedFacility = facility;
             }

             // The change is recorded as an event before the reload, with the new facility's name
             // as a property.
             if (isFacilitySelectionChanged)
             {
                 AppCenterService.TrackEvent(
                     "Apps - Resident Lookup Screen - Filter Residents",
                     new Dictionary<string, string>
                     {
                         {"Facility", SelectedFacility.FacName},
                     });
             }

             if (isFacilitySelectionChanged)
             {
                 SubscribeToLoadData();
             }
         }

         public override void OnNavigatedFrom(INavigationParameters parameters)
         {
             // ignored
         }

         public override void OnAppearing()
         {
             base.OnAppearing();
         }

         #endregion

         #endregion
     }
}
