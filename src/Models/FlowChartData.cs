/*
 * Holds three flow series for the last week, last four weeks and last year, each starting as an
 * empty series rather than null.
 */
using ReactiveUI.Fody.Helpers;

namespace Quavenor.Models
{
	public class FlowChartData
	{
		[Reactive]
		public FlowSeriesData LastWeek { get; set; } = new FlowSeriesData();
		[Reactive]
		public FlowSeriesData Last4Weeks { get; set; } = new FlowSeriesData();
		[Reactive]
		public FlowSeriesData LastYear { get; set; } = new FlowSeriesData();
	}
}
