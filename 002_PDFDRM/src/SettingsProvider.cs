using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Aap.Security;
using Newtonsoft.Json;

namespace SettingsProvider
{
    /// <summary>
    /// Key/value settings kept in one file. Each value keeps its type, so it reads back as it was
    /// saved (an int as an int, a bool as a bool). Values saved with encrypt are stored through
    /// Aap.Security.encryption and decrypted on reading.
    /// </summary>
    public class Settings
    {
        private class Entry
        {
            public string Type { get; set; }
            public string Value { get; set; }
            public bool Encrypted { get; set; }
        }

        private readonly string file;
        private Dictionary<string, Entry> values = new Dictionary<string, Entry>();

        public Settings(string file)
        {
            this.file = file;
            if (File.Exists(file))
                values = JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(file)) ?? values;
        }

        /// <summary>Returns the stored value, else defaultValue; with saveDefault a missing key keeps the default.</summary>
        public object GetSetting(string key, object defaultValue, bool encrypt = false, bool saveDefault = false)
        {
            if (!values.TryGetValue(key, out var entry))
            {
                if (saveDefault)
                    SaveSetting(key, defaultValue, encrypt);
                return defaultValue;
            }
            var text = entry.Encrypted ? new encryption().DecryptString(entry.Value) : entry.Value;
            var type = Type.GetType(entry.Type) ?? typeof(string);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        public void SaveSetting(string key, object value, bool encrypt = false)
        {
            var text = value is double number ? number.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
            values[key] = new Entry
            {
                Type = (value ?? "").GetType().FullName,
                Value = encrypt ? new encryption().EncryptString(text) : text,
                Encrypted = encrypt
            };
        }

        public void SaveToDisk()
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(file));
            Directory.CreateDirectory(folder);
            File.WriteAllText(file, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }
}
