/*
 * Tests the sign-in screen: its starting state, a failed sign-in, users with and without mobile
 * access, and the fingerprint paths where there is no sensor, one that accepts and one that
 * refuses. The OAUTH_AUTHORITY and FINGERPRINT environment variables are set before the phone
 * acts. StartWithSensor clears FINGERPRINT in a finally block so later tests start without it.
 * App.Username is checked to hold the signed-in user and to be cleared after Sign Out.
 */
using System;
using Xunit;

namespace Quavenor.Tests
{
    public class SignInTests
    {
        [Fact]
        public void AppOpensOnSignIn()
        {
            var phone = AppOnPhone.Start();

            Assert.Contains("[Sign in with Microsoft]", phone.Show());
        }

        [Fact]
        public void FailedSignInStaysOnSignInWithoutBusyIndicator()
        {
            var phone = AppOnPhone.Start();
            // The authority is set after Start and before the tap, so the failure is met by the
            // sign-in attempt itself. The screen must stay on SignIn with no busy indicator left.
            Environment.SetEnvironmentVariable("OAUTH_AUTHORITY", "no sign-in service");

            phone.Tap("Sign in with Microsoft");

            var screen = phone.Show();
            Assert.StartsWith("== SignIn ==", screen);
            Assert.DoesNotContain("(busy)", screen);
        }

        [Fact]
        public void SignInWithMobileAccessOpensTabsOnTheDashboard()
        {
            var phone = AppOnPhone.SignedIn(AppOnPhone.Manager);

            var screen = phone.Show();
            Assert.StartsWith("== Tabs ==", screen);
            Assert.Contains("DAILY CENSUS", screen);
            Assert.Equal(AppOnPhone.Manager, App.Username);
        }

        [Theory]
        [InlineData(AppOnPhone.Clerk)]
        [InlineData(AppOnPhone.OtherClient)]
        public void SignInWithoutMobileAccessShowsNoAccessWhoseSignOutReturnsToSignIn(string user)
        {
            var phone = AppOnPhone.SignedIn(user);
            Assert.Contains("Access Denied", phone.Show());

            phone.Tap("Sign Out");

            Assert.StartsWith("== SignIn ==", phone.Show());
            Assert.Null(App.Username);
        }

        [Fact]
        public void FingerprintWithoutSensorShowsTheBiometricsAlert()
        {
            var phone = AppOnPhone.Start();

            phone.Tap("\uF237");
            phone.Answer("OK");

            Assert.StartsWith("== SignIn ==", phone.Show());
        }

        [Fact]
        public void FingerprintThatAcceptsSignsInAtOnce()
        {
            var screen = StartWithSensor("accept");

            Assert.StartsWith("== Tabs ==", screen);
        }

        [Fact]
        public void FingerprintThatRefusesStaysOnSignInWithoutBusyIndicator()
        {
            var screen = StartWithSensor("refuse");

            Assert.StartsWith("== SignIn ==", screen);
            Assert.DoesNotContain("(busy)", screen);
        }

        private static string StartWithSensor(string sensor)
        {
            // FINGERPRINT is set before Start because the accept case expects Tabs straight from
            // startup. Setting it to null in the finally block removes the variable even if Start
            // or Show throws.
            Environment.SetEnvironmentVariable("FINGERPRINT", sensor);
            try
            {
                return AppOnPhone.Start().Show();
            }
            finally
            {
                Environment.SetEnvironmentVariable("FINGERPRINT", null);
            }
        }
    }
}
