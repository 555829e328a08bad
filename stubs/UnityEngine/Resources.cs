// Stand-in for the Unity engine's Resources: prefabs are those the host registered under their paths; a text asset is
// a file under the Resources folder beside the program, its path without the extension; a sprite has no art, so
// every sprite path gives a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly List<KeyValuePair<string, GameObject>> s_prefabs = new List<KeyValuePair<string, GameObject>> ();
        static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object> ();

        public static T Load<T> (string path) where T : Object
        {
            path = path.Trim ('/');
            foreach (KeyValuePair<string, GameObject> prefab in s_prefabs)
                if (prefab.Key == path)
                    return prefab.Value as T ?? prefab.Value.GetComponent<T> ();

            string key = typeof (T).FullName + ":" + path;
            Object asset;
            if (!s_loaded.TryGetValue (key, out asset))
                s_loaded[key] = asset = load (typeof (T), path);
            return asset as T;
        }

        public static Object[] LoadAll (string path, Type systemTypeInstance)
        {
            path = path.Trim ('/');
            List<Object> found = new List<Object> ();
            foreach (KeyValuePair<string, GameObject> prefab in s_prefabs)
                if ((prefab.Key == path || prefab.Key.StartsWith (path + "/")) && systemTypeInstance.IsInstanceOfType (prefab.Value))
                    found.Add (prefab.Value);
            return found.ToArray ();
        }

        static Object load (Type type, string path)
        {
            string name = Path.GetFileName (path);
            if (type.IsAssignableFrom (typeof (TextAsset))) {
                string dir = Path.Combine (AppContext.BaseDirectory, "Resources", Path.GetDirectoryName (path));
                if (Directory.Exists (dir))
                    foreach (string file in Directory.GetFiles (dir))
                        if (Path.GetFileNameWithoutExtension (file) == name)
                            return new TextAsset (File.ReadAllText (file)) { name = name };
            }
            if (type == typeof (Sprite))
                return new Sprite { name = name };
            return null;
        }

        internal static void reset ()
        {
            s_prefabs.Clear ();
            s_loaded.Clear ();
        }
    }
}
