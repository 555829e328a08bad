using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Dalrovik.Platform.Extensions
{
    /// <summary>
    /// Conversions between managed values and the plain forms that cross to native code.
    /// </summary>
    public static class MarshalExtensions
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Decodes length bytes of UTF-8 text from native memory.
        /// </summary>
        public static string IntPtrByteArrayToString(this IntPtr bytes, int length)
        {
            return Marshal.PtrToStringUTF8(bytes, length);
        }

        public static bool ToBool(this int value)
        {
            return value != 0;
        }

        public static int ToInt32(this bool value)
        {
            return value ? 1 : 0;
        }

        /// <summary>
        /// The length in UTF-16 chars, 0 for null.
        /// </summary>
        public static int NullSafeLength(this string value)
        {
            return value == null ? 0 : value.Length;
        }

        /// <summary>
        /// Splits a dictionary into parallel key and value arrays.
        /// </summary>
        public static void ToArrays(this Dictionary<string, string> dictionary, out int count, out string[] keys, out string[] values)
        {
            count = dictionary.Count;
            keys = dictionary.Keys.ToArray();
            values = dictionary.Values.ToArray();
        }

        /// <summary>
        /// Seconds since the Unix epoch; a local or unspecified time is taken as local time.
        /// </summary>
        public static double ToUnixTime(this DateTime time)
        {
            return (time.ToUniversalTime() - UnixEpoch).TotalSeconds;
        }

        public static DateTime FromUnixTime(this ulong seconds)
        {
            return UnixEpoch.AddSeconds(seconds);
        }

        public static DateTime FromUnixTime(this double seconds)
        {
            return UnixEpoch.AddSeconds(seconds);
        }
    }
}
