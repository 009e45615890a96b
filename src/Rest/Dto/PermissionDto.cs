/*
 * Permission records from the service. PermissionDto describes one permission with its module,
 * tab, icon, navigation style, URL path and mobile visibility, and nests UserSubPermission entries
 * that repeat only the ID, name, tab icon, URL path and tab order. Every property has an explicit
 * JsonProperty key equal to its own name.
 */
using Newtonsoft.Json;

namespace Quavenor.Rest.Dto
{
	public class PermissionDto
	{
        [JsonProperty("PermissionId")]
        public long PermissionId { get; set; }

        [JsonProperty("PermissionName")]
        public string PermissionName { get; set; }

        [JsonProperty("PermissionType")]
        public string PermissionType { get; set; }

        [JsonProperty("ModuleId")]
        public long ModuleId { get; set; }

        [JsonProperty("ModuleName")]
        public string ModuleName { get; set; }

        [JsonProperty("ModuleOrder")]
        public long ModuleOrder { get; set; }

        [JsonProperty("TabOrder")]
        public long TabOrder { get; set; }

        [JsonProperty("IconName")]
        public string IconName { get; set; }

        [JsonProperty("ModuleDashboardStyle")]
        public string ModuleDashboardStyle { get; set; }

        [JsonProperty("ModuleNavStyle")]
        public string ModuleNavStyle { get; set; }

        [JsonProperty("ImageSrc")]
        public string ImageSrc { get; set; }

        /// <summary>
        /// A missing ShowOnMobile key leaves false, the bool default.
        /// </summary>
        [JsonProperty("ShowOnMobile")]
        public bool ShowOnMobile { get; set; }

        /// <summary>
        /// A plain long; nothing in this class links it to another record's PermissionId.
        /// </summary>
        [JsonProperty("ParentPermissionsId")]
        public long ParentPermissionsId { get; set; }

        [JsonProperty("TabIconName")]
        public string TabIconName { get; set; }

        [JsonProperty("TabName")]
        public string TabName { get; set; }

        [JsonProperty("UrlPath")]
        public string UrlPath { get; set; }

        /// <summary>
        /// This is null when the key is absent or null in the payload; an empty JSON array gives a
        /// zero-length array.
        /// </summary>
        [JsonProperty("UserSubPermissions")]
        public UserSubPermission[] UserSubPermissions { get; set; }
	}

    public class UserSubPermission
    {
        [JsonProperty("PermissionId")]
        public long PermissionId { get; set; }

        [JsonProperty("PermissionName")]
        public string PermissionName { get; set; }

        [JsonProperty("TabIconName")]
        public string TabIconName { get; set; }

        [JsonProperty("UrlPath")]
        public string UrlPath { get; set; }

        [JsonProperty("TabOrder")]
        public long TabOrder { get; set; }
    }
}
