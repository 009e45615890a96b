/*
 * Models the temperature readings that IRestService.GetHighTemps returns. Each HighTempsDto is a
 * flat row holding resident and facility details plus one reading. HighTemps keeps only the
 * reading fields and is the element type of the DTO's TempsList.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Quavenor.Rest.Dto
{
    public class HighTempsDto
    {
        [JsonProperty("EntityID")]
        public int EntityId { get; set; }
        public string Portfolio { get; set; }
        public string Region { get; set; }
        public string Facility { get; set; }
        public string FullName { get; set; }
        public string ClientId { get; set; }
        public string ResidentId { get; set; }
        public DateTime VitalsDate { get; set; }
        public string WeightsAndVitalsMethod { get; set; }
        /// <summary>
        /// A second DateTime besides VitalsDate; the HighTemps constructor copies VitalsDate only.
        /// </summary>
        public DateTime Date { get; set; }
        public bool HighTemp { get; set; }
        public decimal Temperature { get; set; }
        public string TempStatus { get; set; }

        public List<HighTemps> TempsList { get; set; }
    }

    public class HighTemps
    {
        /// <summary>
        /// Copies the five reading fields from res; a null res throws NullReferenceException.
        /// </summary>
        public HighTemps(HighTempsDto res)
        {
            VitalsDate = res.VitalsDate;
            WeightsAndVitalsMethod = res.WeightsAndVitalsMethod;
            HighTemp = res.HighTemp;
            Temperature = res.Temperature;
            TempStatus = res.TempStatus;
        }

        public DateTime VitalsDate { get; set; }
        public string WeightsAndVitalsMethod { get; set; }
        public bool HighTemp { get; set; }
        public decimal Temperature { get; set; }
        public string TempStatus { get; set; }
    }
}
