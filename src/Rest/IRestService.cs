/*
 * Declares the HTTP API as a Refit interface, and Refit builds the implementation from the route
 * attributes, so each method is one request to the named path. Every method returns
 * IObservable<ApiResponse<T>>, so the result carries the status code and any error next to the
 * deserialized body instead of throwing on a failed status. For the GET methods, arguments that do
 * not appear in the route become query-string parameters named after the C# parameter.
 */
using System.Net.Http;
using System.Reactive;
using ReactiveUI;
using Refit;
using Quavenor.Models;
using Quavenor.Rest.Dto;
using Newtonsoft.Json;
using System;       
using System.Collections.Generic;
using Quavenor.Helpers;

namespace Quavenor.Rest
{
    public interface IRestService
    {        
        /// <summary>
        /// Posts a tenantId and returns the response body as a raw string rather than as a DTO.
        /// </summary>
        [Post("/api/User/Validate")]
        IObservable<ApiResponse<string>> Validate(string tenantId);

        [Get("/api/User/GetPermissions")]
        IObservable<ApiResponse<List<PermissionDto>>> GetPermissions(string username);

        [Get("/api/User/GetRules")]
        IObservable<ApiResponse<List<RuleDto>>> FetchRules();

        /// <summary>
        /// startDate and endDate go into the query string; most report calls below take the same
        /// pair.
        /// </summary>
        [Get("/api/Report/GetCensusSummary")]
        IObservable<ApiResponse<List<CensusSummaryDto>>> GetCensusSummary(DateTime startDate, DateTime endDate);

        [Get("/api/Report/GetCensusByPayer")]
        IObservable<ApiResponse<List<CensusByPayerDto>>> GetCensusByPayer(DateTime startDate, DateTime endDate);       

        /// <summary>
        /// Takes no arguments, so the request carries no date range.
        /// </summary>
        [Get("/api/Report/GetCensusTrend")]
        IObservable<ApiResponse<List<CensusTrendDto>>> GetCensusTrend();

        /// <summary>
        /// Two overloads share this route: this one sends only reportingCategories, and the next
        /// adds startDate and endDate to the same query.
        /// </summary>
        [Get("/api/Report/GetLaborSummary")]
        IObservable<ApiResponse<List<LaborSummaryDto>>> GetLaborSummary(string reportingCategories);

        [Get("/api/Report/GetLaborSummary")]
        IObservable<ApiResponse<List<LaborSummaryDto>>> GetLaborSummary(string reportingCategories, DateTime startDate, DateTime endDate);

        /// <summary>
        /// GetLaborByCategory is overloaded the same way, with and without the date pair, and both
        /// overloads use one route.
        /// </summary>
        [Get("/api/Report/GetLaborByCategory")]
        IObservable<ApiResponse<List<LaborByCategoryDto>>> GetLaborByCategory(DateTime startDate, DateTime endDate);

        [Get("/api/Report/GetLaborByCategory")]
        IObservable<ApiResponse<List<LaborByCategoryDto>>> GetLaborByCategory();


        [Get("/api/Report/GetLaborTrend")]
        IObservable<ApiResponse<List<LaborTrendDto>>> GetLaborTrend(string reportingCategories);
        
        [Get("/api/Facility/GetEntities")]
        IObservable<ApiResponse<List<FacilityDto>>> GetFacilities();

        [Get("/api/Report/GetLowO2Sats")]
        IObservable<ApiResponse<List<O2SatsDto>>> GetLowO2Sats();

        [Get("/api/Report/GetHighTemps")]
        IObservable<ApiResponse<List<HighTempsDto>>> GetHighTemps();
        
        [Get("/api/Report/GetCensusByResident")]
        IObservable<ApiResponse<List<CensusByResidentDto>>> GetCensusByResident(DateTime startDate, DateTime endDate);

        [Get("/api/Report/GetAdmissionsByResident")]
        IObservable<ApiResponse<List<AdmissionsByResidentDto>>> GetAdmissionsByResident(DateTime startDate, DateTime endDate);

        [Get("/api/Report/GetDischargesByResident")]
        IObservable<ApiResponse<List<DischargesByResidentDto>>> GetDischargesByResident(DateTime startDate, DateTime endDate);

        [Get("/api/Report/GetLaborByEmployee")]
        IObservable<ApiResponse<List<LaborByEmployeeDto>>> GetLaborByEmployee(DateTime startDate, DateTime endDate);

        /// <summary>
        /// Returns a single UserDto rather than a list, and is served from the Report route.
        /// </summary>
        [Get("/api/Report/GetUserInfo")]
        IObservable<ApiResponse<UserDto>> GetUserInfo();

        [Get("/api/Report/GetCriticalLabs")]
        IObservable<ApiResponse<List<CriticalLabsDto>>> GetCriticalLabs(DateTime startDate, DateTime endDate);

        /// <summary>
        /// Fetches one resident by a string id. The resident-scoped calls below take residentId as
        /// a string, while the entity-scoped calls take an int entityId.
        /// </summary>
        [Get("/api/Resident/GetResident")]
        IObservable<ApiResponse<ResidentDto>> GetResident(string residentId);

        [Get("/api/Resident/GetVitals")]
        IObservable<ApiResponse<List<VitalDto>>> GetVitals(string residentId);

        /// <summary>
        /// Combines an int entityId with the date range; each returned row is an AbnormalVitalDto,
        /// which extends Resident.
        /// </summary>
        [Get("/api/Resident/GetAbnormalVitals")]
        IObservable<ApiResponse<List<AbnormalVitalDto>>> GetAbnormalVitals(int entityId, DateTime startDate, DateTime endDate);

        [Get("/api/Resident/GetLabs")]
        IObservable<ApiResponse<List<LabDto>>> GetLabs(string residentId);

        /// <summary>
        /// hours is sent as an integer query parameter alongside residentId.
        /// </summary>
        [Get("/api/Resident/GetProgressNotes")]
        IObservable<ApiResponse<List<ProgressNoteDto>>> GetProgressNotes(string residentId, int hours);

        /// <summary>
        /// Takes the same hours parameter, but scoped by entityId instead of by a resident.
        /// </summary>
        [Get("/api/Resident/GetProgressNotesByEntity")]
        IObservable<ApiResponse<List<ProgressNoteDto>>> GetProgressNotesByEntity(int entityId, int hours);

        /// <summary>
        /// isActive is sent as a boolean query parameter together with entityId.
        /// </summary>
        [Get("/api/Resident/GetResidents")]
        IObservable<ApiResponse<List<ResidentListDto>>> GetResidents(int entityId, bool isActive);

        [Get("/api/Resident/GetHospitalTransfers")]
        IObservable<ApiResponse<List<HospitalTransferDto>>> GetHospitalTransfers(DateTime startDate, DateTime endDate);

        /// <summary>
        /// Returns the changelog body as a plain string.
        /// </summary>
        [Get("/api/Mobile/GetChangelog")]
        IObservable<ApiResponse<string>> GetMobileChangelog();
    }
}
