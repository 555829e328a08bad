using System;
using System.Runtime.InteropServices;

namespace Dalrovik.Platform.Extensions
{
    public static class IntPtrExtensions
    {
        /// <summary>
        /// Turns a pointer handed back by native code into the GCHandle it came from; false for a
        /// zero pointer or a handle that no longer holds an object.
        /// </summary>
        public static bool GetGCHandle(this IntPtr handle, out GCHandle gcHandle)
        {
            gcHandle = default(GCHandle);
            if (handle == IntPtr.Zero)
            {
                return false;
            }
            gcHandle = GCHandle.FromIntPtr(handle);
            return gcHandle.Target != null;
        }
    }
}
