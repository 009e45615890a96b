/*
 * Builds, in code, a view for an item whose binding context exposes VarianceFromYesterday: a
 * centred horizontal row of two icon-font glyph labels followed by a value label. Every displayed
 * property is bound to that one value through converters looked up by key in the application
 * resources, so the item's data drives which glyph is visible, the colours and the text.
 */
using Xamarin.Forms;
using Quavenor.ViewModels;
using ReactiveUI.XamForms;


namespace Quavenor.Views
{
    public partial class Dashboard : ReactiveContentView<DashboardViewModel>
    {
        private sealed partial class VarianceDataTemplate
        {
            internal object LoadDataTemplate()
            {
                // FontFamily is read with an "as string" cast, so a resource that is not a string
                // leaves the label on its default font and the glyph may not render.
                var upLabel = new Label
                {
                    FontSize = 14,
                    VerticalOptions = LayoutOptions.Center,
                    Text = "\uE9E8",
                    FontFamily = Application.Current.Resources["IconsFontFamily"] as string,
                };
                // These two bindings share one source value, so colour and visibility always
                // change together. The converter is cast with "as", so a resource of another type
                // yields a binding with no converter.
                upLabel.SetBinding(Label.TextColorProperty, new Binding("VarianceFromYesterday", converter: Application.Current.Resources["VarianceColorUpConverter"] as IValueConverter));
                upLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("VarianceFromYesterday", converter: Application.Current.Resources["GreaterThanZeroConverter"] as IValueConverter));

                // The same layout as the first glyph label, with a different glyph and its own
                // pair of converters.
                var downLabel = new Label
                {
                    FontSize = 14,
                    VerticalOptions = LayoutOptions.Center,
                    Text = "\uE9E5",
                    FontFamily = Application.Current.Resources["IconsFontFamily"] as string,
                };
                downLabel.SetBinding(Label.TextColorProperty, new Binding("VarianceFromYesterday", converter: Application.Current.Resources["VarianceColorDownConverter"] as IValueConverter));
                downLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("VarianceFromYesterday", converter: Application.Current.Resources["LessThanZeroConverter"] as IValueConverter));

                var valueLabel = new Label
                {
                    FontSize = 14,
                };
                valueLabel.SetBinding(Label.TextProperty, new Binding("VarianceFromYesterday", converter: Application.Current.Resources["AbsoluteIntConverter"] as IValueConverter));
                valueLabel.SetBinding(Label.TextColorProperty, new Binding("VarianceFromYesterday", converter: Application.Current.Resources["VarianceColorConverter"] as IValueConverter));
                // A dynamic resource is re-applied if "LabelBoldStyle" is later replaced in the
                // resources. A static assignment would only copy the style once.
                valueLabel.SetDynamicResource(VisualElement.StyleProperty, "LabelBoldStyle");
                valueLabel.VerticalOptions = LayoutOptions.Center;

                // The order of Children sets the visual order from left to right: the first glyph,
                // then the second glyph, then the value.
                return new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    Children =
                        {
                            upLabel,
                            downLabel,
                            valueLabel,
                        }
                };
            }
        }
    }
}
