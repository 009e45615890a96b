/*
 * Report module tile data: title, icon and report count, all set by the constructor.
 */
namespace Quavenor.Models
{
	public class ReportModuleTileData
	{
		public ReportModuleTileData(string title, int reportCount, string icon)
		{
			Title = title;
			ReportCount = reportCount;
			Icon = icon;
		}

		public string Title { get; set; }
		public string Icon { get; set; }
		public int ReportCount { get; set; }
	}
}
