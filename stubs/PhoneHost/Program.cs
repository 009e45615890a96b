// The phone stand-in's start: the app's screen on standard output, one touch a line on standard input
// (tap TEXT, type FIELD TEXT, pick PICKER ITEM, pull, back, answer BUTTON, show, quit).
using System;
using Quavenor;

namespace PhoneHost
{
    public static class Program
    {
        public static void Main()
        {
            var phone = new Phone();
            // A screen the app leaves by itself while it starts (Sign In, when a fingerprint
            // signs in at once) prints before the one it opens.
            Action<string> left = Console.Write;
            phone.Leaving += left;
            phone.Start(() => new App(new PhoneInitializer()));
            phone.Leaving -= left;
            Console.Write(phone.Show());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    if (Run(phone, line.Trim())) Console.Write(phone.Show());
                }
                catch (Exception e)
                {
                    Console.WriteLine($"[phone] {e.Message}");
                }
            }
        }

        private static bool Run(Phone phone, string line)
        {
            var command = line.Split(' ', 2);
            var rest = command.Length > 1 ? command[1] : "";
            switch (command[0])
            {
                case "": return false;
                case "show": return true;
                case "tap": phone.Tap(rest); return true;
                case "pull": phone.Pull(); return true;
                case "back": phone.Back(); return true;
                case "answer": phone.Answer(rest); return true;
                case "type": phone.Type(Arguments(rest).Item1, Arguments(rest).Item2); return true;
                case "pick": phone.Pick(Arguments(rest).Item1, Arguments(rest).Item2); return true;
                default: Console.WriteLine($"[phone] unknown touch '{command[0]}'"); return false;
            }
        }

        /// <summary>Two arguments: the first may be quoted when it holds spaces.</summary>
        private static (string, string) Arguments(string text)
        {
            if (text.StartsWith("\""))
            {
                var end = text.IndexOf('"', 1);
                return (text.Substring(1, end - 1), text.Substring(end + 1).Trim());
            }
            var parts = text.Split(' ', 2);
            return (parts[0], parts.Length > 1 ? parts[1] : "");
        }
    }

    /// <summary>The platform's own registrations: none are needed off a device.</summary>
    public class PhoneInitializer : Prism.IPlatformInitializer
    {
        public void RegisterTypes(Prism.Ioc.IContainerRegistry containerRegistry) { }
    }
}
