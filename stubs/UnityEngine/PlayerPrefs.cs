// Stand-in for Unity's PlayerPrefs (kept in a JSON file, so settings survive a restart), SystemInfo,
// Screen and SleepTimeout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string s_Path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dm", "PlayerPrefs.json");
        static Dictionary<string, string> s_Values;

        // The file that holds the settings; the start and the tests choose it.
        public static string path
        {
            get { return s_Path; }
            set { lock (typeof(PlayerPrefs)) { s_Path = value; s_Values = null; } }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null)
                    s_Values = File.Exists(s_Path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(s_Path)) : new Dictionary<string, string>();
                return s_Values;
            }
        }

        /// <summary>
        /// Writes the file on every change here; Unity keeps changes in memory until Save or a
        /// normal quit.
        /// </summary>
        static void Set(string key, string value) { lock (typeof(PlayerPrefs)) { Values[key] = value; Save(); } }
        static string Get(string key) { lock (typeof(PlayerPrefs)) return Values.TryGetValue(key, out var v) ? v : null; }

        public static bool HasKey(string key) { return Get(key) != null; }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }
        public static int GetInt(string key, int defaultValue = 0) { return int.TryParse(Get(key), out var v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }

        public static void Save()
        {
            lock (typeof(PlayerPrefs))
            {
                var dir = Path.GetDirectoryName(Path.GetFullPath(s_Path));
                Directory.CreateDirectory(dir);
                File.WriteAllText(s_Path, JsonSerializer.Serialize(Values));
            }
        }
    }

    public static class SystemInfo
    {
        static string s_Id;

        // A hash of /etc/machine-id (or of the host name), the same on every run on one machine.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id == null)
                {
                    string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
                    if (seed.Length == 0) seed = Environment.MachineName;
                    s_Id = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(seed))).ToLowerInvariant();
                }
                return s_Id;
            }
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 here; Unity reports the real screen or window size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
