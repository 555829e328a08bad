using System.Runtime.InteropServices;

namespace Dalrovik.Platform.Core
{
    /// <summary>
    /// The error as native code passes it: a pointer to a C struct { int32_t code; char* message; },
    /// where a NULL pointer, marshalled as null, means success. The code is the service's
    /// ResponseCode value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class PlatformErrorInternal
    {
        public int code;
        [MarshalAs(UnmanagedType.LPUTF8Str)]
        public string message;
    }
}
