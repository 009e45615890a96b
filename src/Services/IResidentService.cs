/*
 * Contract for one resident's detail and an entity's resident list, published on BehaviorSubjects.
 * The single-resident feed has separate Loader and RefreshLoader subjects, so a refresh can be
 * shown apart from a first load.
 */
using System.Collections.Generic;
using System.Reactive.Subjects;
using Quavenor.Rest.Dto;

namespace Quavenor.Services
{
    public interface IResidentService
    {
        void LoadResident(string residentId);

        void RefreshResident(string residentId);

        void LoadResidents(int entityId);

        BehaviorSubject<bool> ResidentLoader { get; set; }
        BehaviorSubject<bool> ResidentRefreshLoader { get; set; }
        BehaviorSubject<string> ResidentError { get; set; }
        BehaviorSubject<ResidentDto> ResidentItem { get; set; }
        void ClearResident();


        BehaviorSubject<bool> ResidentsLoader { get; set; }
        BehaviorSubject<string> ResidentsError { get; set; }
        BehaviorSubject<List<ResidentListDto>> ResidentsItem { get; set; }
        void ClearResidents();
    }
}
