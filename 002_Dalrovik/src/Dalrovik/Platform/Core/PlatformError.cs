using System;

namespace Dalrovik.Platform.Core
{
    /// <summary>
    /// A service's error, its code read as the service's ResponseCode enum. A null error means
    /// success.
    /// </summary>
    public class PlatformError<TCode>
    {
        private string m_message;

        private PlatformError(TCode code, string message)
        {
            Code = code;
            m_message = message;
        }

        public TCode Code { get; private set; }

        public static PlatformError<TCode> MakeFromInternal(PlatformErrorInternal error)
        {
            if (error == null)
            {
                return null;
            }
            return new PlatformError<TCode>((TCode)Enum.ToObject(typeof(TCode), error.code), error.message);
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}", Code, m_message);
        }
    }
}
