/*
 * Contract giving the report tiles, and their count, for a named module.
 */
using System.Collections.Generic;
using Quavenor.Models;

namespace Quavenor.Services
{
    public interface IReportModulesService
    {
        int GetReportCountForModule(string module);
        List<ReportTileData> GetReportsForModule(string module);
    }
}
