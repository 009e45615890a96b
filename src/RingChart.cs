/*
 * Draws one value as a radial gauge on a fixed 0 to 100 scale. Each bindable property is
 * registered through a helper that redraws on change. Draw replaces the Chart with a single entry
 * built from Value, the two labels and ValueColor.
 */
using Microcharts;
using Microcharts.Forms;
using Xamarin.Forms;

namespace Quavenor
{
    /// <summary>One percentage as a ring, with its label and value label.</summary>
    public class RingChart : ChartView
    {
        public static readonly BindableProperty ValueProperty = Create(nameof(Value), typeof(int), 0);
        public static readonly BindableProperty ValueColorProperty = Create(nameof(ValueColor), typeof(Color), Color.Default);
        public static readonly BindableProperty IsAnimatedProperty = Create(nameof(IsAnimated), typeof(bool), false);
        public static readonly BindableProperty RingChartLabelProperty = Create(nameof(RingChartLabel), typeof(string), null);
        public static readonly BindableProperty RingChartLabelFontSizeProperty = Create(nameof(RingChartLabelFontSize), typeof(double), 14.0);
        public static readonly BindableProperty RingChartValueLabelProperty = Create(nameof(RingChartValueLabel), typeof(string), null);
        public static readonly BindableProperty RingChartValueLabelFontSizeProperty = Create(nameof(RingChartValueLabelFontSize), typeof(double), 14.0);
        public static readonly BindableProperty RingChartTextColorProperty = Create(nameof(RingChartTextColor), typeof(Color), Color.Default);

        public int Value { get => (int)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public Color ValueColor { get => (Color)GetValue(ValueColorProperty); set => SetValue(ValueColorProperty, value); }
        public bool IsAnimated { get => (bool)GetValue(IsAnimatedProperty); set => SetValue(IsAnimatedProperty, value); }
        public string RingChartLabel { get => (string)GetValue(RingChartLabelProperty); set => SetValue(RingChartLabelProperty, value); }
        public double RingChartLabelFontSize { get => (double)GetValue(RingChartLabelFontSizeProperty); set => SetValue(RingChartLabelFontSizeProperty, value); }
        public string RingChartValueLabel { get => (string)GetValue(RingChartValueLabelProperty); set => SetValue(RingChartValueLabelProperty, value); }
        public double RingChartValueLabelFontSize { get => (double)GetValue(RingChartValueLabelFontSizeProperty); set => SetValue(RingChartValueLabelFontSizeProperty, value); }
        public Color RingChartTextColor { get => (Color)GetValue(RingChartTextColorProperty); set => SetValue(RingChartTextColorProperty, value); }

        /// <summary>
        /// All eight properties share this handler. Setting a property to the value it already
        /// holds raises no change, so a ring whose properties all keep their defaults never runs
        /// Draw.
        /// </summary>
        private static BindableProperty Create(string name, System.Type type, object defaultValue) =>
            BindableProperty.Create(name, type, typeof(RingChart), defaultValue, propertyChanged: (bindable, oldValue, newValue) => ((RingChart)bindable).Draw());

        private void Draw()
        {
            // A new chart is built each time, so the gauge shows exactly the current Value, labels
            // and colour.
            Chart = new RadialGaugeChart
            {
                Entries = new[] { new ChartEntry(Value) { Label = RingChartLabel, ValueLabel = RingChartValueLabel, Color = ValueColor } },
                MaxValue = 100,
                MinValue = 0,
            };
        }
    }
}
