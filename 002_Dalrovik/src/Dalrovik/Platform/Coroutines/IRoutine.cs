/*
 * Coroutine contract. A caller advances a routine one iteration per Step call and reads State,
 * Done and Exception to follow it. Kill goes with the Killed state, and Owner is a settable object
 * reference.
 */
using System;
using Dalrovik.Platform.Core;

namespace Dalrovik.Platform.Coroutines
{
    public enum RoutineState : int
    {
        Running = 0,
        Completed = 1,
        Killed = 2
    }

    public interface IRoutine
    {
        object Owner
        {
            get;
            set;
        }

        Exception Exception
        {
            get;
        }

        RoutineState State
        {
            get;
        }

        Boolean Done
        {
            get;
        }

        void Kill();

        // Run the coroutine for one iteration.
        void Step();
    }
}
