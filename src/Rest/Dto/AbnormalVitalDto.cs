/*
 * Carries one abnormal vital reading on top of the Resident fields; IRestService.GetAbnormalVitals
 * returns a list of these.
 */
using System;
using Quavenor.Models;
using Newtonsoft.Json;

namespace Quavenor.Rest.Dto
{
    public class AbnormalVitalDto : Resident
    {
        /// <summary>
        /// The JSON keys VitalsID, VitalsType and VitalsDate bind to the shorter property names
        /// below them.
        /// </summary>
        [JsonProperty("VitalsID")]
        public int Id { get; set; }

        [JsonProperty("VitalsType")]  
        public string Type { get; set; }

        [JsonProperty("VitalsDate")]  
        public DateTime Date { get; set; }

        public string Result { get; set; }   

        public string ExceptionType { get; set; }    
    
        public string ExceptionDescription { get; set; }    
    }
}
