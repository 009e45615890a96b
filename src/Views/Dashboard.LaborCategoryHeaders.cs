/*
 * Builds header cell templates for the dashboard view: each template makes a bold 14-point label
 * whose text binds to a property of its binding context, with color and style taken from app
 * resources.
 */
using Quavenor.ViewModels;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views
{
    public partial class Dashboard : ReactiveContentView<DashboardViewModel>
    {
        private readonly DataTemplate categoryHeaderTemplate = new DataTemplate(() =>
            CreateHeaderLabel("Category"));

        /// <summary>
        /// Same label as the category header, but centered horizontally.
        /// </summary>
        private readonly DataTemplate productiveHppdHeaderTemplate = new DataTemplate(() =>
        {
            var label = CreateHeaderLabel("ProductiveHPPD");
            label.HorizontalTextAlignment = TextAlignment.Center;
            return label;
        });

        public DataTemplate CategoryHeaderTemplate => categoryHeaderTemplate;

        public DataTemplate ProductiveHppdHeaderTemplate => productiveHppdHeaderTemplate;

        private static Label CreateHeaderLabel(string bindingPath)
        {
            var label = new Label
            {
                FontSize = 14
            };
            // The path resolves against the label's BindingContext, so the text stays empty until
            // a context is set.
            label.SetBinding(Label.TextProperty, bindingPath);
            // Dynamic resources keep the label in step with later changes to these resource keys.
            label.SetDynamicResource(Label.TextColorProperty, "DataGridHeaderTextColor");
            label.SetDynamicResource(VisualElement.StyleProperty, "LabelBoldStyle");
            label.VerticalOptions = LayoutOptions.Center;
            return label;
        }
    }
}
