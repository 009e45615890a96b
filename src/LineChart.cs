/*
 * Wraps a Microcharts line chart in a bindable Forms view. Each bindable property is created
 * through a helper that redraws on change. Draw replaces the whole Chart, rebuilding every entry
 * from ItemsSource with the current range, modes, line size and area alpha. Entry turns each item
 * into a chart point: a FlowEntryData gives its value, label and hex colour, while any other item
 * is read as a number and takes DefaultEntryColor.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Microcharts;
using Microcharts.Forms;
using Quavenor.Models;
using Xamarin.Forms;

namespace Quavenor
{
    /// <summary>
    /// A line chart of ItemsSource: numbers, or FlowEntryData with their labels and colours, between
    /// MinValue and MaxValue.
    /// </summary>
    public class LineChart : ChartView
    {
        public static readonly BindableProperty ItemsSourceProperty = Create(nameof(ItemsSource), typeof(IEnumerable), null);
        public static readonly BindableProperty MaxValueProperty = Create(nameof(MaxValue), typeof(int), 0);
        public static readonly BindableProperty MinValueProperty = Create(nameof(MinValue), typeof(int), 0);
        public static readonly BindableProperty DefaultEntryColorProperty = Create(nameof(DefaultEntryColor), typeof(Color), Color.Default);
        public static readonly BindableProperty ShowValueLabelProperty = Create(nameof(ShowValueLabel), typeof(bool), true);
        public static readonly BindableProperty LineSizeProperty = Create(nameof(LineSize), typeof(float), 3f);
        public static readonly BindableProperty LineModeProperty = Create(nameof(LineMode), typeof(LineMode), LineMode.Spline);
        public static readonly BindableProperty PointModeProperty = Create(nameof(PointMode), typeof(PointMode), PointMode.Circle);
        public static readonly BindableProperty AreaAlphaProperty = Create(nameof(AreaAlpha), typeof(double), 0.0);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int MaxValue { get => (int)GetValue(MaxValueProperty); set => SetValue(MaxValueProperty, value); }
        public int MinValue { get => (int)GetValue(MinValueProperty); set => SetValue(MinValueProperty, value); }
        public Color DefaultEntryColor { get => (Color)GetValue(DefaultEntryColorProperty); set => SetValue(DefaultEntryColorProperty, value); }
        public bool ShowValueLabel { get => (bool)GetValue(ShowValueLabelProperty); set => SetValue(ShowValueLabelProperty, value); }
        public float LineSize { get => (float)GetValue(LineSizeProperty); set => SetValue(LineSizeProperty, value); }
        public LineMode LineMode { get => (LineMode)GetValue(LineModeProperty); set => SetValue(LineModeProperty, value); }
        public PointMode PointMode { get => (PointMode)GetValue(PointModeProperty); set => SetValue(PointModeProperty, value); }
        public double AreaAlpha { get => (double)GetValue(AreaAlphaProperty); set => SetValue(AreaAlphaProperty, value); }

        /// <summary>
        /// Every property shares this change handler, so setting several properties in turn draws
        /// the chart once per property set.
        /// </summary>
        private static BindableProperty Create(string name, Type type, object defaultValue) =>
            BindableProperty.Create(name, type, typeof(LineChart), defaultValue, propertyChanged: (bindable, oldValue, newValue) => ((LineChart)bindable).Draw());

        private void Draw()
        {
            Chart = new Microcharts.LineChart
            {
                Entries = (ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>()).Select(Entry).ToList(),
                MaxValue = MaxValue,
                MinValue = MinValue,
                LineMode = LineMode,
                PointMode = PointMode,
                LineSize = LineSize,
                LineAreaAlpha = (byte)(AreaAlpha * 255),
                BackgroundColor = BackgroundColor,
            };
        }

        private ChartEntry Entry(object item)
        {
            var entry = item as FlowEntryData;
            // An item that is not a FlowEntryData must convert to a double. A numeric string is
            // read with the invariant culture, and a null item counts as 0.
            var value = entry?.Value ?? Convert.ToDouble(item, CultureInfo.InvariantCulture);
            return new ChartEntry((float)value)
            {
                Label = entry?.Label,
                ValueLabel = ShowValueLabel ? value.ToString(CultureInfo.InvariantCulture) : null,
                Color = entry?.Color != null ? Color.FromHex(entry.Color) : DefaultEntryColor,
            };
        }
    }
}
