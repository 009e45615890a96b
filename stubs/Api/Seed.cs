// Stand-in for the app's backend: the seed data it computes every answer from. Days are relative to
// today (0 today, -1 yesterday) and "ago" is hours before now, so every range the app offers has rows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Api
{
    public class Seed
    {
        public List<Facility> Facilities { get; set; }
        public List<Payer> Payers { get; set; }
        public List<Physician> Physicians { get; set; }
        public List<Resident> Residents { get; set; }
        public List<Stay> Stays { get; set; }
        public List<Transfer> Transfers { get; set; }
        public List<Vital> Vitals { get; set; }
        public List<LabOrder> Labs { get; set; }
        public List<Note> Notes { get; set; }
        public List<Category> Categories { get; set; }
        public List<Employee> Employees { get; set; }
        public List<Rule> Rules { get; set; }
        public List<Module> Modules { get; set; }
        public List<Tenant> Tenants { get; set; }
        public List<User> Users { get; set; }
        public List<string> Keywords { get; set; }
        public List<Release> Changelog { get; set; }

        public static Seed Load(string path)
        {
            var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            foreach (var stay in seed.Stays) stay.Payer = seed.Payers.Single(p => p.Code == stay.PayerCode);
            return seed;
        }
    }

    /// <summary>The clock every answer is computed against: local wall-clock time to the minute, no offset.</summary>
    public static class Clock
    {
        public static DateTime Now
        {
            get
            {
                var now = DateTime.Now;
                return new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
            }
        }
        public static DateTime Today => Now.Date;
        public static DateTime At(int day, string time) => Today.AddDays(day) + (time == null ? TimeSpan.Zero : TimeSpan.Parse(time));
    }

    public class Budget
    {
        public int Census { get; set; }
        public int Medicare { get; set; }
        public int QMix { get; set; }
        public Dictionary<string, int> Payers { get; set; }
    }

    public class Facility
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Region { get; set; }
        public string Portfolio { get; set; }
        public int Beds { get; set; }
        public Budget Budget { get; set; }
    }

    public class Payer
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public int Sort { get; set; }
        public bool Medicare { get; set; }
        public bool QMix { get; set; }
    }

    public class Physician
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Profession { get; set; }
        public string Phone { get; set; }
    }

    public class Resident
    {
        public string Id { get; set; }
        public string Mrn { get; set; }
        public string First { get; set; }
        public string Last { get; set; }
        public string Gender { get; set; }
        public DateTime Dob { get; set; }
        public int Physician { get; set; }
        public int? DeceasedDay { get; set; }
        public string FullName => $"{Last}, {First}";
    }

    public class Stay
    {
        public int Id { get; set; }
        public string Resident { get; set; }
        public int Facility { get; set; }
        public int AdmitDay { get; set; }
        public string AdmitTime { get; set; }
        public bool Readmission { get; set; }
        public string AdmitFrom { get; set; }
        [System.Text.Json.Serialization.JsonPropertyName("payer")] public string PayerCode { get; set; }
        public string Floor { get; set; }
        public string Unit { get; set; }
        public string Room { get; set; }
        public string Bed { get; set; }
        public int? DischargeDay { get; set; }
        public string DischargeTime { get; set; }
        public string DischargeType { get; set; }
        public string DischargeTo { get; set; }
        [System.Text.Json.Serialization.JsonIgnore] public Payer Payer { get; set; }

        public DateTime Admit => Clock.At(AdmitDay, AdmitTime);
        public DateTime? Discharge => DischargeDay.HasValue ? Clock.At(DischargeDay.Value, DischargeTime) : (DateTime?)null;

        /// <summary>In house on a day: admitted by then and not discharged before the day's end.</summary>
        public bool InHouse(DateTime day) => Admit.Date <= day && (Discharge == null || Discharge.Value.Date > day);
    }

    public class Transfer
    {
        public string Id { get; set; }
        public int Stay { get; set; }
        public int Day { get; set; }
        public string Time { get; set; }
        public string To { get; set; }
        public string OrderedBy { get; set; }
        public string Reason { get; set; }
        public string Planned { get; set; }
        public string Outcome { get; set; }
        public string Purpose { get; set; }
        public bool Emergency { get; set; }
        public DateTime When => Clock.At(Day, Time);
    }

    /// <summary>An event time: "day" and "time", or "ago" hours before now.</summary>
    public abstract class Timed
    {
        public int? Day { get; set; }
        public string Time { get; set; }
        public double? Ago { get; set; }
        public DateTime When => Ago.HasValue ? Clock.Now.AddHours(-Ago.Value) : Clock.At(Day ?? 0, Time);
    }

    public class Vital : Timed
    {
        public int Id { get; set; }
        public string Resident { get; set; }
        public string Type { get; set; }
        public double Value { get; set; }
        public string Method { get; set; }
    }

    public class LabResult
    {
        public string Id { get; set; }
        public int Seq { get; set; }
        public string Profile { get; set; }
        public string Result { get; set; }
        public string Units { get; set; }
        public string Range { get; set; }
        public string Loinc { get; set; }
        public string Abnormality { get; set; }
        public string Severity { get; set; }
        public bool Critical => Abnormality is "HH" or "LL" or "AA" || Severity == "C";
    }

    public class LabOrder : Timed
    {
        public string Order { get; set; }
        public string Resident { get; set; }
        public string Description { get; set; }
        public string Lab { get; set; }
        public string MarkedAsRead { get; set; }
        public string Status { get; set; }
        public List<LabResult> Results { get; set; }
    }

    public class Note : Timed
    {
        public string Id { get; set; }
        public string Pk { get; set; }
        public string Resident { get; set; }
        public string Type { get; set; }
        public string By { get; set; }
        public string SignedBy { get; set; }
        public string Department { get; set; }
        public string Position { get; set; }
        public string Text { get; set; }
        public bool ShowOn24Hr { get; set; }
        public bool ShowOnShift { get; set; }
        public bool LateEntry { get; set; }
    }

    public class Category
    {
        public string Name { get; set; }
        public string Group { get; set; }
        public int Sort { get; set; }
        public int GroupSort { get; set; }
        public double BudgetHppd { get; set; }
        public double BudgetRate { get; set; }
        public bool DirectCare { get; set; }
    }

    /// <summary>An employee works a weekly pattern of regular and overtime hours (index: day mod 7).</summary>
    public class Employee
    {
        public string Id { get; set; }
        public int Facility { get; set; }
        public string First { get; set; }
        public string Last { get; set; }
        public string Category { get; set; }
        public bool Agency { get; set; }
        public double Rate { get; set; }
        public double[] Regular { get; set; }
        public double[] Overtime { get; set; }

        private static int Slot(DateTime day) => (((int)(day - Clock.Today).TotalDays) % 7 + 7) % 7;
        public double RegularOn(DateTime day) => Regular[Slot(day)];
        public double OvertimeOn(DateTime day) => Overtime[Slot(day)];
    }

    public class Rule
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Vital { get; set; }
        public double? High { get; set; }
        public double? Low { get; set; }
        public double? Change { get; set; }
        public long AllowInput { get; set; }
        public string Description { get; set; }
    }

    public class Module
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int Order { get; set; }
        public string Icon { get; set; }
        public List<string> Reports { get; set; }
    }

    public class Tenant
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Client { get; set; }
        public bool Mobile { get; set; }
    }

    public class User
    {
        public string Username { get; set; }
        public string Name { get; set; }
        public string Tenant { get; set; }
        public bool Mobile { get; set; }
        public List<string> Models { get; set; }
        public List<int> Facilities { get; set; }
    }

    public class Release
    {
        public string Version { get; set; }
        public int Day { get; set; }
        public List<string> Items { get; set; }
    }
}
