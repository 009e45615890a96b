/*
 * A base of plain settable fields that name a resident and the facility, region and portfolio it
 * belongs to, shared by the row types that derive from it.
 */
namespace Quavenor.Models
{
    /// <summary>
    /// The resident fields that every resident-based row carries.
    /// </summary>
    public abstract class Resident
    {
        public int EntityId { get; set; }
        public string FacilityName { get; set; }
        public string Region { get; set; }
        public string Portfolio { get; set; }
        public string ResidentId { get; set; }
        public string ResidentNumber { get; set; }
        public string ResidentFirstName { get; set; }
        public string ResidentLastName { get; set; }
        public string ResidentFullName { get; set; }
    }
}
