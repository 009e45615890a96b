/*
 * Oxygen saturation data. O2SatsDto carries a resident's identity and one reading, and CovidO2Sats
 * copies only the reading fields, so readings can be gathered under one resident in SatsList.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Quavenor.Rest.Dto
{
	public class O2SatsDto
	{
		[JsonProperty("EntityID")]
		public int EntityId { get; set; }
		public string Portfolio { get; set; }
		public string Region { get; set; }
		public string Facility { get; set; }
		public string FullName { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string ClientId { get; set; }
		public string ResidentId { get; set; }
		public DateTime VitalsDate { get; set; }
		public string WeightsAndVitalsMethod { get; set; }
		public DateTime Date { get; set; }
		/// <summary>
		/// BaseOxygen and AverageO2Sats are decimal, so values keep their exact decimal digits.
		/// </summary>
		public decimal BaseOxygen { get; set; }
		public decimal AverageO2Sats { get; set; }
		public bool GreaterOnePercentDrops { get; set; }
		public string OxygenStatus { get; set; }
		/// <summary>
		/// Nothing in this file fills SatsList; it holds whatever the payload or caller supplies
		/// and may be null.
		/// </summary>
		public List<CovidO2Sats> SatsList { get; set; }
	}

	public class CovidO2Sats
	{
		/// <summary>
		/// Identity fields such as names, facility and IDs are not copied, and a null res throws.
		/// </summary>
		public CovidO2Sats(O2SatsDto res)
		{
			VitalsDate = res.VitalsDate;
			WeightsAndVitalsMethod = res.WeightsAndVitalsMethod;
			BaseOxygen = res.BaseOxygen;
			AverageO2Sats = res.AverageO2Sats;
			GreaterOnePercentDrops = res.GreaterOnePercentDrops;
			OxygenStatus = res.OxygenStatus;
		}

		public DateTime VitalsDate { get; set; }
		public string WeightsAndVitalsMethod { get; set; }
		public decimal BaseOxygen { get; set; }
		public decimal AverageO2Sats { get; set; }
		public bool GreaterOnePercentDrops { get; set; }
		public string OxygenStatus { get; set; }
	}
}
