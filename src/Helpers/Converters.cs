/*
 * Value converters for XAML bindings, each deriving from OneWayConverter. That base refuses
 * ConvertBack and supplies two helpers: Number, which reads any convertible value as a double with
 * null as zero, and Resource, which looks up a Color in the application resources. The converters
 * turn numbers into signs, absolute values and colours, visibility into column widths, selection
 * state into outlines and colours, and booleans or empty values into chosen objects.
 */
using System;
using System.Globalization;
using Quavenor.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Helpers.Converters
{
    /// <summary>Base for the one-way converters below.</summary>
    public abstract class OneWayConverter : IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        /// <summary>
        /// Any TwoWay binding through one of these converters throws when the target writes back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            throw new NotSupportedException();

        protected static double Number(object value) => value == null ? 0 : System.Convert.ToDouble(value, CultureInfo.InvariantCulture);

        /// <summary>
        /// The key must name a Color in Application.Current.Resources, or the cast fails.
        /// </summary>
        protected static Color Resource(string key) => (Color)Application.Current.Resources[key];
    }

    public class AbsoluteIntConverter : OneWayConverter
    {
        /// <summary>
        /// Math.Round rounds halves to even before the sign is dropped: -2.5 becomes -2 and then 2,
        /// and 3.5 becomes 4.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            Math.Abs((int)Math.Round(Number(value)));
    }

    public class AbsoluteDoubleConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            Math.Abs(Number(value));
    }

    /// <summary>
    /// A rise is good (OkColor) and a fall bad (ErrorColor); a budget variance is the other way round,
    /// since being over budget is bad. No change keeps the text colour.
    /// </summary>
    public class VarianceColorConverter : OneWayConverter
    {
        public bool OverIsBad { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var variance = Number(value);
            if (variance == 0) return Resource("BaseTextColor");
            // OverIsBad flips the sign test. Variance 3 with OverIsBad false gives true != false,
            // so OkColor; with OverIsBad true it gives true != true, so ErrorColor.
            return (variance > 0) != OverIsBad ? Resource("OkColor") : Resource("ErrorColor");
        }
    }

    public class GreaterThanZeroConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Number(value) > 0;
    }

    public class LessThanZeroConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Number(value) < 0;
    }

    public class DoubleToBoolConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Number(value) != 0;
    }

    /// <summary>A column of a hidden view takes no width.</summary>
    public class IsVisibleToGridLengthConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is true ? GridLength.Star : new GridLength(0);
    }

    /// <summary>The selected date range is outlined.</summary>
    public class DateRangeBorderWidthConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            (value as DateRangeItem)?.IsSelected == true ? 2.0 : 0.0;
    }

    /// <summary>The selected trend series is filled with the accent colour.</summary>
    public class TrendFilterBackgroundColorConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            (value as DashboardFilterItem)?.IsSelected == true ? Resource("AccentColor") : Color.Transparent;
    }

    public class TrendFilterTextColorConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            (value as DashboardFilterItem)?.IsSelected == true ? Resource("InverseTextColor") : Resource("AccentColor");
    }

    /// <summary>TrueObject or FalseObject by the value; written in XAML as a markup extension.</summary>
    public class BoolToStringConverter : OneWayConverter, IMarkupExtension<IValueConverter>
    {
        public object TrueObject { get; set; }
        public object FalseObject { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is true ? TrueObject : FalseObject;

        /// <summary>
        /// Returning itself lets XAML create and configure the converter inline, with TrueObject
        /// and FalseObject set in the markup, instead of declaring it as a resource.
        /// </summary>
        public IValueConverter ProvideValue(IServiceProvider serviceProvider) => this;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;
    }

    /// <summary>The value, or FallbackObject where it is null or empty.</summary>
    public class IsNullOrEmptyFallbackConverter : OneWayConverter, IMarkupExtension<IValueConverter>
    {
        public object FallbackObject { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            string.IsNullOrEmpty(value?.ToString()) ? FallbackObject : value;

        public IValueConverter ProvideValue(IServiceProvider serviceProvider) => this;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;
    }

    public class UpperConverter : OneWayConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value?.ToString().ToUpperInvariant();
    }
}
