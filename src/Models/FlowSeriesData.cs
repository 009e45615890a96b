/*
 * A flow series together with its chart bounds.
 */
using System.Collections.ObjectModel;
using ReactiveUI.Fody.Helpers;

namespace Quavenor.Models
{
	public class FlowSeriesData
	{
		/// <summary>
		/// The private setter means only the constructors can replace this collection; the
		/// parameterless constructor keeps the empty initial one.
		/// </summary>
		[Reactive]
		public ObservableCollection<FlowEntryData> Series { get; private set; } = new ObservableCollection<FlowEntryData>();

		public FlowSeriesData()
		{
		}

		[Reactive]
		public int MaxValue { get; set; }
		[Reactive]
		public int MinValue { get; set; }

		public FlowSeriesData(int maxValue, int minValue, ObservableCollection<FlowEntryData> series)
		{
			MaxValue = maxValue;
			MinValue = minValue;
			Series = series;
		}
	}
}
