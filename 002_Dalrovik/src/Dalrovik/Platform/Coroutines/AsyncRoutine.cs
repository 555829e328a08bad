/*
 * Wraps a Unity AsyncOperation as a routine; each Step polls the operation and completes the
 * routine once the operation reports it is done.
 */
namespace Dalrovik.Platform.Coroutines
{
    /// <summary>
    /// Completes once the engine's asynchronous operation reports isDone.
    /// </summary>
    public class AsyncRoutine : BasicRoutine
    {
        private UnityEngine.AsyncOperation m_operation;

        public AsyncRoutine( UnityEngine.AsyncOperation operation )
        {
            m_operation = operation;
        }

        public override void Step()
        {
            // Stops a Killed routine from being turned into Completed.
            if ( Done )
                return;

            if ( m_operation.isDone )
            {
                state = RoutineState.Completed;
            }
        }
    }
}
