/*
 * Extends Resident with the details of one hospital transfer: when, where and why it happened, who
 * ordered it, the payer, the physician, the last admission and the length of stay.
 * IRestService.GetHospitalTransfers returns a list of these for a start and end date.
 */
using System;
using Quavenor.Models;
using Newtonsoft.Json;

namespace Quavenor.Rest.Dto
{
    public class HospitalTransferDto : Resident
    {
        /// <summary>
        /// The JSON key CensusID maps to CensusId, which is held as a string.
        /// </summary>
        [JsonProperty("CensusID")]
        public string CensusId { get; set; }       
        public DateTime DateOfTransfer { get; set; }       
        public string DayOfTransfer { get; set; }        
        public string TimeOfTransfer { get; set; }        
        public string PurposeOfStay { get; set; }        
        public string TransferredTo { get; set; }        
        public string OrderedBy { get; set; }       
        public string TransferReason { get; set; }        
        public string Planned { get; set; }
        public string Outcome { get; set; }        
        public string Payer { get; set; }        
        public string PrimaryPhysicianName { get; set; }       
        public string PrimaryPhysicianProfession { get; set; }        
        public DateTime LastAdmissionDate { get; set; }       
        public int LengthOfStay { get; set; }       
        /// <summary>
        /// An int rather than a bool, unlike EmergencyFlag; the value is taken from the payload as
        /// it comes.
        /// </summary>
        public int TransferredWithin30DaysOfAdmission { get; set; }        
        public bool EmergencyFlag { get; set; }
    }
}
