/*
 * A report tile with title, icon and badge count; the constructor leaves BackgroundColor null.
 */
namespace Quavenor.Models
{
	public class ReportTileData
	{
		public ReportTileData(string title, int badge, string icon)
		{
			Title = title;
			Badge = badge;
			Icon = icon;
		}

		public string Title { get; set; }
		public string BackgroundColor { get; set; }
		public string Icon { get; set; }
		public int Badge { get; set; }
	}
}
