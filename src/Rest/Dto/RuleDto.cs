/*
 * A rule with an ID, name and description; AllowInput is received as a long number, not a bool.
 */
using Newtonsoft.Json;
using Prism.Navigation;

namespace Quavenor.Rest.Dto
{
	public class RuleDto
	{
		[JsonProperty("Id")]
		public long Id { get; set; }

		[JsonProperty("Name")]
		public string Name { get; set; }

		[JsonProperty("AllowInput")]
		public long AllowInput { get; set; }

        [JsonProperty("Description")]
        public string Description { get; set; }
    }
}
