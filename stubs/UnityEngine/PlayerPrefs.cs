// Stand-in for the Unity engine's PlayerPrefs: ints, floats and strings by key, kept in a JSON file so that what one
// run saves the next run reads. The file is $UNITY_PLAYERPREFS_FILE, or ~/.unity_playerprefs.json when that is unset.
// Every change is written at once (the game never calls Save).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int> ();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float> ();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string> ();
        }

        static Store s_store;
        static string s_path;

        static Store store
        {
            get
            {
                if (s_store == null) {
                    s_path = Environment.GetEnvironmentVariable ("UNITY_PLAYERPREFS_FILE");
                    if (string.IsNullOrEmpty (s_path))
                        s_path = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.UserProfile), ".unity_playerprefs.json");
                    s_store = File.Exists (s_path) ? JsonSerializer.Deserialize<Store> (File.ReadAllText (s_path)) : new Store ();
                }
                return s_store;
            }
        }

        static void save ()
        {
            string dir = Path.GetDirectoryName (s_path);
            if (!string.IsNullOrEmpty (dir))
                Directory.CreateDirectory (dir);
            File.WriteAllText (s_path, JsonSerializer.Serialize (s_store));
        }

        // A key holds one type at a time; reading it as another type gives the default.
        static void set<T> (Dictionary<string, T> values, string key, T value)
        {
            store.ints.Remove (key);
            store.floats.Remove (key);
            store.strings.Remove (key);
            values[key] = value;
            save ();
        }

        static T get<T> (Dictionary<string, T> values, string key, T defaultValue)
        {
            T value;
            return values.TryGetValue (key, out value) ? value : defaultValue;
        }

        public static int GetInt (string key) { return get (store.ints, key, 0); }
        public static void SetInt (string key, int value) { set (store.ints, key, value); }
        public static float GetFloat (string key) { return get (store.floats, key, 0f); }
        public static void SetFloat (string key, float value) { set (store.floats, key, value); }
        public static string GetString (string key) { return get (store.strings, key, ""); }
        public static void SetString (string key, string value) { set (store.strings, key, value); }

        public static void DeleteAll ()
        {
            store.ints.Clear ();
            store.floats.Clear ();
            store.strings.Clear ();
            save ();
        }

        // The next access reads the file again, from where the environment then says.
        internal static void reset () { s_store = null; }
    }
}
