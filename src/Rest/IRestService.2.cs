using System;
using System.Collections.Generic;
using Quavenor.Rest.Dto;
using Refit;

namespace Quavenor.Rest
{
    /// <summary>
    /// Refit client: each call returns a cold observable, so the HTTP request is sent on subscribe
    /// and again on every further subscribe.
    /// </summary>
    public interface IRestService
    {
        [Get("/tenant/validate/{tenantId}")]
        IObservable<ApiResponse<string>> Validate(string tenantId);

        [Get("/api/user/GetUserPermissions/{username}/")]
        IObservable<ApiResponse<List<PermissionDto>>> GetPermissions(string username);

        [Get("/rule/get")]
        IObservable<ApiResponse<List<RuleDto>>> FetchRules();

        [Get("/api/census/summary")]
        IObservable<ApiResponse<List<CensusSummaryDto>>> GetCensusSummary(DateTime startDate, DateTime endDate);

        [Get("/api/census/payer")]
        IObservable<ApiResponse<List<CensusByPayerDto>>> GetCensusByPayer(DateTime startDate, DateTime endDate);

        [Get("/api/census/trend")]
        IObservable<ApiResponse<List<CensusTrendDto>>> GetCensusTrend();

        /// <summary>
        /// Both overloads hit the same endpoint; this one sends no dates, so the server chooses the
        /// range.
        /// </summary>
        [Get("/api/labor/summary")]
        IObservable<ApiResponse<List<LaborSummaryDto>>> GetLaborSummary([AliasAs("ReportingCategories")] string reportingCategories);

        [Get("/api/labor/summary")]
        IObservable<ApiResponse<List<LaborSummaryDto>>> GetLaborSummary([AliasAs("ReportingCategories")] string reportingCategories, DateTime startDate, DateTime endDate);

        [Get("/api/labor/category")]
        IObservable<ApiResponse<List<LaborByCategoryDto>>> GetLaborByCategory(DateTime startDate, DateTime endDate);

        /// <summary>
        /// Same endpoint without dates, so the server chooses the range.
        /// </summary>
        [Get("/api/labor/category")]
        IObservable<ApiResponse<List<LaborByCategoryDto>>> GetLaborByCategory ();

        [Get("/api/labor/trend")]
        IObservable<ApiResponse<List<LaborTrendDto>>> GetLaborTrend([AliasAs("ReportingCategories")] string reportingCategories);

        [Get("/api/facility/all")]
        IObservable<ApiResponse<List<FacilityDto>>> GetFacilities();

        [Get("/api/clinical/lowo2sats")]
        IObservable<ApiResponse<List<O2SatsDto>>> GetLowO2Sats();

        [Get("/api/clinical/hightemps")]
        IObservable<ApiResponse<List<HighTempsDto>>> GetHighTemps();

        [Get("/api/census/resident")]
        IObservable<ApiResponse<List<CensusByResidentDto>>> GetCensusByResident(DateTime startDate, DateTime endDate);

        [Get("/api/census/admissions")]
        IObservable<ApiResponse<List<AdmissionsByResidentDto>>> GetAdmissionsByResident(DateTime startDate, DateTime endDate);

        [Get("/api/census/discharges")]
        IObservable<ApiResponse<List<DischargesByResidentDto>>> GetDischargesByResident(DateTime startDate, DateTime endDate);

        [Get("/api/labor/employee")]
        IObservable<ApiResponse<List<LaborByEmployeeDto>>> GetLaborByEmployee(DateTime startDate, DateTime endDate);

        [Get("/api/user/mobile/info")]
        IObservable<ApiResponse<UserDto>> GetUserInfo();

        [Get("/api/clinical/labs/critical")]
        IObservable<ApiResponse<List<CriticalLabsDto>>> GetCriticalLabs(DateTime startDate, DateTime endDate);

        /// <summary>
        /// Parameters not named in the route, such as residentId here, go into the query string.
        /// </summary>
        [Get("/api/resident")]
        IObservable<ApiResponse<ResidentDto>> GetResident(string residentId);

        [Get("/api/clinical/vitals")]
        IObservable<ApiResponse<List<VitalDto>>> GetVitals(string residentId);

        [Get("/api/clinical/vitals/critical")]
        IObservable<ApiResponse<List<AbnormalVitalDto>>> GetAbnormalVitals(int entityId, DateTime startDate, DateTime endDate);

        [Get("/api/clinical/labs")]
        IObservable<ApiResponse<List<LabDto>>> GetLabs (string residentId);

        /// <summary>
        /// Shares its route with GetProgressNotesByEntity; only the query parameter name
        /// (residentId or entityId) differs.
        /// </summary>
        [Get("/api/clinical/progressnotes")]
        IObservable<ApiResponse<List<ProgressNoteDto>>> GetProgressNotes(string residentId, int hours);
        
        [Get("/api/clinical/progressnotes")]
        IObservable<ApiResponse<List<ProgressNoteDto>>> GetProgressNotesByEntity(int entityId, int hours);

        [Get("/api/residents")]
        IObservable<ApiResponse<List<ResidentListDto>>> GetResidents(int entityId, bool isActive);

        [Get("/api/census/hospitaltransfers")]
        IObservable<ApiResponse<List<HospitalTransferDto>>> GetHospitalTransfers(DateTime startDate, DateTime endDate);

        /// <summary>
        /// Returns raw text, so the body is handed back as a string rather than deserialized.
        /// </summary>
        [Get("/api/changelog/mobile")]
        [Headers("content-type: text/html; charset=utf8")]
        IObservable<ApiResponse<string>> GetMobileChangelog();
    }
}
