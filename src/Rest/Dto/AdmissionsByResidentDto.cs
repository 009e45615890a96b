/*
 * Adds payer, date, location and a new-admission flag to Resident for each row that
 * IRestService.GetAdmissionsByResident returns.
 */
using Quavenor.Models;
using Newtonsoft.Json;
using System;

namespace Quavenor.Rest.Dto
{
    public class AdmissionsByResidentDto : Resident
    {   
        public string Payer { get; set; }
        
        public DateTime FullDate { get; set; }

        public string Location { get; set; }

        public bool NewAdmission { get; set; }
    }
}
