/*
 * Names one entity returned by IRestService.GetFacilities through DW_EntityID, FacName and
 * EntityType.
 */
namespace Quavenor.Rest.Dto
{
    public class FacilityDto
    {
        public int DW_EntityID { get; set; }
        public string FacName { get; set; }
        public string EntityType { get; set; }
    }
}
