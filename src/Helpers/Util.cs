using System;
using System.Globalization;
using System.Linq;

namespace Quavenor.Helpers
{
    public static class Util
    {
        private static readonly string[] TileColors = { "#1E88E5", "#43A047", "#FB8C00", "#8E24AA", "#00897B", "#E53935" };

        /// <summary>A view shows what the view model is not: loaded hides the spinner, and so on.</summary>
        public static bool ViewModelToViewConverterFunc(bool value) => !value;

        /// <summary>A report's date as its month and day, such as "December 12".</summary>
        public static string GetMonthAndDate(DateTime date) => date.ToString("MMMM d", CultureInfo.InvariantCulture);

        /// <summary>The QuavenorIcons glyph of a vital type, as named in Const.</summary>
        public static string GetIconForVital(string type)
        {
            switch (type)
            {
                case Const.Weight: return QuavenorIconsFont.Weight;
                case Const.PainLevel: return QuavenorIconsFont.PainLevel;
                case Const.Respiration: return QuavenorIconsFont.Respiration;
                case Const.BpSystolic: return QuavenorIconsFont.BloodPressure;
                case Const.Temperature: return QuavenorIconsFont.Temperature;
                case Const.Pulse: return QuavenorIconsFont.Pulse;
                case Const.O2Sats: return QuavenorIconsFont.Oxygen;
                case Const.BloodSugar: return QuavenorIconsFont.BloodSugar;
                default: return QuavenorIconsFont.Vital;
            }
        }

        /// <summary>A tile's colour by its place in the list, repeating after six.</summary>
        public static string GetColorByLocation(int index) => TileColors[index % TileColors.Length];

        /// <summary>The first day of the date's week, weeks starting on firstDay.</summary>
        public static DateTime StartOfWeek(this DateTime date, DayOfWeek firstDay) =>
            date.Date.AddDays(-(((int)date.DayOfWeek - (int)firstDay + 7) % 7));

        /// <summary>The last day of the date's week, weeks starting on firstDay.</summary>
        public static DateTime EndOfWeek(this DateTime date, DayOfWeek firstDay) => date.StartOfWeek(firstDay).AddDays(6);

        public static DateTime StartOfMonth(this DateTime date) => new DateTime(date.Year, date.Month, 1);

        public static DateTime EndOfMonth(this DateTime date) => date.StartOfMonth().AddMonths(1).AddDays(-1);

        /// <summary>Removes punctuation from both ends of the text.</summary>
        public static string TrimPunctuation(this string value)
        {
            var start = value.TakeWhile(char.IsPunctuation).Count();
            var end = value.Length - value.Reverse().TakeWhile(char.IsPunctuation).Count();
            return start >= end ? string.Empty : value.Substring(start, end - start);
        }
    }
}
