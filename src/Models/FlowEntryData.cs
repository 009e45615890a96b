/*
 * One labelled value in a flow series; Color is a string that the constructor leaves null.
 */
using Quavenor.Rest.Dto;
using Xamarin.Forms;

namespace Quavenor.Models
{
	public class FlowEntryData 
	{
		public FlowEntryData(double value, string label)
		{
			Value = value;
			Label = label;
		}

		public double Value { get; set; }
		public string Label { get; set; }
		public string Color { get; set; }
	}
}
