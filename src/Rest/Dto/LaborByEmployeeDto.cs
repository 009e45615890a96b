/*
 * Labor hours and dollars for one employee within a reporting category and group, with the sort
 * orders of both. LaborReportingCategoryItem keeps lists of these.
 */
using Newtonsoft.Json;

namespace Quavenor.Rest.Dto
{
	public class LaborByEmployeeDto
	{
		[JsonProperty("EntityID")]
		public int EntityId { get; set; }
		public string Region { get; set; }
		public string Facility { get; set; }
		public string ReportingCategory { get; set; }
		public string ReportingCategoryGroup { get; set; }
		/// <summary>
		/// These are raw sort orders. The category and group item constructors replace any
		/// non-positive order given to them with 100.
		/// </summary>
		public int ReportingCategorySortOrder { get; set; }
		public int ReportingCategoryGroupSortOrder { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string EmployeeId { get; set; }
		public double RegularHours { get; set; }
		public double RegularDollars { get; set; }
		public double AgencyHours { get; set; }
		public double AgencyDollars { get; set; }
		public double OverTimeHours { get; set; }
		public double OvertimeDollars { get; set; }
		public double ProductiveHours { get; set; }
		public double ProductiveDollars { get; set; }
		public double ProductiveHPPD  { get; set; }
		public bool IsAgency { get; set; }

		/// <summary>
		/// A null part becomes empty, so a missing LastName leaves a trailing space.
		/// </summary>
		public string FullName => FirstName + " " + LastName;
	}
}
