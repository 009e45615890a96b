/*
 * Models the critical lab results that IRestService.GetCriticalLabs returns. Each CriticalLabsDto
 * is a flat row that combines resident, facility and report details with the values of one result.
 * CriticalLabs copies only the result-level fields of such a row and is the element type of the
 * DTO's LabsList, so one row can carry a list of results. ResultUnit and ReferenceRangeUnit each
 * join a value with the Units text.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Quavenor.Rest.Dto
{
    public class CriticalLabsDto
    {       
        [JsonProperty("EntityID")]
        public int EntityId { get; set; }
        public string Portfolio { get; set; }
        public string Region { get; set; }
        public string Facility { get; set; }
        public string FullName { get; set; }
        public string ClientId { get; set; }
        public string ResidentId { get; set; }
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

        /// <summary>
        /// The fields from Result through AbnormalityDescription are the per-result values that the
        /// CriticalLabs constructor copies, together with ReportedDate.
        /// </summary>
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

        /// <summary>
        /// Each element is a CriticalLabs built from a row. The list stays null unless the JSON
        /// holds a LabsList key or code assigns it.
        /// </summary>
        public List<CriticalLabs> LabsList { get; set; }
    }

    public class CriticalLabs
    {
        /// <summary>
        /// Copies twelve fields from res: the result values plus ReportedDate. Resident, facility,
        /// order, status and severity fields are left out. A null res throws NullReferenceException
        /// on the first read.
        /// </summary>
        public CriticalLabs(CriticalLabsDto res)
        {
            Result = res.Result;
            Units = res.Units;
            ReferenceRange = res.ReferenceRange;
            ProfileDescription = res.ProfileDescription;
            SequenceNumber = res.SequenceNumber;
            ResultDate = res.ResultDate;
            LOINCCode = res.LOINCCode;
            ConditionCode = res.ConditionCode;
            ConditionDescription = res.ConditionDescription;
            AbnormalityCode = res.AbnormalityCode;
            AbnormalityDescription = res.AbnormalityDescription;
            ReportedDate = res.ReportedDate;
        }
        
        public string Result { get; set; }
        public string Units { get; set; }
        public string ReferenceRange { get; set; }
        public string ProfileDescription { get; set; }
        public int SequenceNumber { get; set; }
        public DateTime ResultDate { get; set; }
        public DateTime ReportedDate { get; set; }
        public string LOINCCode { get; set; }
        public string ConditionCode { get; set; }
        public string ConditionDescription { get; set; }
        public string AbnormalityCode { get; set; }
        public string AbnormalityDescription { get; set; }

        /// <summary>
        /// Joins Result and Units with one space. For Result "7.2" and Units "mmol/L" it returns
        /// "7.2 mmol/L". A null part concatenates as empty, so a null Units gives "7.2 " with a
        /// trailing space.
        /// </summary>
        public string ResultUnit
        {
            get
            {
                try
                {
                    return Result + " " + Units;  
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Joins the reference range with Units in the same way, recomputed on every read:
        /// ReferenceRange "3.5-5.0" with Units "mmol/L" gives "3.5-5.0 mmol/L".
        /// </summary>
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
    }
}
