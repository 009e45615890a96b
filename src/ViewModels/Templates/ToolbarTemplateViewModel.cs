/*
 * Keeps the toolbar's facility picker in step with the facilities service in both directions. The
 * constructor first subscribes to the service's facility-list and selected-facility streams and
 * sets up handling for the user's selection, and only then asks the service to load, so the
 * subscriptions exist before loading starts. An incoming list fills Facilities and the parallel
 * name list FacilitiesString, and an incoming selection sets SelectedFacility by name. A changed
 * name is looked up and passed back through SetSelectedFacility, and errors are reported to the
 * app-center service rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Quavenor.Helpers;
using Quavenor.Rest.Dto;
using Quavenor.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.ViewModels.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class ToolbarTemplateViewModel : ViewModelBase
    {
        public ToolbarTemplateViewModel(IFacilitiesService facilitiesService,
                                        IAppCenterService appCenterService)
        {
            FacilitiesService = facilitiesService;
            AppCenterService = appCenterService;

            SubscribeToFacilitiesList();
            SubscribeToSelectedFacility();

            this
                .WhenAnyValue(vm => vm.SelectedFacility)
                .Where(x => x != null)
                .Do(selectedFacility =>
                {
                    try
                    {
                        // Matches on FacName and falls back to the first facility when no name
                        // matches; if Facilities is null or empty this throws, and the catch below
                        // reports it.
                        var selectedFacilityDto = Facilities.FirstOrDefault(x => x.FacName == selectedFacility)
                                                  ?? Facilities[0];
                        FacilitiesService.SetSelectedFacility(selectedFacilityDto);
                    }
                    catch (Exception ex)
                    {
                        AppCenterService.TrackError(ex, new Dictionary<string, string> {{"Message", "Could not set facility"}});
                    }
                })
                .Subscribe();

            // Values pass only while IsFacilityLoaded is false, so once a non-null selection sets
            // it to true it stays true even if SelectedFacility later becomes null. The initial
            // null selection gives false.
            this
                .WhenAnyValue(vm => vm.SelectedFacility)
                .Where(x => !IsFacilityLoaded)
                .Select(x => x != null)
                .ToPropertyEx(this, vm => vm.IsFacilityLoaded);

            try
            {
                FacilitiesService.LoadFacilities();
            }
            catch (Exception ex)
            {
                AppCenterService.TrackError(ex, new Dictionary<string, string> {{"Message", "Unable to load facilities"}});
            }
        }

        private IFacilitiesService FacilitiesService { get; }

        private IAppCenterService AppCenterService { get; }

        [Reactive] public List<FacilityDto> Facilities { get; set; }

        [Reactive] public List<string> FacilitiesString { get; set; }

        [Reactive] public string SelectedFacility { get; set; }
        
        public bool IsFacilityLoaded { [ObservableAsProperty] get; }

        private void SubscribeToFacilitiesList()
        {
            // Null lists are dropped, and the rest are applied on the main-thread scheduler so the
            // bound properties change on the UI thread. An error is reported and then ends this
            // subscription.
            FacilitiesService.GetFacilities()
                             .Where(x => x != null)
                             .ObserveOn(RxApp.MainThreadScheduler)
                             .Subscribe(
                                 facilities =>
                                 {
                                     Facilities = facilities;
                                     // Names are kept in the same order as Facilities.
                                     FacilitiesString = facilities.Select(x => x.FacName).ToList();
                                 },
                                 ex => AppCenterService.TrackError(ex, new Dictionary<string, string> {{"Message", "Error in subscription of GetFacilities"}}));
        }

        private void SubscribeToSelectedFacility()
        {
            // Skips nulls and any facility whose name already equals SelectedFacility, so
            // re-emitting the current selection doesn't set the property again and start another
            // round through SetSelectedFacility.
            FacilitiesService.GetSelectedFacility()
                             .Where(x => x != null)
                             .Where(x => x.FacName != SelectedFacility)
                             .ObserveOn(RxApp.MainThreadScheduler)
                             .Subscribe(
                                 facility => { SelectedFacility = facility.FacName; },
                                 ex => AppCenterService.TrackError(ex, new Dictionary<string, string> {{"Message", "Error in subscription of GetSelectedFacility"}}));
        }
    }
}
