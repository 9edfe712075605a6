// Stand-in for Microsoft.Maui.Storage.Preferences, the phone's key/value store (Microsoft.Maui.Essentials'
// Preferences throws off-device). Each sharedName's values are kept in a JSON file under Folder, so they
// survive a restart; tests point Folder at a folder of their own.
using System.Globalization;
using System.Text.Json;

namespace Microsoft.Maui.Storage
{
    public static class Preferences
    {
        public static string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Euchre");

        public static T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            return Load(sharedName).TryGetValue(key, out string v) ? (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void Set<T>(string key, T value, string sharedName = null)
        {
            var values = Load(sharedName);
            values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
            Directory.CreateDirectory(Folder);
            File.WriteAllText(FileOf(sharedName), JsonSerializer.Serialize(values));
        }

        private static string FileOf(string sharedName)
        {
            return Path.Combine(Folder, (sharedName ?? "default") + ".json");
        }

        private static Dictionary<string, string> Load(string sharedName)
        {
            string file = FileOf(sharedName);
            return File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
        }
    }
}
