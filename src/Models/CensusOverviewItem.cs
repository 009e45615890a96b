/*
 * Census summary tile data with a trend series and its bounds; ShowVariance is always true after
 * construction.
 */
namespace Quavenor.Models
{
	public class CensusOverviewItem
	{
		public CensusOverviewItem(string name, int census, decimal variance, int[] evolution, int maxValue, int minValue) {
			Title = name;
			Total = census;
			// The cast truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
			Variance = (int)variance;
			Evolution = evolution;
			ShowVariance = true;
			MaxValue = maxValue;
			MinValue = minValue;
		}

		public string Title { get; set; }
		public int Total { get; set; }
		public int Variance { get; set; }
		public bool ShowVariance { get; set; }
		public int[] Evolution { get; set; }
		public int MaxValue { get; set; }
		public int MinValue { get; set; }
	}
}
