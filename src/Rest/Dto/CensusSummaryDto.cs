/*
 * Holds a census summary for one facility: actual, Medicare and QMix counts, their budget figures,
 * and variances from yesterday and from budget. IRestService.GetCensusSummary returns a list of
 * these for a start and end date. Counts are int and the percentages are decimal, so a fractional
 * percent such as 97.5 keeps its fraction when deserialized.
 */
using System;
using Newtonsoft.Json;

namespace Quavenor.Rest.Dto
{
    public class CensusSummaryDto
    {
        [JsonProperty("EntityID")]
        public int EntityId { get; set; }
        public string Region { get; set; }
        public string Facility { get; set; }
        /// <summary>
        /// Date is an integer, while FullDate carries the DateTime; both are taken from the payload
        /// as they come.
        /// </summary>
        public int Date { get; set; }
        public DateTime FullDate { get; set; }
        public int ActualCensus { get; set; }
        public int YesterdayActualCensus { get; set; }
        public int MedicareCensus { get; set; }
        public int Admissions { get; set; }
        public int Readmissions { get; set; }
        public int Discharges { get; set; }
        public int OtherDischarges { get; set; }
        public int DischargesToHospital { get; set; }
        /// <summary>
        /// The attributes on the QMix members spell out the same text as the property names, so the
        /// JSON keys match them exactly as written.
        /// </summary>
        [JsonProperty("QMix")]
        public int QMix { get; set; }
        public int VarianceFromYesterday { get; set; }
        public int VarianceFromBudget { get; set; }
        public int ActualBudgetCensus { get; set; }
        [JsonProperty("QMixBudgetCensus")]
        public int QMixBudgetCensus { get; set; }
        public int MedicareBudgetCensus { get; set; }
        [JsonProperty("VarianceFromYesterdayQMix")]
        public int VarianceFromYesterdayQMix { get; set; }
        [JsonProperty("VarianceFromBudgetQMix")]
        public int VarianceFromBudgetQMix { get; set; }
        public int VarianceFromYesterdayMedicare { get; set; }
        public int VarianceFromBudgetMedicare { get; set; }
        public decimal ActualCensusPercent { get; set; }
        public decimal MedicareCensusPercent { get; set; }
        [JsonProperty("QMixCensusPercent")]
        public decimal QMixCensusPercent { get; set; }
    }
}
