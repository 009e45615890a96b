/*
 * Holds one census row per facility and payer, with admission, discharge and variance counts;
 * IRestService.GetCensusByPayer returns a list of these for a start and end date.
 */
using Newtonsoft.Json;

namespace Quavenor.Rest.Dto
{
    public class CensusByPayerDto
    {
        /// <summary>
        /// JsonProperty binds the payload's EntityID key to EntityId.
        /// </summary>
        [JsonProperty("EntityID")]
        public int EntityId { get; set; }
        public string Region { get; set; }
        public string Facility { get; set; }
        public string Payor { get; set; }
        public int Date { get; set; }
        public int TotalCensus { get; set; }
        public int YesterdayTotalCensus { get; set; }
        public int Admissions { get; set; }
        public int Readmissions { get; set; }
        public int Discharges { get; set; }
        public int DischargesOther { get; set; }
        public int DischargeToHospital { get; set; }
        public int VarianceFromYesterday { get; set; }
        public int VarianceFromBudget { get; set; }
    }
}
