/*
 * Contract for clinical data (temperatures, oxygen saturation, labs, vitals and progress notes),
 * fetched per entity, per resident or per date range and pushed out through Rx subjects rather
 * than returned. Most feeds pair a Load method with a Refresh method. Temps and O2 sats also
 * expose a RefreshLoader subject, which keeps the refresh busy state apart from the first-load
 * one.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using Quavenor.Rest.Dto;

namespace Quavenor.Services
{
    public interface IClinicalService
    {
        void LoadClinicalTemps();

        void LoadClinicalO2Sats();

        void LoadClinicalCriticalLabs(DateTime startDate, DateTime endDate);

        /// <summary>
        /// Abnormal vitals is the only load that takes both an entity id and a date range.
        /// </summary>
        void LoadClinicalAbnormalVitals(int entityId, DateTime startDate, DateTime endDate);

        void LoadClinicalVitals(string residentId);

        void LoadClinicalLabs(string residentId);

        void LoadClinicalProgressNotes(string residentId);

        /// <summary>
        /// This load takes an hour count in place of the start and end dates used by the other
        /// range loads.
        /// </summary>
        void LoadClinicalProgressNotesByEntity(int entityId, int hours);

        void RefreshTempsItem();

        void RefreshO2SatsItem();

        void RefreshVitalsItem(string residentId);

        void RefreshLabsItem(string residentId);

        void RefreshProgressNotesItem(string residentId);

        void RefreshProgressNotesByEntityItem(int entityId, int hours);

        void ClearItems();

        BehaviorSubject<bool> ClinicalTempsLoader { get; set; }
        BehaviorSubject<bool> ClinicalTempsRefreshLoader { get; set; }
        BehaviorSubject<string> ClinicalTempsError { get; set; }
        BehaviorSubject<List<HighTempsDto>> ClinicalTempsItems { get; set; }

        BehaviorSubject<bool> ClinicalO2SatLoader { get; set; }
        BehaviorSubject<bool> ClinicalO2SatRefreshLoader { get; set; }
        BehaviorSubject<string> ClinicalO2SatError { get; set; }
        BehaviorSubject<List<O2SatsDto>> ClinicalO2SatItems { get; set; }

        BehaviorSubject<bool> ClinicalCriticalLabsLoader { get; set; }
        BehaviorSubject<string> ClinicalCriticalLabsError { get; set; }

        /// <summary>
        /// Critical labs and abnormal vitals publish on plain Subjects, which do not replay. A
        /// subscriber must attach before the list is published to see it.
        /// </summary>
        Subject<List<CriticalLabsDto>> ClinicalCriticalLabsItems { get; set; }

        BehaviorSubject<bool> ClinicalAbnormalVitalsLoader { get; set; }
        BehaviorSubject<string> ClinicalAbnormalVitalsError { get; set; }

        Subject<List<AbnormalVitalDto>> ClinicalAbnormalVitalsItems { get; set; }

        /// <summary>
        /// Per-resident vitals, labs and progress notes have Error and Items subjects but no
        /// Loader, so their busy state cannot be observed through this interface.
        /// </summary>
        BehaviorSubject<string> ClinicalVitalsError { get; set; }
        BehaviorSubject<List<VitalDto>> ClinicalVitalsItems { get; set; }

        BehaviorSubject<string> ClinicalLabsError { get; set; }
        BehaviorSubject<List<LabDto>> ClinicalLabsItems { get; set; }

        BehaviorSubject<string> ClinicalProgressNotesError { get; set; }
        BehaviorSubject<List<ProgressNoteDto>> ClinicalProgressNotesItems { get; set; }
        
        BehaviorSubject<bool> ClinicalProgressNotesByEntityLoader { get; set; }
        BehaviorSubject<string> ClinicalProgressNotesByEntityError { get; set; }
        BehaviorSubject<List<ProgressNoteDto>> ClinicalProgressNotesByEntityItems { get; set; }
        void ClearVitalsItem();
        void ClearLabsItem();
    }
}
