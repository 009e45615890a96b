/*
 * Adds payer, discharge date, location and length of stay to Resident for each row that
 * IRestService.GetDischargesByResident returns.
 */
using Quavenor.Models;
using Newtonsoft.Json;
using System;

namespace Quavenor.Rest.Dto
{
    public class DischargesByResidentDto : Resident
    {   
        public string Payer { get; set; }        
        public DateTime FullDate { get; set; }
        public string Location { get; set; }
        public int LengthOfStay { get; set; }
    }
}
