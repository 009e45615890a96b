/*
 * Resident details from the service. It extends Resident with demographics, admission and
 * discharge dates, length of stay, location, payer, physician and status flags.
 */
using System;
using Newtonsoft.Json;

namespace Quavenor.Rest.Dto
{
	public class ResidentDto : Models.Resident
	{
		public string Gender { get; set; }
		[JsonProperty("DOB")]
		public DateTime Dob { get; set; }
		public DateTime DeceasedDate { get; set; }
		public int Age { get; set; }
		public DateTime AdmissionDate { get; set; }
		public DateTime DischargeDate { get; set; }
		public int LengthOfStay { get; set; }
		public string Location { get; set; }
		public string Floor { get; set; }
		public string Unit { get; set; }
		public string Room { get; set; }
		public string Bed { get; set; }
		public string PayerCode { get; set; }
		public string PayerName { get; set; }
		public string PayerType { get; set; }
		public string PhysicianName { get; set; }
		public string PhysicianNumber { get; set; }
		public bool IsActive { get; set; }
		public bool IsExpired { get; set; }

		/// <summary>
		/// DateTime.MinValue, the default when no discharge date is set, means not discharged; any
		/// other value counts as discharged.
		/// </summary>
		public bool IsDischarged => !DischargeDate.Equals(DateTime.MinValue);

		public string LengthOfStayDays
		{
			get
			{
				try
				{
					// Only exactly 1 takes the singular: 1 gives "1 Day", while 0 gives "0 Days"
					// and 5 gives "5 Days".
					var lengthDays = LengthOfStay == 1 ? "Day" : "Days";
					return $"{LengthOfStay} {lengthDays}";
				}
				catch (Exception)
				{
					return string.Empty;
				}
			}
		}
	}
}
