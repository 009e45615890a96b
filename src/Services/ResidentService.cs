/*
 * Fetches one resident, or the resident list for an entity, over REST and publishes the results
 * through BehaviorSubjects for subscribers. Each data set has a loader flag, an error message and
 * an item, and the single resident also has a refresh loader. A load sets its loader to true and
 * subscribes to the REST observable. On success it publishes the content and clears the error. On
 * failure it logs to App Center with App's user, tenant, client and facility values and publishes
 * a fixed message. In every outcome the loader ends false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using Quavenor.Rest.Dto;

namespace Quavenor.Services
{
    public class ResidentService : IResidentService
    {
        #region Properties

        private IUserService UserService { get; }
        private IHttpClientService HttpClientService { get; }

        /// <summary>
        /// Starts true, so a subscriber that arrives before any load sees a loading state. A
        /// BehaviorSubject replays its latest value to each new subscriber.
        /// </summary>
        public BehaviorSubject<bool> ResidentLoader { get; set; } = new BehaviorSubject<bool>(true);
        public BehaviorSubject<bool> ResidentRefreshLoader { get; set; } = new BehaviorSubject<bool>(false);
        /// <summary>
        /// Null means no error. The error-state methods push a fixed message here.
        /// </summary>
        public BehaviorSubject<string> ResidentError { get; set; } = new BehaviorSubject<string>(null);
        public BehaviorSubject<ResidentDto> ResidentItem { get; set; } = new BehaviorSubject<ResidentDto>(null);

        public BehaviorSubject<bool> ResidentsLoader { get; set; } = new BehaviorSubject<bool>(true);
        public BehaviorSubject<bool> ResidentsRefreshLoader { get; set; } = new BehaviorSubject<bool>(false);
        public BehaviorSubject<string> ResidentsError { get; set; } = new BehaviorSubject<string>(null);
        public BehaviorSubject<List<ResidentListDto>> ResidentsItem { get; set; } = new BehaviorSubject<List<ResidentListDto>>(null);

        #endregion
        
        public ResidentService(IUserService userService, IHttpClientService httpClientService)
        {
            UserService = userService;
            HttpClientService = httpClientService;
        }

        #region Resident
        /// <summary>
        /// Clears the item and the error first, so subscribers drop the old resident before the new
        /// result arrives. This path drives the refresh loader, not the main one.
        /// </summary>
        public void RefreshResident(string residentId)
        {
            ResidentItem.OnNext(null);
            ResidentError.OnNext(null);
            LoadResident(true, residentId);
        }

        /// <summary>
        /// Returns all four resident subjects to an idle, empty state with both spinners off.
        /// </summary>
        public void ClearResident()
        {
            ResidentItem.OnNext(null);
            ResidentError.OnNext(null);
            ResidentLoader.OnNext(false);
            ResidentRefreshLoader.OnNext(false);
        }
        
        public void LoadResident(string residentId)
        {
            LoadResident(false, residentId);
        }
        
        /// <summary>
        /// The refresh flag chooses which loader subject carries the spinner state. Both callbacks
        /// capture the same flag, so the subject switched on is the one switched off.
        /// </summary>
        private void LoadResident(bool refresh, string residentId)
        {
            if (refresh)
            {
                ResidentRefreshLoader.OnNext(true);
            }
            else
            {
                ResidentLoader.OnNext(true);
            }
            
            // The first handler runs for each emitted response. The second runs when the
            // observable signals an error, and then it must stop the spinner itself because the
            // first handler does not run.
            HttpClientService.Rest().GetResident(residentId).Subscribe(response =>
            {
                try
                {
                    // A success status with null content is treated as a failure.
                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        ResidentItem.OnNext(response.Content);
                        ResidentError.OnNext(null);
                    }
                    else
                    {
                        ResidentErrorState(response.Error);
                    }
                }
                catch (Refit.ApiException e)
                {
                    ResidentErrorState(e);
                }
                
                // Runs after both success and a handled failure, so the loader ends false either
                // way.
                if (refresh)
                {
                    ResidentRefreshLoader.OnNext(false);
                }
                else
                {
                    ResidentLoader.OnNext(false);
                }
            }, e => { ResidentErrorState(e); (refresh ? ResidentRefreshLoader : ResidentLoader).OnNext(false); });
        }
        
        /// <summary>
        /// Does not clear ResidentItem. After a plain load fails, the previously published resident
        /// stays alongside the error message.
        /// </summary>
        private void ResidentErrorState(System.Exception e)
        {
            var properties = new Dictionary<string, string> {
                { "Message", "No Resident info" },
                { "Username", App.Username },
                { "TenantId", App.TenantId },
                { "Client", App.ClientCode },
                { "SelectedFacility", App.SelectedFacility }
            };
            
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e, properties);
            ResidentError.OnNext("No Resident info");
        }
        #endregion

        #region Residents
        public void ClearResidents()
        {
            ResidentsItem.OnNext(null);
            ResidentsError.OnNext(null);
            ResidentsLoader.OnNext(false);
            ResidentsRefreshLoader.OnNext(false);
        }
        
        /// <summary>
        /// There is no refresh variant here: it always drives ResidentsLoader and does not clear
        /// the prior list first.
        /// </summary>
        public void LoadResidents(int entityId)
        {
            ResidentsLoader.OnNext(true);
            
            HttpClientService.Rest().GetResidents(entityId, true).Subscribe(response =>
            {
                try
                {
                    if (response.IsSuccessStatusCode && response.Content != null)
                    {
                        // Names are sorted with the default string comparer. OrderBy is stable, so
                        // residents with equal names keep the order the server sent.
                        ResidentsItem.OnNext(response.Content.OrderBy(resident => resident.ResidentFullName).ToList());
                        ResidentsError.OnNext(null);
                    }
                    else
                    {
                        ResidentsErrorState(response.Error);
                    }
                }
                catch (Refit.ApiException e)
                {
                    ResidentsErrorState(e);
                }

                // The spinner stops on success and on handled failure; the error handler below stops
                // it when the observable signals an error.
                ResidentsLoader.OnNext(false);
            }, e => { ResidentsErrorState(e); ResidentsLoader.OnNext(false); });
        }
        
        /// <summary>
        /// Follows ResidentErrorState, but uses the list message and publishes to ResidentsError.
        /// </summary>
        private void ResidentsErrorState(System.Exception e)
        {
            var properties = new Dictionary<string, string> {
                { "Message", "No Residents List info" },
                { "Username", App.Username },
                { "TenantId", App.TenantId },
                { "Client", App.ClientCode },
                { "SelectedFacility", App.SelectedFacility }
            };
            
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e, properties);
            ResidentsError.OnNext("No Residents List info");
        }
        #endregion
    }
}
