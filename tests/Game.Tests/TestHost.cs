using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

// Shared by the tests: the saved data (PlayerPrefs) lives in a temporary file, and a test can start from nothing.
static class TestHost
{
    // The static fields of the game's own classes (001, the global namespace) as a new process has them.
    static readonly List<KeyValuePair<FieldInfo, object>> s_fresh_statics = new List<KeyValuePair<FieldInfo, object>>();

    [ModuleInitializer]
    internal static void PointPlayerPrefsAtATemporaryFile()
    {
        string file = Path.Combine(Path.GetTempPath(), "game-tests-playerprefs-" + Environment.ProcessId + ".json");
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_FILE", file);
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => File.Delete(file);

        foreach (Type type in typeof(GameManager).Assembly.GetTypes())
        {
            if (type.Namespace != null || type.ContainsGenericParameters)
                continue;
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!field.IsLiteral && !field.IsInitOnly)
                    s_fresh_statics.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
        }
    }

    // As a first start on a new device: no objects, scenes or saved data, and the game's classes as a new process
    // has them.
    public static void Reset()
    {
        File.Delete(Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_FILE"));
        Restart();
    }

    // As the program ended and started again on the same device: the saved data stays.
    public static void Restart()
    {
        EngineHost.Reset();
        foreach (KeyValuePair<FieldInfo, object> field in s_fresh_statics)
            field.Key.SetValue(null, field.Value);
    }
}
