/*
 * Keeps the facility list and the current facility in BehaviorSubjects, so each subscriber gets
 * the latest value at once, and both start as null. LoadFacilities fetches the list once through
 * the REST client. On success it sorts the list by FacName, publishes it and selects the first
 * entry. On failure it reports to AppCenterService and drops the subscription handle, so the next
 * call retries. Both selection paths also write App.SelectedFacility. ClearItems cancels the
 * pending fetch and publishes null on both subjects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using Quavenor.Rest.Dto;
using Prism.Ioc;
using Splat;

namespace Quavenor.Services
{
	
	public class FacilitiesService : IFacilitiesService, IEnableLogger
	{
		/// <summary>
		/// Holds null until a successful load, and again after ClearItems, so readers of Value must
		/// accept null.
		/// </summary>
		private readonly BehaviorSubject<List<FacilityDto>> _facilities = new BehaviorSubject<List<FacilityDto>>(null);
        private readonly BehaviorSubject<FacilityDto> _selectedFacility = new BehaviorSubject<FacilityDto>(null);
		private IDisposable _facilitiesDisposable;
		private IAppCenterService AppCenterService { get; }
		public IHttpClientService HttpClientService { get; }
		
		public FacilitiesService()
		{
			// Dependencies are resolved from the app's container when the service is built, so
			// App.Current and its Container must already be set up.
			AppCenterService = ((App)App.Current).Container.Resolve(typeof(IAppCenterService)) as IAppCenterService;
			HttpClientService = ((App) App.Current).Container.Resolve(typeof(IHttpClientService)) as IHttpClientService;
        }

		public void LoadFacilities()
		{
			// Loads only once: later calls do nothing until ClearItems or a failed load resets this
			// handle.
			if (_facilitiesDisposable != null)
				return;
			
			var errorParams = new Dictionary<string, string> { { "Message", "Failed to load facilities" } };

			_facilitiesDisposable = HttpClientService.Rest().GetFacilities().Subscribe(
				facilitiesResult =>
				{
					// A failed status, null content and an empty list all take the error branch.
					// In that case the subjects keep whatever they held before.
					if (facilitiesResult.IsSuccessStatusCode && facilitiesResult.Content != null &&
					    facilitiesResult.Content.Count > 0)
					{
						// Sorting here also decides the default selection, because the first
						// element after ordering by FacName becomes selected below.
						List<FacilityDto> facilities =
							facilitiesResult.Content.OrderBy(fac => fac.FacName).ToList();
						
						_facilities.OnNext(facilities);
						
						//Select the first one by default
						FacilityDto selectedFacility = facilities.FirstOrDefault();

                        if (selectedFacility != null)
                        {
                            // The static App.SelectedFacility is set before subscribers are
                            // notified, so a handler that reads it sees the new name.
                            App.SelectedFacility = selectedFacility.FacName;
                            _selectedFacility.OnNext(selectedFacility);
                        }
                    }
					else
					{
						AppCenterService.TrackError(facilitiesResult.Error, errorParams);
						// Resetting the handle lets a later LoadFacilities call try again instead
						// of returning early.
						_facilitiesDisposable = null;
                    }
				},
				e =>
				{
					AppCenterService.TrackError(e, errorParams);
					_facilitiesDisposable = null;
                }
			);
        }

        public BehaviorSubject<List<FacilityDto>> GetFacilities()
        {
            return _facilities;
        }
		
        public void SetSelectedFacility(FacilityDto facility)
        {
            // Returns without publishing or tracking when the same facility is already selected,
            // compared with FacilityDto's == operator.
            if (_selectedFacility.Value == facility)
	            return;
	        
            _selectedFacility.OnNext(facility);

            // Requires a non-null facility, since FacName is read here and in the tracking call.
            App.SelectedFacility = facility.FacName;

            AppCenterService.TrackEvent("Select Facility",
                new Dictionary<string, string> { { "Facility", facility.FacName } });
        }

        public BehaviorSubject<FacilityDto> GetSelectedFacility()
        {
            return _selectedFacility;
        }

		public void ClearItems()
		{
			// Disposing and nulling the handle ends a pending request and allows the next
			// LoadFacilities to fetch again; subscribers then receive null and must accept it.
			_facilitiesDisposable?.Dispose();
			_facilitiesDisposable = null;
			
			_facilities.OnNext(null);
			_selectedFacility.OnNext(null);
		}
    }
}
