// Stand-in for Microsoft.AppCenter Analytics and Crashes (not served): the App Center service can't be
// had, so each event and error is written to the phone's log (standard error).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) =>
            Console.Error.WriteLine($"[AppCenter] event {name}{Format(properties)}");

        internal static string Format(IDictionary<string, string> properties) =>
            properties == null ? "" : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class ErrorAttachmentLog { }

    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments) =>
            Console.Error.WriteLine($"[AppCenter] error {exception.GetType().Name}: {exception.Message}{Analytics.Analytics.Format(properties)}");
    }
}
