// Stand-in for the Unity engine (time, logging, value types, textures): not the engine, only the members the game and the platform library call.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; set; }
        public static int frameCount { get; set; }
    }

    public static class Debug
    {
        public static void Log (object message) { Console.WriteLine (message); }
        public static void LogError (object message) { Console.Error.WriteLine (message); }
        public static void LogErrorFormat (string format, params object[] args) { LogError (string.Format (format, args)); }
    }

    public enum TextureFormat { ARGB32 }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public byte[] data;
        public Texture2D (int width, int height, TextureFormat format, bool mipmap) { }
        public bool LoadImage (byte[] bytes) { data = bytes; return bytes != null; }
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
