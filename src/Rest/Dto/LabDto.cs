/*
 * One lab result for a resident. It extends Resident with order, specimen, status, severity and
 * result fields deserialized by Newtonsoft.Json, plus text properties built for display.
 */
using System;
using Newtonsoft.Json;

namespace Quavenor.Rest.Dto
{
	public class LabDto : Models.Resident
	{
		/// <summary>
		/// The service key LabResultID binds to Id.
		/// </summary>
		[JsonProperty("LabResultID")]
		public string Id { get; set; }
		public string OrderNumber { get; set; }
		public DateTime ReportedDate { get; set; }
		public string ReportDescription { get; set; }
		public string PerformingLab { get; set; }
		public DateTime SpecimenCollectionDate { get; set; }
		public DateTime SpecimenReceivedDate { get; set; }
		public string MarkedAsRead { get; set; }
		public string StatusCode { get; set; }
		public string StatusDescription { get; set; }
		public string SeverityCode { get; set; }
		public string SeverityDescription { get; set; }
		public string Result { get; set; }
		public string Units { get; set; }
		public string ReferenceRange { get; set; }
		public string ProfileDescription { get; set; }
		public int SequenceNumber { get; set; }
		public DateTime ResultDate { get; set; }
		public string LOINCCode { get; set; }
		public string ConditionCode { get; set; }
		public string ConditionDescription { get; set; }
		public string AbnormalityCode { get; set; }
		public string AbnormalityDescription { get; set; }

		public string ResultUnit
		{
			get
			{
				try
				{
					// Concatenation treats null as empty. Result "7.2" with Units "mg/dL" yields
					// "7.2 mg/dL", and null Units yields "7.2 " with a trailing space.
					return Result + " " + Units;
				}
				catch (Exception)
				{
					return null;
				}
			}
		}

		public string ReferenceRangeUnit
		{
			get
			{
				try
				{
					return ReferenceRange + " " + Units;
				}
				catch (Exception)
				{
					return null;
				}
			}
		}

		/// <summary>
		/// A null or empty AbnormalityCode is reported as "N"; any other code passes through
		/// unchanged.
		/// </summary>
		public string AbnormalityCodeClean => !string.IsNullOrEmpty(AbnormalityCode) ? AbnormalityCode : "N";
	}
}
