using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using PhoneHost;
using Quavenor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Quavenor.Tests
{
    /// <summary>
    /// The real App, started on the phone stand-in as the platform starts it, pointed at the backend
    /// and sign-in stand-ins (one process per signed-in user, started on first use).
    /// </summary>
    public static class AppOnPhone
    {
        public const string Manager = "manager@heartlandcare.example";
        public const string Clinician = "clinician@heartlandcare.example";
        public const string Clerk = "clerk@heartlandcare.example";
        public const string OtherClient = "director@lakeside.example";

        private static readonly string Stubs = FindStubs();
        private static readonly Dictionary<string, (Process Process, int Api, int SignIn)> Servers = new Dictionary<string, (Process, int, int)>();

        [DllImport("libc", SetLastError = true)]
        private static extern int setenv(string name, string value, int overwrite);

        static AppOnPhone()
        {
            // The sign-in stand-in's certificate is trusted the way the start script trusts it: the
            // TLS library reads the native environment, the browser stand-in the managed one.
            var certificate = Path.Combine(Stubs, "Api", "loopback.pem");
            setenv("SSL_CERT_FILE", certificate, 1);
            Environment.SetEnvironmentVariable("SSL_CERT_FILE", certificate);
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Stubs, "browser") + ":" + Environment.GetEnvironmentVariable("PATH"));
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                foreach (var server in Servers.Values.Where(server => !server.Process.HasExited)) server.Process.Kill();
            };
        }

        private static string FindStubs()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Quavenor.sln"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, "stubs");
        }

        /// <summary>Starts the app with the stand-ins answering for the user the sign-in page signs in.</summary>
        public static Phone Start(string user = Manager)
        {
            if (!Servers.TryGetValue(user, out var server))
                server = Launch(user, FreePort(), FreePort());
            else if (server.Process.HasExited)
                server = Launch(user, server.Api, server.SignIn);
            Environment.SetEnvironmentVariable("API_BASE_ADDRESS", $"http://127.0.0.1:{server.Api}/");
            Environment.SetEnvironmentVariable("OAUTH_AUTHORITY", $"https://127.0.0.1:{server.SignIn}/organizations");
            var phone = new Phone();
            phone.Start(() => new App(new PhoneInitializer()));
            return phone;
        }

        /// <summary>Stops the user's stand-ins, as a network that goes down under the app.</summary>
        public static void StopServers(string user = Manager)
        {
            Servers[user].Process.Kill();
            Servers[user].Process.WaitForExit();
        }

        /// <summary>Starts the user's stand-ins again on their ports, as the network comes back.</summary>
        public static void RestartServers(string user = Manager) => Launch(user, Servers[user].Api, Servers[user].SignIn);

        private static (Process Process, int Api, int SignIn) Launch(string user, int api, int signIn)
        {
            var info = new ProcessStartInfo("dotnet")
            {
                ArgumentList = { Path.Combine(Path.GetDirectoryName(typeof(AppOnPhone).Assembly.Location).Replace("tests/Quavenor.Tests", "stubs/Api"), "Api.dll"),
                    "--urls", $"http://127.0.0.1:{api};https://127.0.0.1:{signIn}" },
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            info.Environment["SIGNIN_USER"] = user;
            info.Environment["Kestrel__Certificates__Default__Path"] = Path.Combine(Stubs, "Api", "loopback.pem");
            info.Environment["Kestrel__Certificates__Default__KeyPath"] = Path.Combine(Stubs, "Api", "loopback-key.pem");
            var process = Process.Start(info);
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            var server = Servers[user] = (process, api, signIn);
            WaitFor(api);
            return server;
        }

        /// <summary>Starts the app and signs in with Microsoft as the user.</summary>
        public static Phone SignedIn(string user = Manager)
        {
            var phone = Start(user);
            phone.Tap("Sign in with Microsoft");
            return phone;
        }

        /// <summary>Signs in as the manager, then taps through the screens, e.g. "Reports", "Census", "ADMISSIONS".</summary>
        public static Phone Open(params string[] taps)
        {
            var phone = SignedIn();
            foreach (var tap in taps) phone.Tap(tap);
            return phone;
        }

        /// <summary>The Filter icon of a report's or lookup's toolbar.</summary>
        public const string FilterIcon = "\uF236";

        /// <summary>Opens the Filter on the screen, picks the facility and taps the range where given, and applies them.</summary>
        public static string Filter(Phone phone, string facility, string range)
        {
            phone.Tap(FilterIcon);
            if (facility != null) phone.Pick("Cedar Grove", facility);
            if (range != null) phone.Tap(range);
            phone.Tap("APPLY");
            return phone.Show();
        }

        /// <summary>The screen with icon-font glyphs (private-use characters) left out.</summary>
        public static string Plain(string screen) =>
            new string(screen.Where(c => c < '\uE000' || c > '\uF8FF').ToArray());

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void WaitFor(int port)
        {
            for (var i = 0; i < 200; i++)
            {
                try
                {
                    using var client = new TcpClient("127.0.0.1", port);
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException($"The stand-in did not start on port {port}");
        }
    }
}
