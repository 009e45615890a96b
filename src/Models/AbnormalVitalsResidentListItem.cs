/*
 * Per-resident header for the abnormal vitals list, built from the resident identity fields of one
 * AbnormalVitalDto and held in properties inherited from Resident.
 */
using Quavenor.Rest.Dto;
using System.Collections.Generic;

namespace Quavenor.Models
{
	public class AbnormalVitalsResidentListItem : Resident
	{
		public AbnormalVitalsResidentListItem(AbnormalVitalDto abnormalVitalDto)
		{
			EntityId = abnormalVitalDto.EntityId;
			FacilityName = abnormalVitalDto.FacilityName;
			Region = abnormalVitalDto.Region;
			Portfolio = abnormalVitalDto.Portfolio;
			ResidentId = abnormalVitalDto.ResidentId;
			ResidentNumber = abnormalVitalDto.ResidentNumber;
			ResidentFirstName = abnormalVitalDto.ResidentFirstName;
			ResidentLastName = abnormalVitalDto.ResidentLastName;
			ResidentFullName = abnormalVitalDto.ResidentFullName;
		}

		/// <summary>
		/// The constructor leaves this null, so whoever builds the item must assign the resident's
		/// reading rows.
		/// </summary>
		public List<AbnormalVitalsListItem> AbnormalVitalsListItems { get; set; }
	}
}
