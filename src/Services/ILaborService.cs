/*
 * Contract for loading staffing labor figures. Each feed has a Loader, an Error and an Items
 * subject, and the void Load methods report only through those subjects.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using Quavenor.Rest.Dto;

namespace Quavenor.Services
{
    public interface ILaborService
    {
        void LoadLaborSummary(DateTime startDate, DateTime endDate);

        void LoadLaborDirectCareSummary();

        void LoadLaborByEmployees(DateTime startDate, DateTime endDate);

        void LoadLaborDirectCareTrend();

        /// <summary>
        /// Both overloads feed the same LaborByCategory subjects, one with an explicit date range
        /// and one without. A subscriber cannot tell from a value which overload produced it.
        /// </summary>
        void LoadLaborByCategory();
        void LoadLaborByCategory(DateTime startDate, DateTime endDate);

        void ClearItems();

        BehaviorSubject<bool> LaborSummaryLoader { get; set; }
        BehaviorSubject<string> LaborSummaryError { get; set; }

        BehaviorSubject<List<LaborSummaryDto>> LaborSummaryItems { get; set; }

        BehaviorSubject<bool> LaborDirectCareSummaryLoader { get; set; }
        BehaviorSubject<string> LaborDirectCareSummaryError { get; set; }

        /// <summary>
        /// The direct-care summary reuses LaborSummaryDto, the same item type as LaborSummaryItems.
        /// </summary>
        BehaviorSubject<List<LaborSummaryDto>> LaborDirectCareSummaryItems { get; set; }

        BehaviorSubject<bool> LaborByEmployeeLoader { get; set; }
        BehaviorSubject<string> LaborByEmployeeError { get; set; }

        BehaviorSubject<List<LaborByEmployeeDto>> LaborByEmployeeItems { get; set; }

        BehaviorSubject<bool> LaborDirectCareTrendLoader { get; set; }
        BehaviorSubject<string> LaborDirectCareTrendError { get; set; }

        BehaviorSubject<List<LaborTrendDto>> LaborDirectCareTrendItems { get; set; }

        BehaviorSubject<bool> LaborByCategoryLoader { get; set; }
        BehaviorSubject<string> LaborByCategoryError { get; set; }

        BehaviorSubject<List<LaborByCategoryDto>> LaborByCategoryItems { get; set; }
    }
}
