/*
 * Names for icon-font glyphs. Each is a one-character string in the Unicode private use range, so
 * it draws as an icon only when rendered in a font that maps that code point.
 */
namespace Quavenor
{
    public static class QuavenorIconsFont
    {
        /// <summary>
        /// The code points are not consecutive between neighbouring names, so look each one up in
        /// the font rather than computing it from another.
        /// </summary>
        public const string Admissions = "\uE900";
        public const string Birthdays = "\uE909";
        public const string BloodPressure = "\uE90A";
        public const string BloodSugar = "\uE90B";
        public const string Census = "\uE90C";
        public const string Clinical = "\uE90D";
        public const string CriticalVital = "\uE90E";
        public const string DailyCensus = "\uE90F";
        public const string DailyLabor = "\uE910";
        public const string Discharges = "\uE911";
        public const string HospitalTransfer = "\uE91A";
        public const string Lab = "\uE91B";
        public const string LabCritical = "\uE91C";
        public const string Oxygen = "\uE91D";
        public const string PainLevel = "\uE91E";
        public const string ProgressNote = "\uE91F";
        public const string ProgressNotesLookup = "\uE920";
        public const string Pulse = "\uE921";
        public const string ResidentLookup = "\uE922";
        public const string Respiration = "\uE923";
        public const string Search = "\uE924";
        public const string Staffing = "\uE925";
        public const string Temperature = "\uE926";
        public const string Vital = "\uE927";
        public const string Weight = "\uE928";
    }
}
