/*
 * Labor figures for one reporting category at one facility: regular, agency, overtime and
 * productive hours with HPPD and dollars, the productive budget, and variances of productive HPPD.
 * All are received as sent.
 */
using Newtonsoft.Json;

namespace Quavenor.Rest.Dto
{
	public class LaborByCategoryDto
	{
		/// <summary>
		/// Only EntityId needs an explicit key, "EntityID"; the other properties bind by their own
		/// names.
		/// </summary>
		[JsonProperty("EntityID")]
		public int EntityId { get; set; }
		public string Region { get; set; }
		public string Facility { get; set; }
		public string Category { get; set; }
		public double RegularHours { get; set; }
		public double RegularHPPD { get; set; }
		public double RegularDollars { get; set; }
		public double AgencyHours { get; set; }
		public double AgencyHPPD { get; set; }
		public double OverTimeHours { get; set; }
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
