/*
 * Tests the Census reports under the Reports tab: which modules each user sees, the list of census
 * reports, each report's rows under its facility and date filters, and the Retry screen each
 * report shows once the servers stop. AppOnPhone.Filter takes a facility and a range, either of
 * which may be null, and its result is read as the screen text after filtering.
 * App.SelectedFacility is checked to show that a facility chosen in a report's filter becomes the
 * app-wide facility.
 */
using Xunit;

namespace Quavenor.Tests
{
    public class CensusReportTests
    {
        /// <summary>
        /// The label tapped in ClosingTheFilterChangesNothing to leave the filter without applying
        /// it.
        /// </summary>
        private const string CloseFilter = "\uF156";

        /// <summary>
        /// There are two rows. The manager must see Staffing and not the "No Modules" message; the
        /// clinician must see Clinical and not Census.
        /// </summary>
        [Theory]
        [InlineData(AppOnPhone.Manager, "Staffing", "No Modules")]
        [InlineData(AppOnPhone.Clinician, "Clinical", "Census")]
        public void ReportsTabShowsOnlyTheUsersModules(string user, string shown, string hidden)
        {
            var phone = AppOnPhone.SignedIn(user);

            phone.Tap("Reports");

            var screen = phone.Show();
            Assert.Contains(shown, screen);
            Assert.DoesNotContain(hidden, screen);
        }

        [Fact]
        public void CensusModuleListsItsReports()
        {
            var phone = AppOnPhone.Open("Reports", "Census");

            var screen = phone.Show();
            Assert.StartsWith("== Census Reports ==", screen);
            Assert.Contains("HOSPITAL TRANSFERS", screen);
            Assert.Contains("DISCHARGES", screen);
        }

        [Fact]
        public void DailyCensusShowsTheRingsAndTheResidentsOfAPayer()
        {
            var phone = AppOnPhone.Open("Reports", "Census", "DAILY CENSUS");
            Assert.Contains("[chart] Actual 50%", phone.Show());

            // The Medicare residents are expected in alphabetical order, with the next payer
            // label, Medicaid, directly after the last of them. This means no other resident may
            // sit under Medicare.
            phone.Tap("Medicare");

            var screen = phone.Show();
            Assert.Contains("Dawson, Gloria\nKeller, Harold\nLawson, Kathleen\nRussell, Irene\nMedicaid", screen);
        }

        [Fact]
        public void AdmissionsFollowTheFiltersFacilityAndDateRange()
        {
            var phone = AppOnPhone.Open("Reports", "Census", "ADMISSIONS");
            Assert.Contains("Sutton, Louis\nNew Admission", phone.Show());

            // Both filters act on the same open report. The first names only the range; the second
            // names the facility and the range.
            var yesterday = AppOnPhone.Filter(phone, null, "Yesterday");
            var mapleRidgeToday = AppOnPhone.Filter(phone, "Maple Ridge", "Today");

            Assert.Contains("Lawson, Kathleen\nReadmission\nMedicare A", yesterday);
            Assert.DoesNotContain("Sutton, Louis", yesterday);
            Assert.Contains("Baker, Alice\nReadmission", mapleRidgeToday);
            Assert.Equal("Maple Ridge", App.SelectedFacility);
        }

        [Fact]
        public void DischargesShowWhereTheResidentWent()
        {
            var phone = AppOnPhone.Open("Reports", "Census", "DISCHARGES");

            var screen = AppOnPhone.Filter(phone, null, "Yesterday");

            Assert.Contains("Turner, Olive", screen);
            Assert.Contains("Mercy General Hospital", screen);
        }

        [Fact]
        public void HospitalTransfersFollowTheFilter()
        {
            var phone = AppOnPhone.Open("Reports", "Census", "HOSPITAL TRANSFERS");
            // This is the report's default view before any filter, and it must already hold both
            // Turner, Olive and Dawson, Gloria.
            var threeDays = phone.Show();

            var mapleRidge = AppOnPhone.Filter(phone, "Maple Ridge", "7 Days");

            Assert.Contains("Turner, Olive", threeDays);
            Assert.Contains("Dawson, Gloria", threeDays);
            Assert.Contains("Pierce, Clara", mapleRidge);
            Assert.Contains("St. Luke's Hospital", mapleRidge);
            Assert.DoesNotContain("Turner, Olive", mapleRidge);

            // No transfer of Maple Ridge in the last 24 hours, and mostly none at all: the rows of 7 Days go.
            Assert.DoesNotContain("Pierce, Clara", AppOnPhone.Filter(phone, null, "24 Hours"));
        }

        [Fact]
        public void EachCensusReportShowsOnlyItsRetryWhenTheBackendIsDown()
        {
            var phone = AppOnPhone.Open("Reports", "Census");
            AppOnPhone.StopServers();

            // The servers stop while the module list is shown, and Back after each report returns
            // to that list so the next label can be tapped. Each screen must match exactly: the
            // title, an empty [] line, then the "No" message with Retry.
            foreach (var (report, title) in new[] { ("DAILY CENSUS", "Daily Census"), ("ADMISSIONS", "Admissions"), ("DISCHARGES", "Discharges"), ("HOSPITAL TRANSFERS", "Hospital Transfers") })
            {
                phone.Tap(report);
                Assert.Equal($"== {title} ==\n[]\n\nNo {title}\n[Retry]\n", AppOnPhone.Plain(phone.Show()));
                phone.Back();
            }
        }

        [Fact]
        public void DailyCensusOfAFacilityWithoutResidentsThenOfAnother()
        {
            var phone = AppOnPhone.Open("Reports", "Census", "DAILY CENSUS");

            var willowCreek = AppOnPhone.Filter(phone, "Willow Creek", "Today");
            phone.Tap(AppOnPhone.FilterIcon);
            // Pick takes the value shown now, Willow Creek from the first filter, and the value to
            // choose. Switching back to Cedar Grove must bring the rings back after the empty
            // Willow Creek result.
            phone.Pick("Willow Creek", "Cedar Grove");
            phone.Tap("APPLY");

            Assert.Contains("No Daily Census\n[Retry]", willowCreek);
            Assert.Contains("[chart] Actual 50%", phone.Show());
        }

        [Fact]
        public void ClosingTheFilterChangesNothing()
        {
            var phone = AppOnPhone.Open("Reports", "Census", "ADMISSIONS");
            var before = phone.Show();

            phone.Tap(AppOnPhone.FilterIcon);
            phone.Tap("Yesterday");
            // Yesterday is chosen, but the filter is closed instead of applied. The screen must
            // therefore equal the one read before the filter was opened.
            phone.Tap(CloseFilter);

            Assert.Equal(before, phone.Show());
        }
    }
}
