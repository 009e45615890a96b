using System;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace Quavenor
{
    /// <summary>
    /// Settings from the embedded appsettings.json. An environment variable of the same name
    /// overrides a value; a key found in neither throws.
    /// </summary>
    public class AppSettingsManager
    {
        private static AppSettingsManager _settings;
        private readonly JObject _values;

        private AppSettingsManager()
        {
            using (var stream = typeof(AppSettingsManager).GetTypeInfo().Assembly.GetManifestResourceStream("Quavenor.appsettings.json"))
            using (var reader = new StreamReader(stream))
                _values = JObject.Parse(reader.ReadToEnd());
        }

        public static AppSettingsManager Settings => _settings ?? (_settings = new AppSettingsManager());

        public string this[string key] =>
            Environment.GetEnvironmentVariable(key)
            ?? _values.Value<string>(key)
            ?? throw new InvalidOperationException($"No setting '{key}'");
    }
}
