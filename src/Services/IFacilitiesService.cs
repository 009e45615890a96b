/*
 * Contract for the facility list and the selected facility. Both are exposed as BehaviorSubjects,
 * so a subscriber receives the latest value as soon as it subscribes.
 */
using System.Collections.Generic;
using System.Reactive.Subjects;
using Quavenor.Rest.Dto;

namespace Quavenor.Services
{
    public interface IFacilitiesService
    {
        void LoadFacilities();

        BehaviorSubject<List<FacilityDto>> GetFacilities();

        void SetSelectedFacility(FacilityDto facility);

        BehaviorSubject<FacilityDto> GetSelectedFacility();
        
        void ClearItems();
    }
}
