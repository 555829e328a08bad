using Dalrovik.Platform.Coroutines;

namespace Dalrovik.Platform.Core
{
    /// <summary>
    /// The answer to an asynchronous service call. A coroutine yields it and goes on once it is
    /// fulfilled; Error (null on success) is readable right after Fulfill, from any thread.
    /// </summary>
    public class ServiceResponse<TCode> : BasicRoutine
    {
        private volatile bool m_fulfilled;

        internal ServiceResponse()
        {
        }

        public PlatformError<TCode> Error { get; private set; }

        internal void Fulfill(PlatformError<TCode> error)
        {
            Error = error;
            m_fulfilled = true;
        }

        public override void Step()
        {
            if (Done)
                return;

            if (m_fulfilled)
            {
                state = RoutineState.Completed;
            }
        }
    }

    /// <summary>
    /// A response that also carries a value, set together with the error.
    /// </summary>
    public class ServiceResponse<TCode, TValue> : ServiceResponse<TCode>
    {
        internal ServiceResponse()
        {
        }

        public TValue Value { get; private set; }

        internal void Fulfill(PlatformError<TCode> error, TValue value)
        {
            Value = value;
            Fulfill(error);
        }
    }
}
