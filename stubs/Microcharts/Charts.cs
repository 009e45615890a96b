// Stand-in for Microcharts (not served): a chart holds its entries and settings; drawing them is a
// renderer's part and is not rebuilt, so the phone stand-in prints a chart as its values.
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Microcharts
{
    public enum LineMode { None, Spline, Straight }

    public enum PointMode { None, Circle, Square }

    public class ChartEntry
    {
        public ChartEntry(float value) { Value = value; }

        public float Value { get; }
        public string Label { get; set; }
        public string ValueLabel { get; set; }
        public Color Color { get; set; }
    }

    public abstract class Chart
    {
        public IEnumerable<ChartEntry> Entries { get; set; } = Enumerable.Empty<ChartEntry>();
        public float? MaxValue { get; set; }
        public float? MinValue { get; set; }
        public Color BackgroundColor { get; set; }
    }

    public class LineChart : Chart
    {
        public LineMode LineMode { get; set; } = LineMode.Spline;
        public PointMode PointMode { get; set; } = PointMode.Circle;
        public float LineSize { get; set; } = 3;
        public byte LineAreaAlpha { get; set; } = 32;
    }

    /// <summary>One value drawn as a ring filled to its share of MaxValue.</summary>
    public class RadialGaugeChart : Chart
    {
        public float LineSize { get; set; } = 20;
    }
}

namespace Microcharts.Forms
{
    public class ChartView : View
    {
        public static readonly BindableProperty ChartProperty = BindableProperty.Create(nameof(Chart), typeof(Chart), typeof(ChartView), null);

        public Chart Chart { get => (Chart)GetValue(ChartProperty); set => SetValue(ChartProperty, value); }
    }
}
