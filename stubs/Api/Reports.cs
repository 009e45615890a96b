// Stand-in for the app's backend: each answer computed per request from the seed data, for the
// signed-in user's facilities. Row keys are the names the app's DTOs read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Api
{
    public class Reports
    {
        private readonly Seed _seed;
        private readonly User _user;

        public Reports(Seed seed, User user)
        {
            _seed = seed;
            _user = user;
        }

        private static DateTime Today => Clock.Today;

        private IEnumerable<Facility> MyFacilities => _seed.Facilities.Where(f => _user.Facilities.Contains(f.Id)).OrderBy(f => f.Name);

        private IEnumerable<Stay> StaysAt(Facility facility) => _seed.Stays.Where(s => s.Facility == facility.Id);

        private IEnumerable<Stay> MyStays => _seed.Stays.Where(s => _user.Facilities.Contains(s.Facility));

        private Facility FacilityOf(Stay stay) => _seed.Facilities.Single(f => f.Id == stay.Facility);

        private Resident ResidentOf(string id) => _seed.Residents.Single(r => r.Id == id);

        /// <summary>The resident's latest stay in one of the user's facilities, or null.</summary>
        private Stay LatestStay(string residentId) =>
            MyStays.Where(s => s.Resident == residentId).OrderByDescending(s => s.Admit).FirstOrDefault();

        private int Census(Facility facility, DateTime day, Func<Stay, bool> which = null) =>
            StaysAt(facility).Count(s => s.InHouse(day) && (which == null || which(s)));

        /// <summary>A range as [from, to): an end at midnight takes in that whole day.</summary>
        private static (DateTime From, DateTime To) Window(DateTime start, DateTime end) =>
            (start, end.TimeOfDay == TimeSpan.Zero ? end.Date.AddDays(1) : end);

        private static bool Within(DateTime when, (DateTime From, DateTime To) window) => when >= window.From && when < window.To;

        /// <summary>The report day of a day-based range: its last day, not after today.</summary>
        private static DateTime ReportDay(DateTime end) => end.Date < Today ? end.Date : Today;

        private static IEnumerable<DateTime> Days(DateTime from, DateTime to)
        {
            for (var day = from.Date; day <= to.Date; day = day.AddDays(1)) yield return day;
        }

        private static int DateKey(DateTime day) => int.Parse(day.ToString("yyyyMMdd"));

        private static double Round(double value, int digits = 2) => Math.Round(value, digits);

        private static Dictionary<string, object> Row(Facility facility) => new Dictionary<string, object>
        {
            ["EntityID"] = facility.Id,
            ["Region"] = facility.Region,
            ["Facility"] = facility.Name,
        };

        private Dictionary<string, object> ResidentRow(Resident resident, Facility facility)
        {
            var row = Row(facility);
            row["Portfolio"] = facility.Portfolio;
            row["FacilityName"] = facility.Name;
            row["ResidentId"] = resident.Id;
            row["ResidentNumber"] = resident.Mrn;
            row["ResidentFirstName"] = resident.First;
            row["ResidentLastName"] = resident.Last;
            row["ResidentFullName"] = resident.FullName;
            return row;
        }

        private Dictionary<string, object> ResidentRow(string residentId) =>
            ResidentRow(ResidentOf(residentId), FacilityOf(LatestStay(residentId)));

        // ---- User, permissions, facilities ----

        public string Validate(string tenantId) => _seed.Tenants.FirstOrDefault(t => t.Id == tenantId)?.Name;

        private IEnumerable<Module> ModulesOf(User user) => _seed.Modules.Where(m => user.Models.Contains(m.Id.ToString())).OrderBy(m => m.Order);

        public object UserInfo()
        {
            var tenant = _seed.Tenants.Single(t => t.Id == _user.Tenant);
            return new
            {
                ClientHasMobileAccess = tenant.Mobile,
                UserHasMobileAccess = _user.Mobile,
                Client = tenant.Client,
                Models = _user.Models,
                Permissions = ModulesOf(_user).SelectMany(m => m.Reports.Prepend(m.Name)).ToList(),
            };
        }

        public object Permissions(string username)
        {
            var user = _seed.Users.FirstOrDefault(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase) && u.Tenant == _user.Tenant);
            if (user == null) return new object[0];
            string Path(params string[] names) => "/" + string.Join("/", names.Select(n => n.ToLowerInvariant().Replace(' ', '-')));
            return ModulesOf(user).Select(m => new
            {
                PermissionId = m.Id * 100L,
                PermissionName = m.Name,
                PermissionType = "Module",
                ModuleId = (long)m.Id,
                ModuleName = m.Name,
                ModuleOrder = (long)m.Order,
                TabOrder = 0L,
                IconName = m.Icon,
                ModuleDashboardStyle = "tiles",
                ModuleNavStyle = "tabs",
                ImageSrc = $"{m.Icon}.png",
                ShowOnMobile = true,
                ParentPermissionsId = 0L,
                TabIconName = m.Icon,
                TabName = m.Name,
                UrlPath = Path(m.Name),
                UserSubPermissions = m.Reports.Select((report, i) => new
                {
                    PermissionId = m.Id * 100L + i + 1,
                    PermissionName = report,
                    TabIconName = m.Icon,
                    UrlPath = Path(m.Name, report),
                    TabOrder = i + 1L,
                }),
            }).ToList();
        }

        public object Rules() => _seed.Rules.Select(r => new { r.Id, r.Name, r.AllowInput, r.Description }).ToList();

        public object Facilities() => MyFacilities.Select(f => new { DW_EntityID = f.Id, FacName = f.Name, EntityType = f.Type }).ToList();

        // ---- Census ----

        private static bool Admitted(Stay stay, DateTime from, DateTime to) => stay.Admit.Date >= from.Date && stay.Admit.Date <= to.Date;

        private static bool Discharged(Stay stay, DateTime from, DateTime to) =>
            stay.Discharge.HasValue && stay.Discharge.Value.Date >= from.Date && stay.Discharge.Value.Date <= to.Date;

        public object CensusSummary(DateTime start, DateTime end)
        {
            var day = ReportDay(end);
            return MyFacilities.Select(f =>
            {
                int actual = Census(f, day), medicare = Census(f, day, s => s.Payer.Medicare), qmix = Census(f, day, s => s.Payer.QMix);
                int yesterday = Census(f, day.AddDays(-1));
                var stays = StaysAt(f).ToList();
                var discharges = stays.Count(s => Discharged(s, start, day));
                var toHospital = stays.Count(s => Discharged(s, start, day) && s.DischargeType == "Hospital");
                var row = Row(f);
                row["Date"] = DateKey(day);
                row["FullDate"] = day;
                row["ActualCensus"] = actual;
                row["YesterdayActualCensus"] = yesterday;
                row["MedicareCensus"] = medicare;
                row["QMix"] = qmix;
                row["Admissions"] = stays.Count(s => Admitted(s, start, day) && !s.Readmission);
                row["Readmissions"] = stays.Count(s => Admitted(s, start, day) && s.Readmission);
                row["Discharges"] = discharges;
                row["DischargesToHospital"] = toHospital;
                row["OtherDischarges"] = discharges - toHospital;
                row["VarianceFromYesterday"] = actual - yesterday;
                row["ActualBudgetCensus"] = f.Budget.Census;
                row["VarianceFromBudget"] = actual - f.Budget.Census;
                row["MedicareBudgetCensus"] = f.Budget.Medicare;
                row["VarianceFromYesterdayMedicare"] = medicare - Census(f, day.AddDays(-1), s => s.Payer.Medicare);
                row["VarianceFromBudgetMedicare"] = medicare - f.Budget.Medicare;
                row["QMixBudgetCensus"] = f.Budget.QMix;
                row["VarianceFromYesterdayQMix"] = qmix - Census(f, day.AddDays(-1), s => s.Payer.QMix);
                row["VarianceFromBudgetQMix"] = qmix - f.Budget.QMix;
                // Occupancy of the licensed beds, and the Medicare and QMix shares of the census, as fractions.
                row["ActualCensusPercent"] = Math.Round((decimal)actual / f.Beds, 4);
                row["MedicareCensusPercent"] = actual == 0 ? 0 : Math.Round((decimal)medicare / actual, 4);
                row["QMixCensusPercent"] = actual == 0 ? 0 : Math.Round((decimal)qmix / actual, 4);
                return row;
            }).ToList();
        }

        public object CensusByPayer(DateTime start, DateTime end)
        {
            var day = ReportDay(end);
            var categories = _seed.Payers.GroupBy(p => p.Category).OrderBy(g => g.Min(p => p.Sort)).Select(g => g.Key).ToList();
            return MyFacilities.SelectMany(f => categories.Select(category =>
            {
                bool Of(Stay s) => s.Payer.Category == category;
                int total = Census(f, day, Of), yesterday = Census(f, day.AddDays(-1), Of);
                var stays = StaysAt(f).Where(Of).ToList();
                var discharges = stays.Count(s => Discharged(s, start, day));
                var toHospital = stays.Count(s => Discharged(s, start, day) && s.DischargeType == "Hospital");
                var row = Row(f);
                row["Payor"] = category;
                row["Date"] = DateKey(day);
                row["TotalCensus"] = total;
                row["YesterdayTotalCensus"] = yesterday;
                row["Admissions"] = stays.Count(s => Admitted(s, start, day) && !s.Readmission);
                row["Readmissions"] = stays.Count(s => Admitted(s, start, day) && s.Readmission);
                row["Discharges"] = discharges;
                row["DischargeToHospital"] = toHospital;
                row["DischargesOther"] = discharges - toHospital;
                row["VarianceFromYesterday"] = total - yesterday;
                row["VarianceFromBudget"] = total - (f.Budget.Payers.TryGetValue(category, out var budget) ? budget : 0);
                return row;
            }).Where(row => (int)row["TotalCensus"] + (int)row["YesterdayTotalCensus"] > 0)).ToList();
        }

        /// <summary>
        /// Trend buckets, newest first: Day = 7 days ending yesterday, Week = 4 weeks, Month = 12
        /// calendar months (the current one up to yesterday).
        /// </summary>
        private static IEnumerable<(string Filter, int Offset, List<DateTime> Days, string Large, string Medium, string Small)> Buckets()
        {
            var last = Today.AddDays(-1);
            for (var i = 0; i < 7; i++)
            {
                var day = last.AddDays(-i);
                yield return ("Day", i, new List<DateTime> { day }, day.ToString("ddd MM/dd"), day.ToString("MM/dd"), day.ToString("ddd").Substring(0, 1));
            }
            for (var i = 0; i < 4; i++)
            {
                var to = last.AddDays(-7 * i);
                var from = to.AddDays(-6);
                yield return ("Week", i, Days(from, to).ToList(), $"Week of {from:MM/dd}", from.ToString("MM/dd"), $"W{4 - i}");
            }
            for (var i = 0; i < 12; i++)
            {
                var month = new DateTime(last.Year, last.Month, 1).AddMonths(-i);
                var to = month.AddMonths(1).AddDays(-1);
                yield return ("Month", i, Days(month, to < last ? to : last).ToList(), month.ToString("MMMM yyyy"), month.ToString("MMM"), month.ToString("MMM").Substring(0, 1));
            }
        }

        public object CensusTrend() => MyFacilities.SelectMany(f => Buckets().Select(b =>
        {
            int Average(Func<Stay, bool> which) => (int)Math.Round(b.Days.Average(d => Census(f, d, which)));
            var stays = StaysAt(f).ToList();
            DateTime first = b.Days.First(), last = b.Days.Last();
            var discharges = stays.Count(s => Discharged(s, first, last));
            var toHospital = stays.Count(s => Discharged(s, first, last) && s.DischargeType == "Hospital");
            var row = Row(f);
            row["DPLarge"] = b.Large;
            row["DPMedium"] = b.Medium;
            row["DPSmall"] = b.Small;
            row["Offset"] = b.Offset;
            row["QuickFilter"] = b.Filter;
            row["ActualCensus"] = Average(null);
            row["MedicareCensus"] = Average(s => s.Payer.Medicare);
            row["QMix"] = Average(s => s.Payer.QMix);
            row["Admissions"] = stays.Count(s => Admitted(s, first, last) && !s.Readmission);
            row["Readmissions"] = stays.Count(s => Admitted(s, first, last) && s.Readmission);
            row["Discharges"] = discharges;
            row["DischargesToHospital"] = toHospital;
            row["OtherDischarges"] = discharges - toHospital;
            return row;
        })).ToList();

        public object CensusByResident(DateTime start, DateTime end)
        {
            var day = ReportDay(end);
            return MyStays.Where(s => s.Admit.Date <= day && (s.Discharge == null || s.Discharge.Value.Date >= start.Date))
                .Select(s =>
                {
                    var resident = ResidentOf(s.Resident);
                    var row = Row(FacilityOf(s));
                    row["Payer"] = s.Payer.Category;
                    row["PayerSortOrder"] = s.Payer.Sort;
                    row["FirstName"] = resident.First;
                    row["LastName"] = resident.Last;
                    row["FullName"] = resident.FullName;
                    row["ResidentNumber"] = resident.Mrn;
                    row["ResidentId"] = resident.Id;
                    row["Date"] = DateKey(day);
                    row["TotalCensus"] = s.InHouse(day) ? 1 : 0;
                    row["TotalAdmissions"] = Admitted(s, start, day) ? 1 : 0;
                    row["TotalDischarges"] = Discharged(s, start, day) ? 1 : 0;
                    return row;
                }).ToList();
        }

        private static string Location(Stay stay) => $"{stay.Unit} {stay.Room}-{stay.Bed}";

        public object Admissions(DateTime start, DateTime end)
        {
            var window = Window(start, end);
            return MyStays.Where(s => Within(s.Admit, window)).Select(s =>
            {
                var row = ResidentRow(ResidentOf(s.Resident), FacilityOf(s));
                row["Payer"] = s.Payer.Name;
                row["FullDate"] = s.Admit;
                row["Location"] = Location(s);
                row["NewAdmission"] = !s.Readmission;
                return row;
            }).ToList();
        }

        public object Discharges(DateTime start, DateTime end)
        {
            var window = Window(start, end);
            return MyStays.Where(s => s.Discharge.HasValue && Within(s.Discharge.Value, window)).Select(s =>
            {
                var row = ResidentRow(ResidentOf(s.Resident), FacilityOf(s));
                row["Payer"] = s.Payer.Name;
                row["FullDate"] = s.Discharge.Value;
                row["Location"] = s.DischargeTo;
                row["LengthOfStay"] = (s.Discharge.Value.Date - s.Admit.Date).Days;
                return row;
            }).ToList();
        }

        public object HospitalTransfers(DateTime start, DateTime end)
        {
            var window = Window(start, end);
            return _seed.Transfers.Where(t => Within(t.When, window)).Select(t => (Transfer: t, Stay: MyStays.FirstOrDefault(s => s.Id == t.Stay)))
                .Where(x => x.Stay != null).Select(x =>
                {
                    var (t, s) = x;
                    var resident = ResidentOf(s.Resident);
                    var physician = _seed.Physicians.Single(p => p.Id == resident.Physician);
                    var lengthOfStay = (t.When.Date - s.Admit.Date).Days;
                    var row = ResidentRow(resident, FacilityOf(s));
                    row["CensusID"] = t.Id;
                    row["DateOfTransfer"] = t.When;
                    row["DayOfTransfer"] = t.When.ToString("dddd");
                    row["TimeOfTransfer"] = t.When.ToString("h:mm tt");
                    row["PurposeOfStay"] = t.Purpose;
                    row["TransferredTo"] = t.To;
                    row["OrderedBy"] = t.OrderedBy;
                    row["TransferReason"] = t.Reason;
                    row["Planned"] = t.Planned;
                    row["Outcome"] = t.Outcome;
                    row["Payer"] = s.Payer.Name;
                    row["PrimaryPhysicianName"] = physician.Name;
                    row["PrimaryPhysicianProfession"] = physician.Profession;
                    row["LastAdmissionDate"] = s.Admit;
                    row["LengthOfStay"] = lengthOfStay;
                    row["TransferredWithin30DaysOfAdmission"] = lengthOfStay <= 30 ? 1 : 0;
                    row["EmergencyFlag"] = t.Emergency;
                    return row;
                }).ToList();
        }

        // ---- Labor ----

        /// <summary>The days of a labor range, not after today; with no range, yesterday.</summary>
        private static List<DateTime> LaborDays((DateTime Start, DateTime End)? range) =>
            range == null ? new List<DateTime> { Today.AddDays(-1) } : Days(range.Value.Start, ReportDay(range.Value.End)).ToList();

        private List<Category> CategoriesNamed(string names) =>
            string.IsNullOrEmpty(names) || names.Equals("all", StringComparison.OrdinalIgnoreCase)
                ? _seed.Categories
                : _seed.Categories.Where(c => names.Split('|').Contains(c.Name, StringComparer.OrdinalIgnoreCase)).ToList();

        private double PatientDays(Facility facility, IEnumerable<DateTime> days) => days.Sum(d => Census(facility, d));

        private double Hppd(Facility facility, List<Category> categories, IEnumerable<DateTime> days)
        {
            var list = days.ToList();
            var patientDays = PatientDays(facility, list);
            var hours = Employees(facility, categories).Sum(e => list.Sum(d => e.RegularOn(d) + e.OvertimeOn(d)));
            return patientDays == 0 ? 0 : hours / patientDays;
        }

        private IEnumerable<Employee> Employees(Facility facility, List<Category> categories) =>
            _seed.Employees.Where(e => e.Facility == facility.Id && categories.Any(c => c.Name == e.Category));

        /// <summary>
        /// Hours, dollars (overtime at 1.5 times the rate), hours per patient day and budget for the
        /// employees of the categories over the days. An agency employee's hours are agency hours.
        /// </summary>
        private Dictionary<string, object> Labor(Facility facility, List<Category> categories, List<DateTime> days, bool withVariances)
        {
            var employees = Employees(facility, categories).ToList();
            double regular = 0, overtime = 0, agency = 0, regularDollars = 0, overtimeDollars = 0, agencyDollars = 0;
            foreach (var e in employees)
            foreach (var d in days)
            {
                if (e.Agency)
                {
                    agency += e.RegularOn(d) + e.OvertimeOn(d);
                    agencyDollars += (e.RegularOn(d) + e.OvertimeOn(d)) * e.Rate;
                }
                else
                {
                    regular += e.RegularOn(d);
                    overtime += e.OvertimeOn(d);
                    regularDollars += e.RegularOn(d) * e.Rate;
                    overtimeDollars += e.OvertimeOn(d) * e.Rate * 1.5;
                }
            }
            var patientDays = PatientDays(facility, days);
            double PerPatientDay(double hours) => patientDays == 0 ? 0 : Round(hours / patientDays);
            var productive = regular + overtime + agency;
            var budgetHppd = categories.Sum(c => c.BudgetHppd);
            var row = Row(facility);
            row["RegularHours"] = regular;
            row["RegularHPPD"] = PerPatientDay(regular);
            row["RegularDollars"] = Round(regularDollars);
            row["AgencyHours"] = agency;
            row["AgencyHPPD"] = PerPatientDay(agency);
            row["OverTimeHours"] = overtime;
            row["ProductiveHours"] = productive;
            row["ProductiveHPPD"] = PerPatientDay(productive);
            row["ProductiveDollars"] = Round(regularDollars + overtimeDollars + agencyDollars);
            row["ProductiveBudgetHPPD"] = Round(budgetHppd);
            row["ProductiveBudgetHours"] = Round(budgetHppd * patientDays);
            row["ProductiveBudgetDollars"] = Round(categories.Sum(c => c.BudgetHppd * patientDays * c.BudgetRate));
            row["AgencyPercent"] = productive == 0 ? 0 : Round(100 * agency / productive, 1);
            row["OverTimePercent"] = productive == 0 ? 0 : Round(100 * overtime / productive, 1);
            if (withVariances)
            {
                var last = days.Last();
                var hppd = Hppd(facility, categories, new[] { last });
                row["VarianceFromBudgetProductiveHPPD"] = Round((double)row["ProductiveHPPD"] - budgetHppd);
                row["VarianceFromYesterdayProductiveHPPD"] = Round(hppd - Hppd(facility, categories, new[] { last.AddDays(-1) }));
                row["VarianceLast7DaysProductiveHPPD"] = Round(hppd - Hppd(facility, categories, Days(last.AddDays(-7), last.AddDays(-1))));
            }
            return row;
        }

        public object LaborSummary(string reportingCategories, (DateTime, DateTime)? range)
        {
            var days = LaborDays(range);
            return MyFacilities.Where(_ => days.Count > 0).Select(f =>
            {
                var row = Labor(f, CategoriesNamed(reportingCategories), days, true);
                row["Date"] = DateKey(days.Last());
                row["FullDate"] = days.Last();
                return row;
            }).ToList();
        }

        /// <summary>Rows in descending category order: the app reverses them.</summary>
        public object LaborByCategory((DateTime, DateTime)? range)
        {
            var days = LaborDays(range);
            return MyFacilities.Where(_ => days.Count > 0).SelectMany(f => _seed.Categories
                .Where(c => _seed.Employees.Any(e => e.Facility == f.Id && e.Category == c.Name))
                .OrderByDescending(c => c.GroupSort).ThenByDescending(c => c.Sort)
                .Select(c =>
                {
                    var row = Labor(f, new List<Category> { c }, days, true);
                    row["Category"] = c.Name;
                    row.Remove("AgencyPercent");
                    row.Remove("OverTimePercent");
                    return row;
                })).ToList();
        }

        /// <summary>One row per employee with hours in the range; HPPD over the facility's patient days.</summary>
        public object LaborByEmployee((DateTime, DateTime)? range)
        {
            var days = LaborDays(range);
            return MyFacilities.SelectMany(f => _seed.Employees.Where(e => e.Facility == f.Id).Select(e =>
            {
                var category = _seed.Categories.Single(c => c.Name == e.Category);
                var labor = Labor(f, new List<Category> { category }, days, false);
                double regular = days.Sum(e.RegularOn), overtime = days.Sum(e.OvertimeOn);
                var patientDays = PatientDays(f, days);
                var row = Row(f);
                row["ReportingCategory"] = e.Category;
                row["ReportingCategoryGroup"] = category.Group;
                row["ReportingCategorySortOrder"] = category.Sort;
                row["ReportingCategoryGroupSortOrder"] = category.GroupSort;
                row["FirstName"] = e.First;
                row["LastName"] = e.Last;
                row["EmployeeId"] = e.Id;
                row["IsAgency"] = e.Agency;
                row["RegularHours"] = e.Agency ? 0 : regular;
                row["RegularDollars"] = e.Agency ? 0 : Round(regular * e.Rate);
                row["OverTimeHours"] = e.Agency ? 0 : overtime;
                row["OvertimeDollars"] = e.Agency ? 0 : Round(overtime * e.Rate * 1.5);
                row["AgencyHours"] = e.Agency ? regular + overtime : 0;
                row["AgencyDollars"] = e.Agency ? Round((regular + overtime) * e.Rate) : 0;
                row["ProductiveHours"] = regular + overtime;
                row["ProductiveDollars"] = Round(e.Agency ? (regular + overtime) * e.Rate : regular * e.Rate + overtime * e.Rate * 1.5);
                row["ProductiveHPPD"] = patientDays == 0 ? 0 : Round((regular + overtime) / patientDays);
                return row;
            }).Where(row => (double)row["ProductiveHours"] > 0)).ToList();
        }

        public object LaborTrend(string reportingCategories) => MyFacilities.SelectMany(f => Buckets().Select(b =>
        {
            var row = Labor(f, CategoriesNamed(reportingCategories), b.Days, false);
            row["DPLarge"] = b.Large;
            row["DPMedium"] = b.Medium;
            row["DPSmall"] = b.Small;
            row["Offset"] = b.Offset;
            row["QuickFilter"] = b.Filter;
            return row;
        })).ToList();

        // ---- Clinical ----

        private static readonly Dictionary<string, string> Units = new Dictionary<string, string>
        {
            ["Temperature"] = "{0} F", ["Pulse"] = "{0} bpm", ["Respiration"] = "{0} /min", ["BP - Systolic"] = "{0} mmHg",
            ["O2 sats"] = "{0}%", ["Blood Sugar"] = "{0} mg/dL", ["Pain Level"] = "{0}/10", ["Weight"] = "{0} lb",
        };

        private static string Result(Vital vital) => string.Format(Units.TryGetValue(vital.Type, out var format) ? format : "{0}", vital.Value);

        private Rule Rule(string name) => _seed.Rules.Single(r => r.Name == name);

        /// <summary>The residents in house now in the user's facilities, with their stays.</summary>
        private IEnumerable<Stay> InHouseNow => MyStays.Where(s => s.InHouse(Today)).OrderBy(s => ResidentOf(s.Resident).FullName);

        private Dictionary<string, object> ClinicalRow(Stay stay)
        {
            var resident = ResidentOf(stay.Resident);
            var facility = FacilityOf(stay);
            var row = Row(facility);
            row["Portfolio"] = facility.Portfolio;
            row["FullName"] = resident.FullName;
            row["FirstName"] = resident.First;
            row["LastName"] = resident.Last;
            row["ClientId"] = resident.Id;
            row["ResidentId"] = resident.Id;
            return row;
        }

        private IEnumerable<Vital> VitalsOf(string residentId, string type) =>
            _seed.Vitals.Where(v => v.Resident == residentId && v.Type == type && v.When <= Clock.Now);

        /// <summary>
        /// Yesterday's O2 sats per resident: the last three days' averages, newest first, against the
        /// baseline of the two weeks before yesterday. No reading yesterday gives one "None" row.
        /// </summary>
        public object LowO2Sats()
        {
            var yesterday = Today.AddDays(-1);
            var change = Rule("O2 Sat Change").Change ?? 1;
            return InHouseNow.SelectMany(s =>
            {
                var readings = VitalsOf(s.Resident, "O2 sats").ToList();
                var baseline = readings.Where(v => v.When.Date < yesterday && v.When.Date >= yesterday.AddDays(-14)).ToList();
                var baseOxygen = baseline.Count == 0 ? 0 : Math.Round((decimal)baseline.Average(v => v.Value), 1);
                var taken = readings.Where(v => v.When.Date == yesterday).ToList();
                var drops = taken.Count > 0 && baseline.Count > 0 && (double)baseOxygen - taken.Average(v => v.Value) > change;
                Dictionary<string, object> Reading(DateTime vitalsDate, string method, decimal average, string status)
                {
                    var row = ClinicalRow(s);
                    row["VitalsDate"] = vitalsDate;
                    row["WeightsAndVitalsMethod"] = method;
                    row["Date"] = yesterday;
                    row["BaseOxygen"] = baseOxygen;
                    row["AverageO2Sats"] = average;
                    row["GreaterOnePercentDrops"] = drops;
                    row["OxygenStatus"] = status;
                    return row;
                }
                if (taken.Count == 0) return new[] { Reading(yesterday, "", 0, "None") };
                return Enumerable.Range(0, 3).Select(i => readings.Where(v => v.When.Date == yesterday.AddDays(-i)).ToList())
                    .Where(day => day.Count > 0)
                    .Select(day => Reading(day.Max(v => v.When), day[0].Method, Math.Round((decimal)day.Average(v => v.Value), 1), "Taken"));
            }).ToList();
        }

        /// <summary>
        /// Temperatures of the last 26 hours per resident, newest first, each row flagged when any of
        /// them is at or over the watch threshold. No reading gives one "None" row.
        /// </summary>
        public object HighTemps()
        {
            var watch = Rule("Temperature Watch").High ?? 99;
            var since = Clock.Now.AddHours(-26);
            return InHouseNow.SelectMany(s =>
            {
                var readings = VitalsOf(s.Resident, "Temperature").Where(v => v.When >= since).OrderByDescending(v => v.When).ToList();
                var high = readings.Any(v => v.Value >= watch);
                Dictionary<string, object> Reading(DateTime vitalsDate, string method, double temperature, string status)
                {
                    var row = ClinicalRow(s);
                    row["VitalsDate"] = vitalsDate;
                    row["WeightsAndVitalsMethod"] = method;
                    row["Date"] = Today;
                    row["HighTemp"] = high;
                    row["Temperature"] = (decimal)temperature;
                    row["TempStatus"] = status;
                    return row;
                }
                if (readings.Count == 0) return new[] { Reading(Today, "", 0, "None") };
                return readings.Select(v => Reading(v.When, v.Method, v.Value, high ? "High" : "Normal"));
            }).ToList();
        }

        private static string Abnormality(string code) => code switch
        {
            "HH" => "Critical High",
            "LL" => "Critical Low",
            "AA" => "Critical Abnormal",
            "H" => "High",
            "L" => "Low",
            _ => "",
        };

        private static void AddLab(Dictionary<string, object> row, LabOrder order, LabResult result)
        {
            row["OrderNumber"] = order.Order;
            row["ReportedDate"] = order.When;
            row["ReportDescription"] = order.Description;
            row["PerformingLab"] = order.Lab;
            row["SpecimenCollectionDate"] = order.When.AddHours(-4);
            row["SpecimenReceivedDate"] = order.When.AddHours(-2);
            row["MarkedAsRead"] = order.MarkedAsRead;
            row["StatusCode"] = order.Status;
            row["StatusDescription"] = order.Status == "F" ? "Final" : "Preliminary";
            row["SeverityCode"] = result.Severity;
            row["SeverityDescription"] = result.Severity == "C" ? "Critical" : "";
            row["Result"] = result.Result;
            row["Units"] = result.Units;
            row["ReferenceRange"] = result.Range;
            row["ProfileDescription"] = result.Profile;
            row["SequenceNumber"] = result.Seq;
            row["ResultDate"] = order.When;
            row["LOINCCode"] = result.Loinc;
            row["ConditionCode"] = "";
            row["ConditionDescription"] = "";
            row["AbnormalityCode"] = result.Abnormality;
            row["AbnormalityDescription"] = Abnormality(result.Abnormality);
        }

        /// <summary>One row per critical result reported in the range.</summary>
        public object CriticalLabs(DateTime start, DateTime end)
        {
            var window = Window(start, end);
            return _seed.Labs.Where(o => Within(o.When, window) && o.When <= Clock.Now && LatestStay(o.Resident) != null)
                .SelectMany(o => o.Results.Where(r => r.Critical).Select(r =>
                {
                    var row = ClinicalRow(LatestStay(o.Resident));
                    AddLab(row, o, r);
                    return row;
                })).ToList();
        }

        /// <summary>Every result of the last 7 days, newest first.</summary>
        public object Labs(string residentId)
        {
            if (LatestStay(residentId) == null) return new object[0];
            return _seed.Labs.Where(o => o.Resident == residentId && o.When <= Clock.Now && o.When >= Clock.Now.AddDays(-7))
                .OrderByDescending(o => o.When)
                .SelectMany(o => o.Results.OrderBy(r => r.Seq).Select(r =>
                {
                    var row = ResidentRow(residentId);
                    row["LabResultID"] = r.Id;
                    AddLab(row, o, r);
                    return row;
                })).ToList();
        }

        private Dictionary<string, object> VitalRow(Vital vital)
        {
            var row = ResidentRow(vital.Resident);
            row["VitalsID"] = vital.Id;
            row["VitalsType"] = vital.Type;
            row["VitalsDate"] = vital.When;
            row["Result"] = Result(vital);
            return row;
        }

        /// <summary>The last 30 days of readings, newest first.</summary>
        public object Vitals(string residentId)
        {
            if (LatestStay(residentId) == null) return new object[0];
            return _seed.Vitals.Where(v => v.Resident == residentId && v.When <= Clock.Now && v.When >= Clock.Now.AddDays(-30))
                .OrderByDescending(v => v.When).Select(VitalRow).ToList();
        }

        /// <summary>
        /// Readings in the range, at the facility, that break a rule the user may set: above its high
        /// (inclusive) or below its low, or a weight change of at least its change from the previous one.
        /// </summary>
        public object AbnormalVitals(int entityId, DateTime start, DateTime end)
        {
            var window = Window(start, end);
            var residents = MyStays.Where(s => s.Facility == entityId && s.InHouse(Today)).Select(s => s.Resident).ToHashSet();
            var rules = _seed.Rules.Where(r => r.AllowInput == 1).ToList();
            return _seed.Vitals.Where(v => residents.Contains(v.Resident) && Within(v.When, window) && v.When <= Clock.Now)
                .OrderByDescending(v => v.When)
                .SelectMany(v => rules.Where(r => r.Vital == v.Type).Select(r =>
                {
                    string type = null;
                    if (r.High.HasValue && v.Value >= r.High) type = "High";
                    else if (r.Low.HasValue && v.Value < r.Low) type = "Low";
                    else if (r.Change.HasValue)
                    {
                        var previous = VitalsOf(v.Resident, v.Type).Where(p => p.When < v.When).OrderByDescending(p => p.When).FirstOrDefault();
                        if (previous != null && Math.Abs(v.Value - previous.Value) >= r.Change) type = "Change";
                    }
                    if (type == null) return null;
                    var row = VitalRow(v);
                    row["ExceptionType"] = type;
                    row["ExceptionDescription"] = $"{v.Type} {Result(v)}: {r.Description}";
                    return row;
                }).Where(row => row != null)).ToList();
        }

        /// <summary>Notes of the last hours, newest first, with the dictionary's keywords they hold.</summary>
        public object ProgressNotes(string residentId, int? entityId, int hours)
        {
            var since = Clock.Now.AddHours(-hours);
            return _seed.Notes.Where(n => n.When >= since && n.When <= Clock.Now)
                .Where(n => LatestStay(n.Resident) is Stay stay && (residentId == null || n.Resident == residentId) && (entityId == null || stay.Facility == entityId))
                .OrderByDescending(n => n.When)
                .Select(n =>
                {
                    var words = n.Text.ToLowerInvariant().Split(' ').Select(w => w.Trim('.', ',', ';', ':', '!', '?', '(', ')'));
                    var keywords = _seed.Keywords.Where(k => words.Contains(k)).ToList();
                    var row = ResidentRow(n.Resident);
                    row["ProgressNotePK"] = n.Pk;
                    row["ProgressNoteID"] = n.Id;
                    row["Department"] = n.Department;
                    row["Position"] = n.Position;
                    row["ShowOn24Hr"] = n.ShowOn24Hr;
                    row["ShowOnShift"] = n.ShowOnShift;
                    row["HighRisk"] = keywords.Count > 0;
                    row["LateEntry"] = n.LateEntry;
                    row["ProgressNoteType"] = n.Type;
                    row["CreatedDate"] = n.When;
                    row["CreatedBy"] = n.By;
                    row["SignedBy"] = n.SignedBy;
                    row["NoteText"] = n.Text;
                    row["KeyWords"] = string.Join(",", keywords);
                    return row;
                }).ToList();
        }

        // ---- Residents ----

        public object Residents(int entityId, bool isActive) =>
            MyStays.Where(s => s.Facility == entityId && (!isActive || s.InHouse(Today)))
                .Select(s => s.Resident).Distinct()
                .Select(id =>
                {
                    var row = ResidentRow(id);
                    row["IsActive"] = LatestStay(id).InHouse(Today);
                    return row;
                }).ToList();

        /// <summary>The resident with the latest stay; dates that don't apply are left out.</summary>
        public object Resident(string residentId)
        {
            var stay = LatestStay(residentId);
            if (stay == null) return null;
            var resident = ResidentOf(residentId);
            var physician = _seed.Physicians.Single(p => p.Id == resident.Physician);
            var until = resident.DeceasedDay.HasValue ? Today.AddDays(resident.DeceasedDay.Value) : Today;
            var age = until.Year - resident.Dob.Year - (until < resident.Dob.AddYears(until.Year - resident.Dob.Year) ? 1 : 0);
            var row = ResidentRow(resident, FacilityOf(stay));
            row["Gender"] = resident.Gender;
            row["DOB"] = resident.Dob;
            if (resident.DeceasedDay.HasValue) row["DeceasedDate"] = Today.AddDays(resident.DeceasedDay.Value);
            row["Age"] = age;
            row["AdmissionDate"] = stay.Admit;
            if (stay.Discharge.HasValue) row["DischargeDate"] = stay.Discharge.Value;
            row["LengthOfStay"] = ((stay.Discharge ?? Today).Date - stay.Admit.Date).Days;
            row["Location"] = Location(stay);
            row["Floor"] = stay.Floor;
            row["Unit"] = stay.Unit;
            row["Room"] = stay.Room;
            row["Bed"] = stay.Bed;
            row["PayerCode"] = stay.Payer.Code;
            row["PayerName"] = stay.Payer.Name;
            row["PayerType"] = stay.Payer.Category;
            row["PhysicianName"] = physician.Name;
            row["PhysicianNumber"] = physician.Phone;
            row["IsActive"] = stay.InHouse(Today);
            row["IsExpired"] = resident.DeceasedDay.HasValue;
            return row;
        }

        /// <summary>The releases, newest first, as one HTML string.</summary>
        public string Changelog() => string.Concat(_seed.Changelog.OrderByDescending(r => r.Day).Select(r =>
            $"<h3>Version {r.Version} - {Today.AddDays(r.Day):MMMM d, yyyy}</h3><ul>{string.Concat(r.Items.Select(i => $"<li>{System.Net.WebUtility.HtmlEncode(i)}</li>"))}</ul>"));
    }
}
