using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Dalrovik.Platform.Core;
using Host;
using UnityEngine;

// Shared by the tests: the saved data (PlayerPrefs) lives in a temporary file, and a test can start from nothing; what
// several areas' tests do the same way.
static class TestHost
{
    [DllImport("game")] private static extern int stub_events_count();
    [DllImport("game")] private static extern string stub_events_get(int index);
    [DllImport("game")] private static extern int stub_analytics_count();
    [DllImport("game")] private static extern string stub_analytics_get(int index);
    // The process's environment, as the native stand-in reads it (the locale, the stand-in's settings).
    [DllImport("libc")] public static extern int setenv(string name, string value, int overwrite);
    [DllImport("libc")] public static extern int unsetenv(string name);

    // The static fields of the game's own classes (001, the global namespace) as a new process has them.
    static readonly List<KeyValuePair<FieldInfo, object>> s_fresh_statics = new List<KeyValuePair<FieldInfo, object>>();
    // The analytics lines that earlier tests left.
    static int s_analytics_before;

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
        s_analytics_before = stub_analytics_count();
        Restart();
    }

    // As the program ended and started again on the same device: the saved data stays.
    public static void Restart()
    {
        EngineHost.Reset();
        foreach (KeyValuePair<FieldInfo, object> field in s_fresh_statics)
            field.Key.SetValue(null, field.Value);
    }

    public static HUDRelay Hud => UnityEngine.Object.FindObjectOfType<HUDRelay>();

    public static void Run(params string[] commands)
    {
        foreach (string command in commands)
            Commands.run(command);
    }

    // The next ball, thrown with the wind set for it (in place of the one the game rolled), and the time it is given
    // to land.
    public static BallBehavior Throw(string swipe, float seconds = 3f, float wind = 0f)
    {
        BallBehavior ball = ReadyBall();
        GameManager.getInstance().Wind = wind;
        Commands.run("swipe " + swipe);
        Launcher.run(seconds);
        return ball;
    }

    // A throw along the perfect swipe for the wind of the moment, as the swipe path shows it: a hit.
    public static void HitInTheWind()
    {
        ReadyBall();
        float angle = GameManager.getInstance().getPerfectSwipeAngle();
        Run(FormattableString.Invariant($"swipe {-3 * Math.Sin(angle)} {3 * Math.Cos(angle)}"), "wait 3");
    }

    // The ball waiting to be thrown, once one is (within 10 s).
    static BallBehavior ReadyBall()
    {
        for (int i = 0; i < 600 && Launcher.readyBall() == null; i++)
            Launcher.step();
        return Launcher.readyBall();
    }

    // What the host prints (its display's lines and the game's log) while the action runs.
    public static string Printed(Action run)
    {
        StringWriter printed = new StringWriter();
        TextWriter console = Console.Out;
        Display display = Launcher.s_display;
        Console.SetOut(printed);
        Launcher.s_display = new Display(printed);
        try
        {
            run();
        }
        finally
        {
            Console.SetOut(console);
            Launcher.s_display = display;
        }
        return printed.ToString();
    }

    // What the native stand-in kept of what it was handed (dialogs, posted scores, SDK events).
    public static List<string> Events()
    {
        return Enumerable.Range(0, stub_events_count()).Select(stub_events_get).ToList();
    }

    // The analytics lines of an event sent since the last Reset.
    public static List<string> Sent(string analyticsEvent)
    {
        return Enumerable.Range(s_analytics_before, stub_analytics_count() - s_analytics_before).Select(stub_analytics_get)
            .Where(line => line.StartsWith("[analytics] " + analyticsEvent + " ")).ToList();
    }

    // A platform service, all of them started.
    public static T Service<T>() where T : class
    {
        Platform.Start();
        return ServiceRegistry.GetService<T>();
    }
}
