/*
 * A base for routines that own and drive child routines. A child is claimed only when it has no
 * owner yet, and it is killed or stepped only while this container owns it and it is not done.
 */
using System;

namespace Dalrovik.Platform.Coroutines
{
    public abstract class ContainerRoutine : BasicRoutine
    {
        protected ContainerRoutine() 
        { 
        }

        protected void SetOwner( IRoutine routine ) 
        {
            if ( routine != null && routine.Owner == null )
            {
                routine.Owner = this;
            }
        }   

        protected void KillRoutine( IRoutine routine ) 
        {
            if ( routine != null && routine.Owner == this && routine.Done == false )
            {
                routine.Kill();
            }
        }

        protected void StepRoutine( IRoutine routine, bool throws = true ) 
        {
            if (routine != null)
            {
                if ( routine.Owner == this && routine.Done == false )
                {
                    routine.Step();
                }

                // This is checked even when the child was not stepped, so a failure in a child
                // owned elsewhere still reaches this routine's Throw.
                if ( throws && routine.Exception != null ) 
                {
                    Throw( routine.Exception, throws: true );
                }
            }
        }
    }
}
