/*
 * Tests the Clinical and Staffing reports. This covers Daily Labor's summary and per-category
 * drill-down, critical labs, abnormal vitals with their window, facility and vital-type filters,
 * and the split lists of O2 Sats and Temps. Most checks compare the Plain text of a screen with
 * exact runs of lines, so the order of labels, values and sections is part of what is tested. One
 * test reads the Daily Labor view model straight from the current page of the navigation stack.
 * Another stops the servers and expects each report to show only its title and Retry.
 */
using Quavenor.ViewModels.Reports;
using Xamarin.Forms;
using Xunit;

namespace Quavenor.Tests
{
    public class ClinicalAndStaffingReportTests
    {
        [Fact]
        public void DailyLaborLoadsOnFirstOpenWithGroupsCategoriesAndEmployees()
        {
            var phone = AppOnPhone.Open("Reports", "Staffing", "DAILY LABOR");
            var screen = AppOnPhone.Plain(phone.Show());
            // On first open, the summary tiles and the NURSING group total must already be
            // present, without any pull or filter.
            Assert.Contains("HPPD\n5.41\nOvertime\n5.9%\nAgency\n0%", screen);
            Assert.Contains("NURSING\n[3.78]", screen);

            // Tapping the RN category expands it into an employee table with OT and TOTAL columns,
            // whose first row is John Hale.
            phone.Tap("RN");

            Assert.Contains("RN\n[0.73]\n\nEMPLOYEE\nOT\nTOTAL\nJohn Hale\n8", AppOnPhone.Plain(phone.Show()));
        }

        [Fact]
        public void CriticalLabsListTheFacilitysOrders()
        {
            var screen = AppOnPhone.Open("Reports", "Clinical", "CRITICAL LABS").Show();

            Assert.Contains("7 Days\nBaker, Alice", screen);
            Assert.Contains("Carter, Dennis", screen);
        }

        [Fact]
        public void VitalTypesChosenInMultiSelectNarrowAbnormalVitals()
        {
            var phone = AppOnPhone.Open("Reports", "Clinical", "ABNORMAL VITALS");
            Assert.Contains("Irwin, Bernard", phone.Show());

            phone.Tap(AppOnPhone.FilterIcon);
            // In the filter form, tapping All and then Temperature must leave Temperature alone.
            // The form shows this under Vital Type before APPLY is tapped.
            phone.Tap("\uF417");
            phone.Tap("All");
            phone.Tap("Temperature");
            phone.Tap("\uF12C");
            Assert.Contains("Vital Type\n\nTemperature", AppOnPhone.Plain(phone.Show()));
            phone.Tap("APPLY");

            var screen = AppOnPhone.Plain(phone.Show());
            Assert.Contains("Baker, Alice", screen);
            Assert.DoesNotContain("Irwin, Bernard", screen);
        }

        [Fact]
        public void O2SatsSplitResidentsNotTakenFromThoseWithAChange()
        {
            var screen = AppOnPhone.Plain(AppOnPhone.Open("Reports", "Clinical", "O2 SATS").Show());

            // The expected order is residents not taken, each listed with 0, followed by the
            // heading for a change of more than 1% and its residents with their values.
            Assert.Contains("yesterday\n\nEllis, James\n0\nJensen, Edith\n0\nResidents with greater than 1% Sat Change\n\nBaker, Alice\n95", screen);
        }

        [Fact]
        public void TempsSplitResidentsWithoutATempFromThoseRunningHigh()
        {
            var screen = AppOnPhone.Plain(AppOnPhone.Open("Reports", "Clinical", "TEMPS").Show());

            // Residents without a temperature come first, followed by the heading for temps at or
            // over 99 and the residents under it.
            Assert.Contains("26 hours\n\nCarter, Dennis\nKeller, Harold\nSutton, Louis\nResidents with temps at or over 99\n\nBaker, Alice", screen);
        }

        [Fact]
        public void DailyLaborOfAnotherFacilityRestsOnThatFacilitysCategoriesOnly()
        {
            var phone = AppOnPhone.Open("Reports", "Staffing", "DAILY LABOR");

            AppOnPhone.Filter(phone, "Maple Ridge", null);

            ReportDailyLaborViewModel report = null;
            // The casts expect the main page to be a NavigationPage whose current page is bound to
            // a ReportDailyLaborViewModel; any other type throws InvalidCastException.
            phone.Run(() => report = (ReportDailyLaborViewModel)((NavigationPage)Application.Current.MainPage).CurrentPage.BindingContext);
            // NotEmpty is needed because Assert.All passes on an empty list. Together the two
            // asserts require at least one category, and every category must have EntityId 102.
            Assert.NotEmpty(report.LaborByCategorySelectedList);
            Assert.All(report.LaborByCategorySelectedList, category => Assert.Equal(102, category.EntityId));
        }

        [Fact]
        public void ReportsShowOnlyTheirRetryWhenTheBackendIsDown()
        {
            var phone = AppOnPhone.Open("Reports", "Clinical");
            AppOnPhone.StopServers();

            phone.Tap("CRITICAL LABS");
            var labs = AppOnPhone.Plain(phone.Show());
            phone.Back();
            phone.Tap("ABNORMAL VITALS");
            var vitals = AppOnPhone.Plain(phone.Show());
            // The first Back returns to the Clinical list, and the second leaves it for the
            // Reports list so Staffing can be tapped.
            phone.Back();
            phone.Back();
            phone.Tap("Staffing");
            phone.Tap("DAILY LABOR");

            Assert.Equal("== Critical Labs ==\n[]\n\nNo Critical Labs\n[Retry]\n", labs);
            Assert.Equal("== Abnormal Vitals ==\n[]\n\nNo Abnormal Vitals\n[Retry]\n", vitals);
            Assert.Equal("== Daily Labor ==\n[]\n\nNo Daily Labor\n[Retry]\n", AppOnPhone.Plain(phone.Show()));
        }

        [Fact]
        public void AbnormalVitalsOf24HoursAreOfTheLast24Hours()
        {
            var phone = AppOnPhone.Open("Reports", "Clinical", "ABNORMAL VITALS");
            var day = phone.Show();

            var threeDays = AppOnPhone.Filter(phone, null, "3 Days");

            // Keller, Harold must be absent from the default view and appear once the range is 3
            // Days.
            Assert.DoesNotContain("Keller, Harold", day);
            Assert.Contains("Keller, Harold", threeDays);
        }

        [Fact]
        public void AbnormalVitalsOfAFacilityWithoutReadingsShowNone()
        {
            var phone = AppOnPhone.Open("Reports", "Clinical", "ABNORMAL VITALS");

            var screen = AppOnPhone.Filter(phone, "Willow Creek", null);

            // Besides showing the empty message, the screen must have no busy indicator left and
            // no row from the previous facility.
            Assert.DoesNotContain("(busy)", screen);
            Assert.DoesNotContain("Irwin, Bernard", screen);
            Assert.Contains("No Abnormal Vitals", screen);
        }

        [Fact]
        public void O2SatsRefreshAfterAResidentsDetail()
        {
            var phone = AppOnPhone.Open("Reports", "Clinical", "O2 SATS");
            phone.Tap("Ellis, James");
            phone.Back();

            // A pull after returning from a resident's detail must end with the refreshing marker
            // gone and the list still filled.
            phone.Pull();

            var screen = phone.Show();
            Assert.DoesNotContain("(refreshing)", screen);
            Assert.Contains("Ellis, James", screen);
        }
    }
}
