using System;
using System.Threading.Tasks;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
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
            var device = CrossFingerprint.Current;
            CrossFingerprint.Current = new Sensor();
            try
            {
                var phone = AppOnPhone.Start();

                Assert.StartsWith("== Tabs ==", phone.Show());
            }
            finally
            {
                CrossFingerprint.Current = device;
            }
        }

        private class Sensor : IFingerprint
        {
            public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) => Task.FromResult(true);

            public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig) =>
                Task.FromResult(new FingerprintAuthenticationResult { Authenticated = true });
        }
    }
}
