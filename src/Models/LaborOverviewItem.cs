/*
 * Labor summary tile data whose Total arrives as preformatted text; ShowVariance is false after
 * either constructor.
 */
namespace Quavenor.Models
{
	public class LaborOverviewItem
	{
		public LaborOverviewItem(string name, string total, double[] evolution, double maxValue, double minValue) {
			Title = name;
			Total = total;
			Evolution = evolution;
			MaxValue = maxValue;
			MinValue = minValue;
			ShowVariance = false;
			ShowTrend = true;
			Variance = 0;
		}
		/// <summary>
		/// Without a trend, Evolution stays null, MaxValue, MinValue and Variance stay 0, and
		/// ShowTrend is false.
		/// </summary>
		public LaborOverviewItem(string name, string total)
		{
			Title = name;
			Total = total;
			ShowVariance = false;
			ShowTrend = false;
		}

		public string Title { get; set; }
		public string Total { get; set; }
		public bool ShowVariance { get; set; }
		public bool ShowTrend { get; set; }
		public double[] Evolution { get; set; }
		public double MaxValue { get; set; }
		public double MinValue { get; set; }
		public int Variance { get; set; }
	}
}
