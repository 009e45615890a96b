/*
 * Builds the report tiles for the Census, Staffing and Clinical modules and counts how many a user
 * may see. GetReportCountForModule first checks the user's models through IUserService and then
 * takes the count from GetReportsForModule, so the count and the tile list always come from the
 * same code. GetReportsForModule does no model check itself and returns the tiles for a module
 * name whatever the user holds.
 */
using System.Collections.Generic;

using Quavenor.Helpers;

namespace Quavenor.Services
{
    public class ReportModulesService : IReportModulesService
    {
        private IUserService UserService { get; }
        
        public ReportModulesService(IUserService userService)
        {
            UserService = userService;
        }
        
        /// <summary>
        /// Returns 0 for an unknown module name or when the user lacks the matching model. Staffing
        /// is gated by the payroll model. Otherwise the count is whatever GetReportsForModule
        /// builds, e.g. 4 for Census and 1 for Staffing.
        /// </summary>
        public int GetReportCountForModule(string module)
        {
            switch (module)
            {
                case "Census":
                    if (!UserService.HasCensusModel())
                    {
                        return 0;
                    }
                    return GetReportsForModule(module).Count;
                case "Staffing":
                    if (!UserService.HasPayrollModel())
                    {
                        return 0;
                    }
                    return GetReportsForModule(module).Count;
                case "Clinical":
                    if (!UserService.HasClinicalModel())
                    {
                        return 0;
                    }
                    return GetReportsForModule(module).Count;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Every call returns a new list of new tile objects, so a caller that changes a tile does
        /// not affect other callers. An unmatched module name returns an empty list.
        /// </summary>
        public List<Models.ReportTileData> GetReportsForModule(string module)
        {
            List<Models.ReportTileData> reportTileDataList = new List<Models.ReportTileData>();
            
            // All nine tiles are built on every call, though at most four are kept by the switch
            // below.
            Models.ReportTileData Census = new Models.ReportTileData("DAILY CENSUS", 0, QuavenorIconsFont.DailyCensus);
            Models.ReportTileData Admissions = new Models.ReportTileData("ADMISSIONS", 0, QuavenorIconsFont.Admissions);
            Models.ReportTileData Discharges = new Models.ReportTileData("DISCHARGES", 0, QuavenorIconsFont.Discharges);
            
            Models.ReportTileData StaffingSummary = new Models.ReportTileData("DAILY LABOR", 0, QuavenorIconsFont.DailyLabor);
            
            Models.ReportTileData CriticalLabs = new Models.ReportTileData("CRITICAL LABS", 0, QuavenorIconsFont.LabCritical);
            Models.ReportTileData AbnormalVitals = new Models.ReportTileData("ABNORMAL VITALS", 0, QuavenorIconsFont.Vital);
            Models.ReportTileData HospitalTransfers = new Models.ReportTileData("HOSPITAL TRANSFERS", 0, QuavenorIconsFont.HospitalTransfer);
            Models.ReportTileData O2Sats = new Models.ReportTileData(Const.O2SatsString, 0, QuavenorIconsFont.Oxygen);
            Models.ReportTileData Temps = new Models.ReportTileData(Const.TempsString, 0, QuavenorIconsFont.Temperature);
            
            switch (module)
            {
                case "Census":
                    reportTileDataList.AddRange(new[] { Census, HospitalTransfers, Admissions, Discharges });
                    break;
                case "Staffing":
                    reportTileDataList.AddRange(new[] { StaffingSummary });
                    break;
                case "Clinical":
                    reportTileDataList.AddRange(new[] { CriticalLabs, AbnormalVitals, O2Sats, Temps });
                    break;
            }
            // Colour follows position, not the report: for Census, DAILY CENSUS gets the colour
            // for index 0 and HOSPITAL TRANSFERS the one for index 1. Reordering an AddRange array
            // therefore changes the tile colours.
            for (int i = 0; i < reportTileDataList.Count; i++)
            {
                reportTileDataList[i].BackgroundColor = Helpers.Util.GetColorByLocation(i);
            }
            return reportTileDataList;
        }
    }
}
