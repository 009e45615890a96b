/*
 * One vital reading for a resident.
 */
using System;
using Newtonsoft.Json;

namespace Quavenor.Rest.Dto
{
	public class VitalDto : Models.Resident
	{
		[JsonProperty("VitalsID")]
		public new int Id { get; set; }
		[JsonProperty("VitalsType")]
		public string Type { get; set; }
		[JsonProperty("VitalsDate")]
		public DateTime Date { get; set; }
		public string Result { get; set; }
	}
}
