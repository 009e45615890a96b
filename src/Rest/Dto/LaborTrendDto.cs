/*
 * Each trend record carries facility labor hours, HPPD, dollars, agency and overtime percentages
 * and productive budget figures, tagged with DPLarge, DPMedium and DPSmall strings.
 */
using Newtonsoft.Json;

namespace Quavenor.Rest.Dto
{
	/// <summary>
	/// Dto returned from Labor Service for Trends
	/// </summary>
	public class LaborTrendDto
	{
		/// <summary>
		/// "EntityID" in the payload binds to EntityId.
		/// </summary>
		[JsonProperty("EntityID")]
		public int EntityId { get; set; }
		public string Region { get; set; }
		public string Facility { get; set; }
		public string DPLarge { get; set; }
		public string DPMedium { get; set; }
		public string DPSmall { get; set; }
		/// <summary>
		/// Offset and QuickFilter are received as plain values; nothing in this class interprets
		/// them.
		/// </summary>
		public int Offset { get; set; }
		public string QuickFilter { get; set; }
		public double RegularHours { get; set; }
		public double RegularHPPD { get; set; }
		public double RegularDollars { get; set; }
		public double AgencyHours { get; set; }
		public double AgencyHPPD { get; set; }
		public double AgencyPercent { get; set; }
		public double OverTimeHours { get; set; }
		public double OverTimePercent { get; set; }
		public double ProductiveHours { get; set; }
		public double ProductiveHPPD { get; set; }
		public double ProductiveDollars { get; set; }
		public double ProductiveBudgetHours { get; set; }
		public double ProductiveBudgetHPPD { get; set; }
		public double ProductiveBudgetDollars { get; set; }
	}
}
