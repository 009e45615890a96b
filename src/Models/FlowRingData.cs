/*
 * One ring segment: a numeric value, its display text in ValueLabel, a caption and a Xamarin.Forms
 * color, all set by the constructor.
 */
using Quavenor.Rest.Dto;
using Xamarin.Forms;

namespace Quavenor.Models
{
	public class FlowRingData 
	{
		public FlowRingData(int value, string valueLabel, string label, Color color)
		{
			Value = value;
			ValueLabel = valueLabel;
			Label = label;
			Color = color;
		}

		public int Value { get; set; }
		public string ValueLabel { get; set; }
		public string Label { get; set; }
		public Color Color { get; set; }
	}
}
