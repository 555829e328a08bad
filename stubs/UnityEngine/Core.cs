// Stand-in for the Unity engine (time, logging, application, textures): not the engine, only the members the game and the platform library call.
using System;

namespace UnityEngine
{
    // Every frame lasts 1/60 s; the engine's loop (Runtime.step) advances time and frameCount.
    public static class Time
    {
        public static float time { get; set; }
        public static float deltaTime { get { return Runtime.FrameTime; } }
        public static int frameCount { get; set; }
    }

    public static class Debug
    {
        public static void Log (object message) { Console.WriteLine (message); }
        public static void LogWarning (object message) { Console.WriteLine (message); }
        public static void LogError (object message) { Console.Error.WriteLine (message); }
        public static void LogErrorFormat (string format, params object[] args) { LogError (string.Format (format, args)); }
        public static void LogException (Exception exception) { Console.Error.WriteLine (exception); }
    }

    // A player on a device, not the editor. Quit only asks the host to stop (EngineHost.QuitRequested).
    public static class Application
    {
        internal static bool s_quit_requested;

        public static int targetFrameRate { get; set; } = -1;
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }

        public static void Quit () { s_quit_requested = true; }
    }

    public enum TextureFormat { ARGB32 }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public Texture2D (int width, int height, TextureFormat format, bool mipmap) { }
        public bool LoadImage (byte[] bytes) { return bytes != null; }
    }
}

namespace AOT
{
    [AttributeUsage (AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute (Type type) { }
    }
}

namespace UnityTest
{
    public enum TestResultState { Inconclusive, NotRunnable, Skipped, Ignored, Success, Failure, Error, Cancelled }
}
