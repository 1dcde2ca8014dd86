// Stand-in for the phone's isolated storage settings: Save writes them to a file beside the program,
// which a new process reads back; nothing is written before Save.
using System.Collections.Generic;
using System.Text.Json;

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// The settings loaded at first use stay for the whole process, and Save alone writes them;
    /// values read back from the file are JsonElement objects, not the types stored, unlike the
    /// phone's settings.
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        private static readonly string FilePath = Path.Combine(AppContext.BaseDirectory, "ApplicationSettings.json");
        private static IsolatedStorageSettings applicationSettings;
        private readonly Dictionary<string, object> values;

        private IsolatedStorageSettings(Dictionary<string, object> values)
        {
            this.values = values;
        }

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                return applicationSettings ?? (applicationSettings = new IsolatedStorageSettings(File.Exists(FilePath)
                    ? JsonSerializer.Deserialize<Dictionary<string, object>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, object>()));
            }
        }

        public object this[string key]
        {
            get { return this.values[key]; }
            set { this.values[key] = value; }
        }

        public bool Contains(string key)
        {
            return this.values.ContainsKey(key);
        }

        public void Add(string key, object value)
        {
            this.values.Add(key, value);
        }

        public void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(this.values));
        }
    }
}
