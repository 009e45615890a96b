/*
 * Builds in code a data template for the dashboard: a centred horizontal row with an up icon, a
 * down icon and a number. Every element binds to the same VarianceFromYesterdayProductiveHPPD
 * property. The converters, icon font and style it uses are looked up by key, first in the view's
 * resources and then in the application's.
 */
namespace Quavenor.Views
{
    using Quavenor.ViewModels;
    using ReactiveUI;
    using ReactiveUI.XamForms;
    using Xamarin.Forms;
    
    
    
    using System.Reactive.Disposables;
    
    
    public partial class Dashboard : ReactiveContentView<DashboardViewModel>
    {
        /// <summary>
        /// Returns null when neither dictionary has the key, so the casts below give a null
        /// converter or style instead of throwing, and a binding with no converter passes the raw
        /// value through.
        /// </summary>
        private object FindResource(string key)
        {
            // Checks view-level resources first, so they win over application resources with the
            // same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue;
            }

            return null;
        }

        private DataTemplate CreateProductiveHppdVarianceTemplate()
        {
            // The factory runs once for each view the template creates, so every item gets its own
            // labels and bindings, which resolve against that view's binding context.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center
                };

                var upIcon = new Label
                {
                    FontSize = 14,
                    VerticalOptions = LayoutOptions.Center,
                    Text = "\uE9E8",
                    FontFamily = (string)FindResource("IconsFontFamily")
                };
                // Each icon takes its colour and its visibility from separate converters on the
                // same value, so which icon appears depends entirely on those resources.
                upIcon.SetBinding(Label.TextColorProperty, new Binding("VarianceFromYesterdayProductiveHPPD",
                    converter: (IValueConverter)FindResource("BudgetVarianceColorUpConverter")));
                upIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("VarianceFromYesterdayProductiveHPPD",
                    converter: (IValueConverter)FindResource("GreaterThanZeroConverter")));
                layout.Children.Add(upIcon);

                var downIcon = new Label
                {
                    FontSize = 14,
                    VerticalOptions = LayoutOptions.Center,
                    Text = "\uE9E5",
                    FontFamily = (string)FindResource("IconsFontFamily")
                };
                downIcon.SetBinding(Label.TextColorProperty, new Binding("VarianceFromYesterdayProductiveHPPD",
                    converter: (IValueConverter)FindResource("BudgetVarianceColorDownConverter")));
                downIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("VarianceFromYesterdayProductiveHPPD",
                    converter: (IValueConverter)FindResource("LessThanZeroConverter")));
                layout.Children.Add(downIcon);

                var varianceLabel = new Label
                {
                    FontSize = 14
                };
                varianceLabel.SetBinding(Label.TextProperty, new Binding("VarianceFromYesterdayProductiveHPPD",
                    converter: (IValueConverter)FindResource("AbsoluteDoubleConverter")));
                varianceLabel.SetBinding(Label.TextColorProperty, new Binding("VarianceFromYesterdayProductiveHPPD",
                    converter: (IValueConverter)FindResource("BudgetVarianceColorConverter")));
                // The explicit FontSize set above still holds, because values set locally outrank
                // style setters.
                varianceLabel.Style = (Style)FindResource("LabelBoldStyle");
                varianceLabel.VerticalOptions = LayoutOptions.Center;
                // A left margin of -6 cancels the StackLayout's default spacing of 6, so the
                // number sits right against the icon.
                varianceLabel.Margin = new Thickness(-6, 0, 0, 0);
                layout.Children.Add(varianceLabel);

                return layout;
            });
        }
    }
}
