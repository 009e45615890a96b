/*
 * A single named census count with its icon, set once through the constructor.
 */
namespace Quavenor.Models
{
	public class CensusMetric
	{
		public CensusMetric(string name, int value, string icon) {
			Name = name;
			Value = value;
			Icon = icon;
		}

		public string Name { get; set; }
		public int Value { get; set; }
		public string Icon { get; set; }
	}
}
