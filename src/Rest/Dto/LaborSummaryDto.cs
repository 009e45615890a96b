/*
 * Facility-level labor summary: hours, HPPD and dollars for regular, agency, overtime and
 * productive time, agency and overtime percentages, the productive budget, and variances of
 * productive HPPD.
 */
using System;
using Newtonsoft.Json;

namespace Quavenor.Rest.Dto
{
	public class LaborSummaryDto
	{
		/// <summary>
		/// The service sends this key as "EntityID".
		/// </summary>
		[JsonProperty("EntityID")]
		public int EntityId { get; set; }
		public string Region { get; set; }
		public string Facility { get; set; }
		/// <summary>
		/// Date arrives as an integer alongside FullDate as a DateTime; nothing here converts one
		/// to the other.
		/// </summary>
		public int Date { get; set; }
		public DateTime FullDate { get; set; }
		public double RegularHours { get; set; }
		public double RegularHPPD { get; set; }
		public double RegularDollars { get; set; }
		public double AgencyHours { get; set; }
		public double AgencyPercent { get; set; }
		public double AgencyHPPD { get; set; }
		public double OverTimeHours { get; set; }
		public double OverTimePercent { get; set; }
		public double ProductiveHours { get; set; }
		public double ProductiveHPPD { get; set; }
		public double ProductiveDollars { get; set; }
		public double ProductiveBudgetHours { get; set; }
		public double ProductiveBudgetHPPD { get; set; }
		public double ProductiveBudgetDollars { get; set; }
		public double VarianceFromBudgetProductiveHPPD { get; set; }
		public double VarianceFromYesterdayProductiveHPPD { get; set; }
		public double VarianceLast7DaysProductiveHPPD { get; set; }
	}
}
