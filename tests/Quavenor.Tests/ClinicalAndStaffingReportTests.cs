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
            Assert.Contains("HPPD\n5.41\nOvertime\n5.9%\nAgency\n0%", screen);
            Assert.Contains("NURSING\n[3.78]", screen);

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

            phone.Tap("\uF236");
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

            Assert.Contains("yesterday\n\nEllis, James\n0\nJensen, Edith\n0\nResidents with greater than 1% Sat Change\n\nBaker, Alice\n95", screen);
        }

        [Fact]
        public void TempsSplitResidentsWithoutATempFromThoseRunningHigh()
        {
            var screen = AppOnPhone.Plain(AppOnPhone.Open("Reports", "Clinical", "TEMPS").Show());

            Assert.Contains("26 hours\n\nCarter, Dennis\nKeller, Harold\nSutton, Louis\nResidents with temps at or over 99\n\nBaker, Alice", screen);
        }
    }
}
