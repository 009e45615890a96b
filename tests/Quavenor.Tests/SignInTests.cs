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
            Environment.SetEnvironmentVariable("OAUTH_AUTHORITY", "https://127.0.0.1:9/organizations");
            var phone = AppOnPhone.Start();

            phone.Tap("Sign in with Microsoft");

            var screen = phone.Show();
            Assert.StartsWith("== SignIn ==", screen);
            Assert.DoesNotContain("(busy)", screen);
        }
    }
}
