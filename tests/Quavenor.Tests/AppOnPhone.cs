using System;
using PhoneHost;
using Quavenor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quavenor.Tests
{
    /// <summary>The real App, started on the phone stand-in as the platform starts it.</summary>
    public static class AppOnPhone
    {
        public static Phone Start()
        {
            var phone = new Phone();
            phone.Start(() => new App(new PhoneInitializer()));
            return phone;
        }
    }
}
