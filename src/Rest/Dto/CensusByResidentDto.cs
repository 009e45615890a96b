/*
 * Holds one census row per resident and payer at a facility, with name parts, identifiers and
 * totals; IRestService.GetCensusByResident returns a list of these for a start and end date.
 */
using Newtonsoft.Json;

namespace Quavenor.Rest.Dto
{
    public class CensusByResidentDto
    {
        /// <summary>
        /// Maps the JSON key EntityID onto EntityId.
        /// </summary>
        [JsonProperty("EntityID")]
        public int EntityId { get; set; }
        public string Region { get; set; }
        public string Facility { get; set; }
        public string Payer { get; set; }
        public int PayerSortOrder { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }
        public string ResidentNumber { get; set; }
        public string ResidentId { get; set; }
        public int Date { get; set; }
        public int TotalCensus { get; set; }
        public int TotalAdmissions { get; set; }
        public int TotalDischarges { get; set; }
    }
}
