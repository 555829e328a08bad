// Stand-in for the Unity engine's value types and math statics (Vector2, Vector3, Quaternion, Color, Rect, Mathf,
// Random): only the members the game and the platform library call, with the engine's arithmetic.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2 (float x, float y) { this.x = x; this.y = y; }

        /// <summary>
        /// Get-only in this stub, unlike Unity's Vector2, whose indexer can also set x or y.
        /// </summary>
        public float this[int index]
        {
            get
            {
                switch (index) {
                case 0: return x;
                case 1: return y;
                default: throw new IndexOutOfRangeException ("Invalid Vector2 index!");
                }
            }
        }

        public static Vector2 zero { get { return new Vector2 (0f, 0f); } }
        public static Vector2 one { get { return new Vector2 (1f, 1f); } }

        public float magnitude { get { return (float)Math.Sqrt (x * x + y * y); } }

        public Vector2 normalized
        {
            get
            {
                float m = magnitude;
                return m > 1E-05f ? this / m : zero;
            }
        }

        public static float Dot (Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }

        public static Vector2 operator + (Vector2 a, Vector2 b) { return new Vector2 (a.x + b.x, a.y + b.y); }
        public static Vector2 operator - (Vector2 a, Vector2 b) { return new Vector2 (a.x - b.x, a.y - b.y); }
        public static Vector2 operator * (Vector2 a, float d) { return new Vector2 (a.x * d, a.y * d); }
        public static Vector2 operator / (Vector2 a, float d) { return new Vector2 (a.x / d, a.y / d); }

        public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }
        public static implicit operator Vector3 (Vector2 v) { return new Vector3 (v.x, v.y, 0f); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3 (0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3 (1f, 1f, 1f); } }

        public float magnitude { get { return (float)Math.Sqrt (x * x + y * y + z * z); } }

        public static Vector3 Lerp (Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01 (t);
            return new Vector3 (a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator * (float d, Vector3 a) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator / (Vector3 a, float d) { return new Vector3 (a.x / d, a.y / d, a.z / d); }

        // The engine's equality is approximate: equal when the difference is shorter than 1e-5.
        public static bool operator == (Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
            return dx * dx + dy * dy + dz * dz < 9.99999944E-11f;
        }
        public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }

        public override bool Equals (object other) { return other is Vector3 v && x.Equals (v.x) && y.Equals (v.y) && z.Equals (v.z); }
        public override int GetHashCode () { return HashCode.Combine (x, y, z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion (0f, 0f, 0f, 1f); } }

        // Degrees; the engine turns about z, then x, then y.
        public static Quaternion Euler (float x, float y, float z)
        {
            float hx = x * Mathf.Deg2Rad * 0.5f, hy = y * Mathf.Deg2Rad * 0.5f, hz = z * Mathf.Deg2Rad * 0.5f;
            Quaternion qx = new Quaternion ((float)Math.Sin (hx), 0f, 0f, (float)Math.Cos (hx));
            Quaternion qy = new Quaternion (0f, (float)Math.Sin (hy), 0f, (float)Math.Cos (hy));
            Quaternion qz = new Quaternion (0f, 0f, (float)Math.Sin (hz), (float)Math.Cos (hz));
            return qy * qx * qz;
        }

        public static Quaternion operator * (Quaternion a, Quaternion b)
        {
            return new Quaternion (
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator * (Quaternion q, Vector3 v)
        {
            // v + 2w(u x v) + 2u x (u x v), with u the vector part of q.
            float tx = 2f * (q.y * v.z - q.z * v.y);
            float ty = 2f * (q.z * v.x - q.x * v.z);
            float tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3 (
                v.x + q.w * tx + (q.y * tz - q.z * ty),
                v.y + q.w * ty + (q.z * tx - q.x * tz),
                v.z + q.w * tz + (q.x * ty - q.y * tx));
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color red { get { return new Color (1f, 0f, 0f, 1f); } }

    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public Vector2 size { get { return new Vector2 (width, height); } }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI * 2f / 360f;
        public const float Rad2Deg = 1f / Deg2Rad;

        public static float Abs (float f) { return Math.Abs (f); }
        public static float Acos (float f) { return (float)Math.Acos (f); }
        public static float Atan2 (float y, float x) { return (float)Math.Atan2 (y, x); }
        public static float Sqrt (float f) { return (float)Math.Sqrt (f); }
        public static float Pow (float f, float p) { return (float)Math.Pow (f, p); }
        public static float Sign (float f) { return f >= 0f ? 1f : -1f; }
        public static float Round (float f) { return (float)Math.Round (f); }
        public static int RoundToInt (float f) { return (int)Math.Round (f); }
        public static int FloorToInt (float f) { return (int)Math.Floor (f); }

        public static float Max (float a, float b) { return a > b ? a : b; }
        public static int Max (int a, int b) { return a > b ? a : b; }

        public static float Clamp (float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp (int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01 (float value) { return Clamp (value, 0f, 1f); }

        public static float Lerp (float a, float b, float t) { return a + (b - a) * Clamp01 (t); }
    }

    public static class Random
    {
        static readonly System.Random s_random = new System.Random ();

        /// <summary>
        /// Never returns max itself, since NextDouble stays below 1, whereas Unity's float Range
        /// includes max.
        /// </summary>
        public static float Range (float min, float max) { return min + (float)s_random.NextDouble () * (max - min); }

        // The maximum is excluded.
        public static int Range (int min, int max) { return s_random.Next (min, max); }
    }
}
