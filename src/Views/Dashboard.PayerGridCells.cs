/*
 * Supplies two shared grid cell templates, each building a 14-point label bound to a row's Payor
 * or TotalCensus value, with text color and bold style looked up as dynamic resources.
 */
using Xamarin.Forms;

namespace Quavenor.Views
{
	public partial class Dashboard
	{
		/// <summary>
		/// The template calls the factory method each time it creates a cell, so every cell gets
		/// its own Label instead of sharing one.
		/// </summary>
		internal static readonly DataTemplate PayorLabelTemplate = new DataTemplate (CreatePayorLabel);
		internal static readonly DataTemplate TotalCensusLabelTemplate = new DataTemplate (CreateTotalCensusLabel);

		static object CreatePayorLabel ()
		{
			var label = new Label ();
			label.FontSize = 14;
			label.SetBinding (Label.TextProperty, "Payor");
			// Dynamic resources follow later changes to these resource keys, unlike a value read
			// once.
			label.SetDynamicResource (Label.TextColorProperty, "DataGridHeaderTextColor");
			label.SetDynamicResource (VisualElement.StyleProperty, "LabelBoldStyle");
			label.VerticalOptions = LayoutOptions.Center;
			return label;
		}

		static object CreateTotalCensusLabel ()
		{
			var label = new Label ();
			label.FontSize = 14;
			label.SetBinding (Label.TextProperty, "TotalCensus");
			label.SetDynamicResource (Label.TextColorProperty, "DataGridHeaderTextColor");
			label.SetDynamicResource (VisualElement.StyleProperty, "LabelBoldStyle");
			label.VerticalOptions = LayoutOptions.Center;
			// Only the census column centers its text; the payor label keeps the default
			// alignment.
			label.HorizontalTextAlignment = TextAlignment.Center;
			return label;
		}
	}
}
