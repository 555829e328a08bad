using System;
using System.Runtime.InteropServices;
using System.Threading;
using Dalrovik.Platform.Extensions;

namespace Dalrovik.Platform.Core
{
    /// <summary>
    /// Carries a pending response through native code: GCHandleAsIntPtr hands native code a
    /// handle to this object, and the static callback finds it again with
    /// ServiceResponseHandleFromIntPtr. The first Fulfill frees the handle; a late or repeated
    /// callback then resolves to null.
    /// </summary>
    public class ServiceResponseHandle<TCode>
    {
        private GCHandle m_gcHandle;
        private int m_fulfilled;

        public ServiceResponseHandle()
        {
            ServiceResponse = new ServiceResponse<TCode>();
        }

        public ServiceResponse<TCode> ServiceResponse { get; private set; }

        public IntPtr GCHandleAsIntPtr
        {
            get
            {
                m_gcHandle = GCHandle.Alloc(this);
                return GCHandle.ToIntPtr(m_gcHandle);
            }
        }

        /// <summary>
        /// Null for a zero or freed handle and for a handle to anything but this exact type.
        /// </summary>
        public static ServiceResponseHandle<TCode> ServiceResponseHandleFromIntPtr(IntPtr handle)
        {
            GCHandle gcHandle;
            if (!handle.GetGCHandle(out gcHandle))
            {
                return null;
            }
            return gcHandle.Target as ServiceResponseHandle<TCode>;
        }

        public void Fulfill(PlatformError<TCode> error)
        {
            if (Interlocked.Exchange(ref m_fulfilled, 1) != 0)
            {
                return;
            }
            if (m_gcHandle.IsAllocated)
            {
                m_gcHandle.Free();
            }
            ServiceResponse.Fulfill(error);
        }
    }

    /// <summary>
    /// The same plumbing for a response that carries a value.
    /// </summary>
    public class ServiceResponseHandle<TCode, TValue>
    {
        private GCHandle m_gcHandle;
        private int m_fulfilled;

        public ServiceResponseHandle()
        {
            ServiceResponse = new ServiceResponse<TCode, TValue>();
        }

        public ServiceResponse<TCode, TValue> ServiceResponse { get; private set; }

        public IntPtr GCHandleAsIntPtr
        {
            get
            {
                m_gcHandle = GCHandle.Alloc(this);
                return GCHandle.ToIntPtr(m_gcHandle);
            }
        }

        public static ServiceResponseHandle<TCode, TValue> ServiceResponseHandleFromIntPtr(IntPtr handle)
        {
            GCHandle gcHandle;
            if (!handle.GetGCHandle(out gcHandle))
            {
                return null;
            }
            return gcHandle.Target as ServiceResponseHandle<TCode, TValue>;
        }

        public void Fulfill(PlatformError<TCode> error, TValue value)
        {
            if (Interlocked.Exchange(ref m_fulfilled, 1) != 0)
            {
                return;
            }
            if (m_gcHandle.IsAllocated)
            {
                m_gcHandle.Free();
            }
            ServiceResponse.Fulfill(error, value);
        }
    }
}
