/*
 * A resident list entry: the Resident fields plus an IsActive flag.
 */
using Newtonsoft.Json;

namespace Quavenor.Rest.Dto
{
	public class ResidentListDto : Models.Resident
	{
		public bool IsActive { get; set; }
	}
}
