/*
 * Holds one point of a census trend for a facility, with census, admission and discharge counts
 * plus the DPLarge, DPMedium and DPSmall strings, Offset and QuickFilter;
 * IRestService.GetCensusTrend returns these without any date parameters.
 */
using Newtonsoft.Json;

namespace Quavenor.Rest.Dto
{
    public class CensusTrendDto
    {
        /// <summary>
        /// Binds the JSON key EntityID to EntityId.
        /// </summary>
        [JsonProperty("EntityID")]
        public int EntityId { get; set; }
        public string Region { get; set; }
        public string Facility { get; set; }
        public string DPLarge { get; set; }
        public string DPMedium { get; set; }
        public string DPSmall { get; set; }
        public int Offset { get; set; }
        public string QuickFilter { get; set; }
        public int ActualCensus { get; set; }
        public int MedicareCensus { get; set; }
        public int Admissions { get; set; }
        public int Readmissions { get; set; }
        public int Discharges { get; set; }
        public int OtherDischarges { get; set; }
        public int DischargesToHospital { get; set; }
        [JsonProperty("QMix")]
        public int QMix { get; set; }
    }
}
