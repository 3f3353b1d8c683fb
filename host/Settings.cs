// Host settings (settings.json beside the program, or the file named on the command line): where the
// servers are (this machine by default), the phone's language and account, and the data paths.
using System.IO;
using System.Text.Json;

namespace Host
{
    public class Settings
    {
        public string serverHost { get; set; } = "localhost";
        public int centrePort { get; set; } = 18888;
        public string systemLanguage { get; set; } = "English";
        public int accountType { get; set; } = 2;
        public int loadPlatform { get; set; } = 2;
        public string accountId { get; set; } = "g-player-1";
        public string accountName { get; set; } = "Player One";
        public string persistentDataPath { get; set; } = "run/data";
        public string resourcesPath { get; set; } = "";
        public string streamingAssetsPath { get; set; } = "";
        public string logUrl { get; set; } = "";
        public int frameMillis { get; set; } = 33;

        public static Settings Load(string file)
        {
            if (!File.Exists(file)) return new Settings();
            return JsonSerializer.Deserialize<Settings>(File.ReadAllText(file));
        }
    }
}
