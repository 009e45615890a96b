/*
 * Shared string and enum constants for the app: labels for reports and filters, model and module
 * identifiers, navigation route names and the keys used to pass values between pages, date-range
 * choices and vital-sign names. Nothing here holds state, and every member is a compile-time
 * constant. Code in other assemblies keeps the value it was built with, so a changed value reaches
 * that code only after it is rebuilt.
 */
namespace Quavenor.Helpers
{
    public static class Const
    {
        #region Lookup Constants
        /// <summary>
        /// Filter kinds take ordinal values in declaration order, from Facility = 0 to VitalType =
        /// 5. Inserting a member in the middle shifts every later value wherever the numbers are
        /// stored or compared.
        /// </summary>
        public enum Filter
        {
            Facility,
            Region,
            Portfolio,
            NoteType,
            DateRange,
            VitalType
        }

        /// <summary>
        /// Some field names are abbreviations of the text they hold, e.g. Mcr holds "Medicare" and
        /// Ot holds "Overtime".
        /// </summary>
        public const string Actual = "Actual";
        public const string Mcr = "Medicare";
        public const string QMix = "QMix";
        public const string Hppd = "HPPD";
        public const string Ot = "Overtime";
        public const string Agency = "Agency";

        /// <summary>
        /// These period labels differ in form from the DateRange region, e.g. "Last 7 Days" here
        /// versus "7 Days" there, so the two sets cannot stand in for each other as text.
        /// </summary>
        public const string Last7D = "Last 7 Days";
        public const string Last4W = "Last 4 W";
        public const string LastYear = "Last Year";

        public const string DayFilter = "Day";
        public const string WeekFilter = "Week";
        public const string MonthFilter = "Month";

        /// <summary>
        /// Upper-case report titles. Each pairs by name with a route below, e.g. DailyCensusString
        /// with NavigateReportDailyCensus, but the two lookup titles pair with NavigateApp...
        /// routes instead.
        /// </summary>
        public const string DailyCensusString = "DAILY CENSUS";
        public const string AdmissionsString = "ADMISSIONS";
        public const string DischargesString = "DISCHARGES";
        public const string DailyLaborString = "DAILY LABOR";
        public const string O2SatsString = "O2 SATS";
        public const string TempsString = "TEMPS";
        public const string CriticalLabsString = "CRITICAL LABS";
        public const string AbnormalVitalsString = "ABNORMAL VITALS";
        public const string HospitalTransfersString = "HOSPITAL TRANSFERS";
        public const string ResidentLookupString = "RESIDENT LOOKUP";
        public const string ProgressNotesLookupString = "PROGRESS NOTES LOOKUP";
        #endregion

        #region Models

        /// <summary>
        /// Model identifiers are digits held as strings, the same element type as the
        /// List&lt;string&gt; from IUserService.GetUserModels. The numbers skip values (3, 5, 6, 7,
        /// 8, 13, 16, 19), so none can be found by counting from another.
        /// </summary>
        public const string CensusModel = "3";
        public const string PayrollModel = "5";
        public const string FinancialModel = "6";
        public const string GlDetailModel = "7";
        public const string ARAgingModel = "8";
        public const string ElveRixArAgingModel = "13";
        public const string PurchasingModel = "16";
        public const string ClinicalModel = "19";

        #endregion

        #region Modules

        public const string CensusModule = "Census";
        public const string StaffingModule = "Staffing";
        public const string ClinicalModule = "Clinical";
        public const string FinancialModule = "Financial";
        public const string CollectionsModule = "Collections";

        #endregion

        #region Navigation

        public const string NavigateReports = "Reports";
        public const string NavigateReportDailyCensus = "ReportDailyCensus";
        public const string NavigateReportAdmissions = "ReportAdmissions";
        public const string NavigateReportDischarges = "ReportDischarges";
        public const string NavigateReportO2Sats = "ReportO2Sats";
        public const string NavigateReportDailyLabor = "ReportDailyLabor";
        public const string NavigateReportTemps = "ReportTemps";
        public const string NavigateReportCriticalLabs = "ReportCriticalLabs";
        public const string NavigateReportAbnormalVitals = "ReportAbnormalVitals";
        public const string NavigateReportHospitalTransfers = "ReportHospitalTransfers";
        public const string NavigateTabs = "app:///NavigationPage/Tabs";
        public const string NavigateNoAccess = "NoAccess";
        public const string NavigateSignIn = "app:///SignIn";
        public const string NavigateSignInPath = "/SignIn";
        public const string NavigateProgressNoteDetail = "ProgressNoteDetail";
        public const string NavigateResidentDetail = "ResidentDetail";
        public const string NavigateAppResidentLookup = "AppResidentLookup";
        public const string NavigateAppProgressNotesLookup = "AppProgressNotesLookup";
        public const string NavigateFilter = "Filter";
        public const string NavigateMultiSelect = "MultiSelect";
        public const string NavigateWhatsNew = "WhatsNew";

        #endregion

        #region NavigationParams

        /// <summary>
        /// Keys for values passed between pages, so the sender and reader must use the same
        /// constant. ParamProgressNote lacks the Id suffix in its name, but its key is
        /// "ProgressNoteId".
        /// </summary>
        public const string ParamModule = "Module";
        public const string ParamResidentId = "ResidentId";
        public const string ParamResidentName = "ResidentName";
        public const string ParamProgressNote = "ProgressNoteId";
        public const string ParamFilterList = "FilterList";
        public const string ParamMultiSelectListNoteTypes = "MultiSelectListNoteTypes";
        public const string ParamMultiSelectListVitalTypes = "MultiSelectListVitalTypes";
        public const string ParamNoteTypesList = "NoteTypesList";
        public const string ParamVitalTypesList = "VitalTypesList";
        public const string ParamDateRangeList = "DateRangeList";
        public const string ParamSelectedFacility = "SelectedFacility";

        #endregion

        #region DateRange

        /// <summary>
        /// These are plain display text with no duration attached, so code that needs start and end
        /// dates has to map each exact string itself.
        /// </summary>
        public const string DateRange24Hours = "24 Hours";
        public const string DateRange3Days = "3 Days";
        public const string DateRange7Days = "7 Days";
        public const string DateRangeToday = "Today";
        public const string DateRangeYesterday = "Yesterday";
        public const string DateRangeThisWeek = "This Week";
        public const string DateRangeLastWeek = "Last Week";
        public const string DateRangeThisMonth = "This Month";
        public const string DateRangeLastMonth = "Last Month";
        #endregion

        #region Vitals

        /// <summary>
        /// O2Sats is "O2 sats" while O2SatsString above is "O2 SATS", so the two are equal only
        /// under a case-insensitive comparison.
        /// </summary>
        public const string Weight = "Weight";
        public const string PainLevel = "Pain Level";
        public const string Respiration = "Respiration";
        public const string BpSystolic = "BP - Systolic";
        public const string Temperature = "Temperature";
        public const string Pulse = "Pulse";
        public const string O2Sats = "O2 sats";
        public const string BloodSugar = "Blood Sugar";

        #endregion
    }
}
