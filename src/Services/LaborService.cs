/*
 * Fetches five labor datasets: a summary, a direct-care summary, by employee, a direct-care trend
 * and by category. Each dataset is exposed through three BehaviorSubjects: a loader flag, an error
 * message and an item list. Each Load method sets its loader to true and subscribes to the
 * matching REST call. On success it publishes the content and clears the error. A failed response,
 * an ApiException caught in the handler or an error from the observable goes to the matching
 * ErrorState method, which reports to App Center Crashes and publishes a fixed message.
 * Subscriptions are not kept, so overlapping loads each publish when their response arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive.Subjects;
using Quavenor.Rest.Dto;
using Microsoft.AppCenter.Crashes;
using Refit;

namespace Quavenor.Services
{
    
    public class LaborService : ILaborService
    {
        /// <summary>
        /// A pipe-separated category value sent to the direct-care summary and trend requests.
        /// </summary>
        private const string DirectCareReportingCategories = "RN|LPN|CNA";
        /// <summary>
        /// The category value for the full summary, kept apart from the direct-care list so the two
        /// summaries differ only by this argument.
        /// </summary>
        private const string AllReportingCategories = "all";
        public IHttpClientService HttpClientService { get; }
        
        /// <summary>
        /// Loaders start true, so a subscriber sees loading before the first response. Errors start
        /// null, and item lists start as empty lists rather than null.
        /// </summary>
        public BehaviorSubject<bool> LaborSummaryLoader { get; set; } = new BehaviorSubject<bool>(true);
        public BehaviorSubject<string> LaborSummaryError { get; set; } = new BehaviorSubject<string>(null);
        public BehaviorSubject<List<LaborSummaryDto>> LaborSummaryItems { get; set; } =
            new BehaviorSubject<List<LaborSummaryDto>>(new List<LaborSummaryDto>());

        public BehaviorSubject<bool> LaborDirectCareSummaryLoader { get; set; } = new BehaviorSubject<bool>(true);
        public BehaviorSubject<string> LaborDirectCareSummaryError { get; set; } = new BehaviorSubject<string>(null);
        public BehaviorSubject<List<LaborSummaryDto>> LaborDirectCareSummaryItems { get; set; } =
            new BehaviorSubject<List<LaborSummaryDto>>(new List<LaborSummaryDto>());

        public BehaviorSubject<bool> LaborByEmployeeLoader { get; set; } = new BehaviorSubject<bool>(true);
        public BehaviorSubject<string> LaborByEmployeeError { get; set; } = new BehaviorSubject<string>(null);
        public BehaviorSubject<List<LaborByEmployeeDto>> LaborByEmployeeItems { get; set; } =
            new BehaviorSubject<List<LaborByEmployeeDto>>(new List<LaborByEmployeeDto>());

        public BehaviorSubject<bool> LaborDirectCareTrendLoader { get; set; } = new BehaviorSubject<bool>(true);
        public BehaviorSubject<string> LaborDirectCareTrendError { get; set; } = new BehaviorSubject<string>(null);
        public BehaviorSubject<List<LaborTrendDto>> LaborDirectCareTrendItems { get; set; } =
            new BehaviorSubject<List<LaborTrendDto>>(new List<LaborTrendDto>());

        public BehaviorSubject<bool> LaborByCategoryLoader { get; set; } = new BehaviorSubject<bool>(true);
        public BehaviorSubject<string> LaborByCategoryError { get; set; } = new BehaviorSubject<string>(null);
        public BehaviorSubject<List<LaborByCategoryDto>> LaborByCategoryItems { get; set; } =
            new BehaviorSubject<List<LaborByCategoryDto>>(new List<LaborByCategoryDto>());

        /// <summary>
        /// Takes the HTTP client service by injection rather than resolving it from the app
        /// container.
        /// </summary>
        public LaborService(IHttpClientService httpClientService)
        {
            HttpClientService = httpClientService;
        }
        /// <summary>
        /// Item lists go back to null, not the empty lists they started with, so subscribers must
        /// handle null after a clear. Errors clear and loaders return to true. Requests still in
        /// flight are not cancelled and will publish when they complete.
        /// </summary>
        public void ClearItems()
        {
            LaborSummaryItems.OnNext(null);
            LaborDirectCareSummaryItems.OnNext(null);
            LaborByEmployeeItems.OnNext(null);
            LaborDirectCareTrendItems.OnNext(null);
            LaborByCategoryItems.OnNext(null);
            LaborSummaryError.OnNext(null);
            LaborDirectCareSummaryError.OnNext(null);
            LaborByEmployeeError.OnNext(null);
            LaborByCategoryError.OnNext(null);
            LaborDirectCareTrendError.OnNext(null);
            LaborDirectCareSummaryLoader.OnNext(true);
            LaborSummaryLoader.OnNext(true);
            LaborByEmployeeLoader.OnNext(true);
            LaborByCategoryLoader.OnNext(true);
            LaborDirectCareTrendLoader.OnNext(true);
        }

        /// <summary>
        /// The start and end dates are passed to the request unchanged, with the all-categories
        /// value.
        /// </summary>
        public void LoadLaborSummary(DateTime startDate, DateTime endDate)
        {
            // Set before the request so that a reload after an earlier completion shows loading
            // again.
            LaborSummaryLoader.OnNext(true);
            
            HttpClientService.Rest().GetLaborSummary(AllReportingCategories, startDate, endDate).Subscribe(response =>
            {
                // Only ApiException is caught while the response is handled. Other exception types
                // are not handled here.
                try
                {
                    if (response.IsSuccessStatusCode)
                    {
                        LaborSummaryItems.OnNext(response.Content);
                        LaborSummaryError.OnNext(null);
                    }
                    else
                    {
                        // The response's Error is reported as the exception for a non-success
                        // status.
                        LaborSummaryErrorState(response.Error);
                    }
                }
                catch (ApiException e)
                {
                    LaborSummaryErrorState(e);
                }
                
                // Runs after success, after a failed status and after a caught ApiException, so in
                // each of these cases the loader ends false.
                LaborSummaryLoader.OnNext(false);
            }, e => { LaborSummaryErrorState(e); LaborSummaryLoader.OnNext(false); });
        }
        /// <summary>
        /// Uses the one-argument GetLaborSummary overload, with no dates, and the direct-care
        /// categories.
        /// </summary>
        public void LoadLaborDirectCareSummary()
        {
            LaborDirectCareSummaryLoader.OnNext(true);
            
            // Results go to separate direct-care subjects, so this summary and the full summary do
            // not overwrite each other.
            HttpClientService.Rest().GetLaborSummary(DirectCareReportingCategories).Subscribe(response =>
            {
                try
                {
                    if (response.IsSuccessStatusCode)
                    {
                        LaborDirectCareSummaryItems.OnNext(response.Content);
                        LaborDirectCareSummaryError.OnNext(null);
                    }
                    else
                    {
                        LaborDirectCareSummaryErrorState(response.Error);
                    }
                }
                catch (ApiException e)
                {
                    LaborDirectCareSummaryErrorState(e);
                }
                
                LaborDirectCareSummaryLoader.OnNext(false);
            }, e => { LaborDirectCareSummaryErrorState(e); LaborDirectCareSummaryLoader.OnNext(false); });
        }
        /// <summary>
        /// Same flow as the summary load, publishing LaborByEmployeeDto items for the given date
        /// range.
        /// </summary>
        public void LoadLaborByEmployees(DateTime startDate, DateTime endDate)
        {
            LaborByEmployeeLoader.OnNext(true);
            
            HttpClientService.Rest().GetLaborByEmployee(startDate, endDate).Subscribe(response =>
            {
                try
                {
                    if (response.IsSuccessStatusCode)
                    {
                        LaborByEmployeeItems.OnNext(response.Content);
                        LaborByEmployeeError.OnNext(null);
                    }
                    else
                    {
                        LaborByEmployeeErrorState(response.Error);
                    }
                }
                catch (ApiException e)
                {
                    LaborByEmployeeErrorState(e);
                }

                LaborByEmployeeLoader.OnNext(false);
            }, e => { LaborByEmployeeErrorState(e); LaborByEmployeeLoader.OnNext(false); });
        }
        /// <summary>
        /// Sends the direct-care categories to the trend request and reports failures through
        /// LaborTrendErrorState.
        /// </summary>
        public void LoadLaborDirectCareTrend()
        {
            LaborDirectCareTrendLoader.OnNext(true);

            HttpClientService.Rest().GetLaborTrend(DirectCareReportingCategories).Subscribe(response =>
            {
                try
                {
                    if (response.IsSuccessStatusCode)
                    {
                        LaborDirectCareTrendItems.OnNext(response.Content);
                        LaborDirectCareTrendError.OnNext(null);
                    }
                    else
                    {
                        LaborTrendErrorState(response.Error);
                    }
                }
                catch (ApiException e)
                {
                    LaborTrendErrorState(e);
                }

                LaborDirectCareTrendLoader.OnNext(false);
            }, e => { LaborTrendErrorState(e); LaborDirectCareTrendLoader.OnNext(false); });
        }
        /// <summary>
        /// Both LoadLaborByCategory overloads write the same subjects, so the response that arrives
        /// last decides what subscribers see.
        /// </summary>
        public void LoadLaborByCategory(DateTime startDate, DateTime endDate)
        {
            LaborByCategoryLoader.OnNext(true);
            
            HttpClientService.Rest().GetLaborByCategory(startDate, endDate).Subscribe(response =>
            {
                try
                {
                    if (response.IsSuccessStatusCode)
                    {
                        // Reverses the server's order before publishing; for example, [A, B, C] is
                        // published as [C, B, A].
                        LaborByCategoryItems.OnNext(Enumerable.Reverse(response.Content).ToList());
                        LaborByCategoryError.OnNext(null);
                    }
                    else
                    {
                        LaborByCategoryErrorState(response.Error);
                    }
                }
                catch (ApiException e)
                {
                    LaborByCategoryErrorState(e);
                }

                LaborByCategoryLoader.OnNext(false);
            }, e => { LaborByCategoryErrorState(e); LaborByCategoryLoader.OnNext(false); });
        }
        /// <summary>
        /// The undated overload follows the same flow, including the reversal.
        /// </summary>
        public void LoadLaborByCategory()
        {
            LaborByCategoryLoader.OnNext(true);
            
            HttpClientService.Rest().GetLaborByCategory().Subscribe(response =>
            {
                try
                {
                    if (response.IsSuccessStatusCode)
                    {
                        LaborByCategoryItems.OnNext(Enumerable.Reverse(response.Content).ToList());
                        LaborByCategoryError.OnNext(null);
                    }
                    else
                    {
                        LaborByCategoryErrorState(response.Error);
                    }
                }
                catch (ApiException e)
                {
                    LaborByCategoryErrorState(e);
                }

                LaborByCategoryLoader.OnNext(false);
            }, e => { LaborByCategoryErrorState(e); LaborByCategoryLoader.OnNext(false); });
        }

        /// <summary>
        /// Builds telemetry properties from the App statics for user, tenant, client and selected
        /// facility, sends them with the exception to Crashes.TrackError, and then publishes the
        /// fixed message.
        /// </summary>
        private void LaborSummaryErrorState(Exception e)
        {
            Dictionary<string, string> errorParams = new Dictionary<string, string>();
            errorParams.Add("Message", "No Labor Summary info");
            errorParams.Add("Username", App.Username);
            errorParams.Add("TenantId", App.TenantId);
            errorParams.Add("Client", App.ClientCode);
            errorParams.Add("SelectedFacility", App.SelectedFacility);
            Crashes.TrackError(e, errorParams);
            
            LaborSummaryError.OnNext("No Labor Summary info");
        }
        /// <summary>
        /// Same reporting as the summary handler, but its message goes to
        /// LaborDirectCareSummaryError.
        /// </summary>
        private void LaborDirectCareSummaryErrorState(Exception e)
        {
            Dictionary<string, string> errorParams = new Dictionary<string, string>();
            errorParams.Add("Message", "No Labor Summary info");
            errorParams.Add("Username", App.Username);
            errorParams.Add("TenantId", App.TenantId);
            errorParams.Add("Client", App.ClientCode);
            errorParams.Add("SelectedFacility", App.SelectedFacility);
            Crashes.TrackError(e, errorParams);
            // The message text matches LaborSummaryErrorState, so only the subject that emitted it
            // tells the two failures apart.
            LaborDirectCareSummaryError.OnNext("No Labor Summary info");
        }
        private void LaborByEmployeeErrorState(Exception e)
        {
            Dictionary<string, string> errorParams = new Dictionary<string, string>();
            errorParams.Add("Message", "No Labor Employee info");
            errorParams.Add("Username", App.Username);
            errorParams.Add("TenantId", App.TenantId);
            errorParams.Add("Client", App.ClientCode);
            errorParams.Add("SelectedFacility", App.SelectedFacility);
            Crashes.TrackError(e, errorParams);
            LaborByEmployeeError.OnNext("No Labor Employee info");
        }
        /// <summary>
        /// Despite its name, this writes LaborDirectCareTrendError, the only trend error subject.
        /// </summary>
        private void LaborTrendErrorState(Exception e)
        {
            Dictionary<string, string> errorParams = new Dictionary<string, string>();
            errorParams.Add("Message", "No Labor Trend info");
            errorParams.Add("Username", App.Username);
            errorParams.Add("TenantId", App.TenantId);
            errorParams.Add("Client", App.ClientCode);
            errorParams.Add("SelectedFacility", App.SelectedFacility);
            Crashes.TrackError(e, errorParams);
            LaborDirectCareTrendError.OnNext("No Labor Trend info");
        }
        /// <summary>
        /// Reports under "No Labor Category info" for both by-category overloads.
        /// </summary>
        private void LaborByCategoryErrorState(Exception e)
        {
            Dictionary<string, string> errorParams = new Dictionary<string, string>();
            errorParams.Add("Message", "No Labor Category info");
            errorParams.Add("Username", App.Username);
            errorParams.Add("TenantId", App.TenantId);
            errorParams.Add("Client", App.ClientCode);
            errorParams.Add("SelectedFacility", App.SelectedFacility);
            Crashes.TrackError(e, errorParams);
            LaborByCategoryError.OnNext("No Labor Category info");
        }
    }
}
