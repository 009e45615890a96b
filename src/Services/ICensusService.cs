/*
 * Contract for loading census data and publishing it through Rx subjects. Every Load method
 * returns void, and results, failures and busy state arrive on the matching Items, Error and
 * Loader subjects. Most of these are BehaviorSubjects, so a subscriber that attaches after a load
 * still receives the latest value.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using Quavenor.Rest.Dto;

namespace Quavenor.Services
{
    public interface ICensusService
    {
        void LoadCensusSummary(DateTime startDate, DateTime endDate);

        void LoadCensusByResidents(DateTime startDate, DateTime endDate);

        void LoadAdmissionsByResidents(DateTime startDate, DateTime endDate);

        void LoadDischargesByResidents(DateTime startDate, DateTime endDate);

        void LoadCensusByPayer(DateTime startDate, DateTime endDate);

        /// <summary>
        /// Unlike the other loads, the census trend takes no start or end date.
        /// </summary>
        void LoadCensusTrend();

        void LoadHospitalTransfers(DateTime startDate, DateTime endDate);
        void ClearItems();

        BehaviorSubject<bool> CensusSummaryLoader { get; set; }
        BehaviorSubject<string> CensusSummaryError { get; set; }

        BehaviorSubject<List<CensusSummaryDto>> CensusSummaryItems { get; set; }

        BehaviorSubject<bool> CensusByResidentLoader { get; set; }
        BehaviorSubject<string> CensusByResidentError { get; set; }

        BehaviorSubject<List<CensusByResidentDto>> CensusByResidentItems { get; set; }

        BehaviorSubject<bool> AdmissionsByResidentLoader { get; set; }
        BehaviorSubject<string> AdmissionsByResidentError { get; set; }

        BehaviorSubject<List<AdmissionsByResidentDto>> AdmissionsByResidentItems { get; set; }

        BehaviorSubject<bool> DischargesByResidentLoader { get; set; }
        BehaviorSubject<string> DischargesByResidentError { get; set; }

        BehaviorSubject<List<DischargesByResidentDto>> DischargesByResidentItems { get; set; }

        BehaviorSubject<bool> CensusByPayerLoader { get; set; }
        BehaviorSubject<string> CensusByPayerError { get; set; }

        BehaviorSubject<List<CensusByPayerDto>> CensusByPayerItems { get; set; }

        BehaviorSubject<bool> CensusTrendLoader { get; set; }
        BehaviorSubject<string> CensusTrendError { get; set; }

        BehaviorSubject<List<CensusTrendDto>> CensusTrendItems { get; set; }

        BehaviorSubject<bool> HospitalTransfersLoader { get; set; }
        BehaviorSubject<string> HospitalTransfersError { get; set; }

        /// <summary>
        /// Hospital transfers use a plain Subject, which keeps no last value. Lists published
        /// before a subscriber attaches are not replayed to it.
        /// </summary>
        Subject<List<HospitalTransferDto>> HospitalTransfersItems { get; set; }
    }
}
