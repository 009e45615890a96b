/*
 * Tests the signed-in shell: the dashboard built from seed data for the selected facility, its
 * facility and period pickers, pull to refresh, Retry once the servers return, the tabs, the
 * settings pages and the Validate page. Two helpers read the screen text. LineAfter finds the
 * first line with a given prefix at or after a marker line, and Below finds the line under an
 * exact title while skipping chart lines. Both throw InvalidOperationException from First when no
 * line matches, which fails the test. The dashboard starts on Cedar Grove, and
 * App.SelectedFacility is shared state that the facility picker writes.
 */
using System.Linq;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;
using Xunit;

namespace Quavenor.Tests
{
    public class ShellTests
    {
        /// <summary>The screen line that starts with prefix, after the line that starts with marker.</summary>
        private static string LineAfter(string screen, string marker, string prefix) =>
            screen.Split('\n').SkipWhile(line => !line.StartsWith(marker)).First(line => line.StartsWith(prefix));

        /// <summary>The line after the one that is exactly title (a tile's total under its title).</summary>
        private static string Below(string screen, string title) =>
            screen.Split('\n').SkipWhile(line => line != title).Where(line => !line.StartsWith("[chart]")).Skip(1).First();

        [Fact]
        public void DashboardShowsTheSelectedFacilitysCensusAndLaborFromTheSeedData()
        {
            var screen = AppOnPhone.SignedIn().Show();

            // For example, the lines "Actual", "[chart] ...", "12" give "12" from Below. The chart
            // line is filtered out, Skip(1) drops the title itself, and the next line is the
            // tile's total.
            Assert.Equal("12", Below(screen, "Actual"));
            Assert.Equal("4", Below(screen, "Medicare"));
            Assert.Equal("6", Below(screen, "QMix"));
            Assert.Contains("Medicaid | 4 | 0", screen);
            Assert.Equal("3.77", Below(screen, "HPPD"));
            Assert.Equal("3.6%", Below(screen, "Overtime"));
            Assert.Equal("0%", Below(screen, "Agency"));
            // The "vs Last 7 Days" marker makes LineAfter skip any earlier line that starts with
            // RN, so the labor table's RN row is the one read.
            Assert.StartsWith("RN | 0.73", LineAfter(screen, "vs Last 7 Days", "RN"));
        }

        [Fact]
        public void PickingAFacilityChangesTheDashboardAndTheSelectedFacility()
        {
            var phone = AppOnPhone.SignedIn();
            Assert.Equal("Cedar Grove", App.SelectedFacility);

            phone.Pick("Cedar Grove", "Maple Ridge");

            var screen = phone.Show();
            Assert.Contains("MAPLE RIDGE", screen);
            Assert.Equal("6", Below(screen, "Actual"));
            Assert.Equal("Maple Ridge", App.SelectedFacility);
        }

        [Fact]
        public void PeriodPickAndFilterStripTapChangeTheTrendChart()
        {
            var phone = AppOnPhone.SignedIn();
            var week = LineAfter(phone.Show(), "(Census Trend", "[chart]");

            phone.Pick("Census Trend", "Last 4 W");
            var month = LineAfter(phone.Show(), "(Census Trend", "[chart]");
            phone.Tap("Medicare");
            var medicare = LineAfter(phone.Show(), "(Census Trend", "[chart]");

            // Each chart line is measured by its comma-separated values. The default period has 7,
            // Last 4 W has 4, and tapping Medicare keeps 4 values but changes them.
            Assert.Equal(7, week.Split(',').Length);
            Assert.Equal(4, month.Split(',').Length);
            Assert.NotEqual(month, medicare);
            Assert.Equal(4, medicare.Split(',').Length);
        }

        [Fact]
        public void PullToRefreshReloadsAndStopsRefreshing()
        {
            var phone = AppOnPhone.SignedIn();

            phone.Pull();

            var screen = phone.Show();
            Assert.DoesNotContain("(refreshing)", screen);
            Assert.Equal("12", Below(screen, "Actual"));
        }

        [Fact]
        public void DashboardLoadsOnRetryOnceTheBackendIsBack()
        {
            var phone = AppOnPhone.SignedIn();
            // Stopping the servers and then pulling forces a failed load that shows Retry. The
            // servers restart before Retry is tapped, so the reload succeeds and the seed totals
            // return.
            AppOnPhone.StopServers();
            phone.Pull();
            var down = phone.Show();
            AppOnPhone.RestartServers();

            phone.Tap("Retry");

            Assert.Contains("[Retry]", down);
            Assert.Equal("12", Below(phone.Show(), "Actual"));
        }

        [Fact]
        public void UserWithoutCensusOrPayrollSeesNoDashboard()
        {
            var screen = AppOnPhone.SignedIn(AppOnPhone.Clinician).Show();

            // The clinician lacks the modules the dashboard needs, so the dashboard must say so
            // and must not leave the busy indicator running.
            Assert.Contains("No Dashboard", screen);
            Assert.DoesNotContain("DAILY CENSUS", screen);
            Assert.DoesNotContain("(busy)", screen);
        }

        [Fact]
        public void TabsShowTheirViews()
        {
            var phone = AppOnPhone.SignedIn();

            phone.Tap("Reports");
            Assert.Contains("Census", phone.Show());
            phone.Tap("Apps");
            Assert.Contains("RESIDENT LOOKUP", phone.Show());
            phone.Tap("Alerts");
            Assert.Contains("Coming Soon", phone.Show());
        }

        [Fact]
        public void WhatsNewShowsTheChangelog()
        {
            var phone = AppOnPhone.SignedIn();

            phone.Tap("Settings");
            phone.Tap("What's New");

            var screen = phone.Show();
            Assert.StartsWith("== What's New ==", screen);
            Assert.Contains("Version 2.3.0", screen);
            Assert.Contains("Abnormal vitals: filter by vital type", screen);
        }

        [Fact]
        public void SignOutAsksFirstAndOnlyYesSignsOut()
        {
            var phone = AppOnPhone.SignedIn();
            phone.Tap("Settings");

            phone.Tap("Sign Out");
            // Answering NO keeps the tabs; only the later YES returns to SignIn.
            phone.Answer("NO");
            Assert.StartsWith("== Tabs ==", phone.Show());

            phone.Tap("Sign Out");
            phone.Answer("YES");
            Assert.StartsWith("== SignIn ==", phone.Show());
        }

        [Fact]
        public void ValidateShowsTheTenantAndTheMobilePermissions()
        {
            var phone = AppOnPhone.SignedIn();
            // Validate is reached by resolving INavigationService from the app's Prism container
            // and navigating by page name inside phone.Run. The Validate button is then tapped.
            phone.Run(() => ((App)Application.Current).Container.Resolve<INavigationService>().NavigateAsync("Validate"));

            phone.Tap("Validate");

            var screen = phone.Show();
            Assert.Contains("Validate: Heartland Care Group", screen);
            Assert.Contains("Census | Census | /census", screen);
            Assert.Contains("Clinical | Clinical | /clinical", screen);
        }
    }
}
