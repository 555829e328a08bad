/*
 * Defines the routines a coroutine scheduler advances one Step at a time. Leaf routines wait on a
 * clock, a frame count, a wait handle or a predicate, or run a single action. Containers wrap a
 * try/catch/finally, drive a C# iterator, or run their children in sequence or in parallel.
 * Control flows from Routines.Update down through each container's Step into its children, and a
 * container steps only children it owns. Failure travels upward through each routine's Exception.
 * Every conversion from a value to a routine goes through RoutineFactory.Make.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalrovik.Platform.Core;
using System.Threading;

namespace Dalrovik.Platform.Coroutines
{
    #region AdditionalRoutines
    /// <summary>
    /// Completes once the getCurrentTime clock has advanced by at least m_delay since the first
    /// Step, in whatever units that clock uses. Counting starts at the first Step, so time spent
    /// listed but not yet stepped is not counted. Example: with delay 2.0 and the first Step at
    /// clock 10.0, a Step at 11.5 leaves it running and a Step at 12.0 or later completes it. A
    /// delay of zero or less completes on the first Step.
    /// </summary>
    public class CustomTimeRoutine : BasicRoutine
    {
        private double m_delay;
        private System.Func<double> m_getCurrentTime;

        private double m_firstStepTime;
        private bool m_steppedOnce;

        public CustomTimeRoutine( double delay, System.Func<double> getCurrentTime )
        {
            if ( getCurrentTime == null )
            {
                Throw( new System.ArgumentNullException( "CustomTimeRoutine: Value 'getDeltaTime' is null!" ), true );
                return;
            }

            m_delay = delay;
            m_getCurrentTime = getCurrentTime;
        }

        public override void Step()
        {
            if ( Done )
                return;

            double curTime = m_getCurrentTime();
            if ( !m_steppedOnce )
            {
                m_firstStepTime = curTime;
                m_steppedOnce = true;
            }

            if ( ( curTime - m_firstStepTime ) >= m_delay )
            {
                state = RoutineState.Completed;
            }
        }
    }


    /// <summary>
    /// Polls the handle without blocking: WaitOne with a zero timeout returns at once, so each Step
    /// only tests whether the handle is signaled. With an AutoResetEvent, a successful test also
    /// resets the event, so this routine consumes the signal.
    /// </summary>
    public class EventWaitHandleRoutine : BasicRoutine
    {
        private System.Threading.EventWaitHandle eventWaitHandle;
        public EventWaitHandleRoutine( System.Threading.EventWaitHandle eventWaitHandle )
        {
            if ( eventWaitHandle == null ) 
            {
                Throw( new System.ArgumentNullException( "EventWaitHandleRoutine: Value 'eventWaitHandle' is null!" ), true );
                return;
            }

            this.eventWaitHandle = eventWaitHandle;
        }

        public override void Step()
        {
            if ( Done )
                return;
            try
            {
                if (eventWaitHandle.WaitOne( 0, false ) == true)
                {
                    state = RoutineState.Completed;
                }
            }
            catch (Exception e)
            {
                Throw( e, true );
            }
        }
    }


    /// <summary>
    /// Gives one routine try/catch/finally behaviour spread over Steps. When the inner routine
    /// fails, the first matching catch handler runs and then the finally handler. When it finishes
    /// normally, only the finally handler runs. Catch and Finally return this so that calls chain,
    /// and both are ignored once Done.
    /// </summary>
    public class ExceptionRoutine : ContainerRoutine
    {
        protected IRoutine routine;
        protected Action finallyMethod;

        /// <summary>
        /// Keyed by the exact type given to Catch. Step matches with IsAssignableFrom, so a
        /// base-type handler also catches derived types; if several keys match, the first one the
        /// dictionary enumerates is used.
        /// </summary>
        protected Dictionary<Type, Action<Exception>> catchMethods 
            = new Dictionary<Type, Action<Exception>>();

        public ExceptionRoutine( object value )
        {
            routine = RoutineFactory.Make( value );
            if ( routine == null )
            {
                Throw( new System.ArgumentException( "ExceptionRoutine: Unable to create an IRoutine from an object!" ), true );
                return;
            }
            // If the value was a routine already owned elsewhere, SetOwner leaves it alone and
            // StepRoutine won't advance it. This wrapper then only watches its Done and Exception.
            SetOwner( routine );
        }

        public ExceptionRoutine Catch<T>(Action<T> handler) where T : Exception
        {
            if ( Done )
                return this;
            if ( handler == null ) 
            {
                Throw( new System.ArgumentNullException( "ExceptionRoutine: Value 'handler' is null!" ), true );
                return this;
            }

            Type eType = typeof(T);
            if ( catchMethods.ContainsKey( eType ) )
            {
                Throw( new System.ArgumentException( string.Format( "ExceptionRoutine: Catch method already registered for type '{0}'!", eType.FullName ) ), true );
                return this;
            }

            catchMethods.Add( eType, (e) => { handler( e as T ); } );
            return this;
        }

        public ExceptionRoutine Finally( Action handler )
        {
            if ( Done )
                return this;
            if ( handler == null ) 
            {
                Throw( new System.ArgumentNullException( "ExceptionRoutine: Value 'handler' is null!" ), true );
                return this;
            }

            if (finallyMethod != null)
            {
                Throw( new System.ArgumentException( "ExceptionRoutine: Finally method is already set!" ), true );
                return this;
            }

            finallyMethod = handler;
            return this;
        }

        public override void Kill()
        {
            if ( Done )
                return;
            state = RoutineState.Killed;
            KillRoutine( routine );
        }

        public override void Step()
        {
            if ( Done )
                return;
            // With throws false, the child's exception is not passed to Throw here, which leaves
            // the catch logic below to decide its fate.
            StepRoutine( routine, false );

            // If we are done after stepping, abort.  
            // This means that the yielded routine was killed for some reason.
            if ( Done )
                return;

            // If we have an exception, clean up
            if ( routine.Exception != null )
            {
                // Find a matching exception method
                Action<Exception> matchingException = null;
                foreach ( KeyValuePair< Type, Action<Exception> > pair in catchMethods )
                {
                    // Example: with handlers for ArgumentException and IOException, a child
                    // failing with ArgumentNullException matches only the ArgumentException key.
                    if ( pair.Key.IsAssignableFrom( routine.Exception.GetType() ) == true )
                    {
                        matchingException = pair.Value;
                        break;
                    }
                }

                // Keep track of the failure exception
                Exception failureException = routine.Exception;
                // Set when a catch or finally handler throws. That exception then replaces the
                // child's, with finally's winning over catch's, and the failure is reported even
                // though a catch matched. Kill runs before either handler, so the child is already
                // stopped.
                bool failed = false;

                // Kill this routine
                Kill();

                // Handle the catch block (if we have one)
                if ( matchingException != null )
                {
                    try
                    {
                        // Execute the catch method
                        matchingException( failureException );
                    }
                    catch ( Exception e )
                    {
                        // Overwrite the failure exception
                        failureException = e;
                        failed = true;
                    }
                }

                // Handle the finally block (if we have one)
                if ( finallyMethod != null )
                {
                    try
                    {
                        // Execute the finally method
                        finallyMethod();
                    }
                    catch ( Exception e )
                    {
                        // Overwrite the failure exception
                        failureException = e;
                        failed = true;
                    }
                }

                // Set our exception
                if ( matchingException == null || failed == true )
                {
                    // Example: the child throws IOException, only an ArgumentException handler is
                    // registered, and finally succeeds, so the IOException becomes this routine's
                    // exception.
                    Throw( failureException, throws: false );
                }
                // If we handled the failure, we're completed
                else
                {
                    state = RoutineState.Completed;
                }
            }
            // If we're done without exceptions...
            else if ( routine.Done == true )
            {
                // Consider us done
                state = RoutineState.Completed;

                // Handle the finally block (if we have one)
                Exception failureException = null;
                if ( finallyMethod != null )
                {
                    try
                    {
                        // Execute the finally method
                        finallyMethod();
                    }
                    catch ( Exception e )
                    {
                        // Overwrite the failure exception
                        failureException = e;
                    }
                }

                // If we had an issue in the finally block
                if ( failureException != null ) 
                {
                    // A throwing finally turns a normal finish into a failure, and the state moves
                    // from Completed to Killed.
                    Throw( failureException, throws: false );

                    state = RoutineState.Killed;
                }
            }
        }
    }


    /// <summary>
    /// Completes once UnityEngine.Time.frameCount has advanced by at least m_delay since the first
    /// Step. Example: with delay 2 and the first Step on frame 100, Steps on frames 100 and 101
    /// keep it running and a Step on frame 102 completes it. Several Steps within one frame see the
    /// same count.
    /// </summary>
    public class FramesRoutine : BasicRoutine
    {
        private int m_delay;

        private int m_firstStepFrame;
        private bool m_steppedOnce;

        public FramesRoutine( int delay )
        {
            m_delay = delay;
        }

        public override void Step()
        {
            if ( Done )
                return;

            int curFrame = UnityEngine.Time.frameCount;
            if ( !m_steppedOnce )
            {
                m_firstStepFrame = curFrame;
                m_steppedOnce = true;
            }

            if ( ( curFrame - m_firstStepFrame ) >= m_delay )
            {
                state = RoutineState.Completed;
            }
        }
    }


    public static class RoutineExtensions
    {
        public static bool IsNullOrDone( this IRoutine routine )
        {
            return routine == null || routine.Done;
        }
    }


    /// <summary>
    /// Runs the action once, on the first Step, and then completes. If the action throws, the
    /// exception goes to Throw and Completed is not set.
    /// </summary>
    public class LambdaRoutine : BasicRoutine
    {
        private Action action;

        public LambdaRoutine( Action action )
        {
            if ( action == null ) 
            {
                Throw( new System.ArgumentNullException( "LambdaRoutine: Value 'action' is null!" ), true );
                return;
            }

            this.action = action;
        }

        public override void Step()
        {
            if ( Done )
                return;
            try
            {
                action();
                state = RoutineState.Completed;
            }
            catch ( Exception e )
            {
                Throw( e, throws: true );
            }
        }
    }
    #endregion

    #region ListRoutines
    /// <summary>
    /// A base for containers over an ordered list of children, where subclasses choose how the list
    /// is stepped. Kill marks this routine Killed and kills every child it owns that isn't done
    /// yet.
    /// </summary>
    public abstract class ListRoutine : ContainerRoutine
    {
        protected List<IRoutine> routines = new List<IRoutine>();

        public ListRoutine() 
        { 
        }

        public ListRoutine( params object[] objects )
        {
            BuildRoutines( objects );
        }

        protected void BuildRoutines( IEnumerable<object> objects )
        {
            if ( Done )
                return;

            if ( objects == null ) 
            {
                Throw( new System.ArgumentNullException( "ListRoutine: Value 'objects' is null!" ), true );
                return;
            }

            // Returns false after reporting an unconvertible value, which stops both loops below.
            // Children added before the failure stay in the list.
            Func<object, bool> addRoutine = (_x) =>
            {
                IRoutine routine = RoutineFactory.Make( _x );
                if ( routine == null )
                {
                    Throw( new System.ArgumentException( "ListRoutine: Unable to create an IRoutine from an object!" ), true );
                    return false;
                }
                SetOwner( routine );
                routines.Add( routine );
                return true;
            };

            foreach ( object _x in objects )
            {
                // An IEnumerable<object> is flattened one level, and each element becomes its own
                // child; nested enumerables go to Make as they are. Example: building from { a,
                // new List<object>{ b, c } } yields children a, b and c in that order.
                IEnumerable<object> item = _x as IEnumerable<object>;
                if ( item != null )
                {
                    if ( item as IRoutine != null )
                    {
                        Throw( new System.ArgumentException( "ListRoutine: Passing an IEnumerable<object> that is also an IRoutine is not supported!" ), true );
                        return;
                    }

                    foreach ( object _y in item )
                    {
                        if ( addRoutine( _y ) == false )
                            return;
                    }
                }
                else
                {
                    if ( addRoutine( _x ) == false )
                        return;
                }
            }
        }

        public void Add( params object[] objects )
        {
            BuildRoutines( objects );
        }

        protected void KillChildren()
        {
            for ( int i = 0; i < routines.Count; ++i )
            {
                IRoutine routine = routines[i];
                KillRoutine( routine );
            }
        }

        public override void Kill()
        {
            if ( Done )
                return;
            state = RoutineState.Killed;
            KillChildren();
        }
    }
    #endregion

    #region MethodRoutines
    /// <summary>
    /// Drives a C# iterator as a routine. Each yielded value becomes a child through Make and is
    /// stepped until Done before the iterator advances. Yielding null waits for the next Step, and
    /// yielding a Return completes the routine. The iterator first advances on the first Step, so
    /// code before its first yield runs then and not at construction. A yielded child owned
    /// elsewhere is waited on but not stepped.
    /// </summary>
    public class MethodRoutine : ContainerRoutine
    {
        private const int MaxSteps = 100;
        protected IEnumerator enumerator;
        protected IRoutine yielded;

        protected MethodRoutine() { }

        public MethodRoutine( IEnumerator enumerator )
        {
            if ( enumerator == null ) 
            {
                Throw( new System.ArgumentNullException( "MethodRoutine: Value 'enumerator' is null!" ), true );
                return;
            }
            this.enumerator = enumerator; 
        }

        public override void Kill()
        {
            if ( Done )
                return;
            state = RoutineState.Killed;
            KillRoutine( yielded );
        }

        public override void Step()
        {
            if ( Done )
                return;

            using (new CoroutineCallstackPopper())
            {
                if ( yielded == null )
                {
                    MoveNext();
                }

                if ( Done )
                    return;

                int stepCount = 0;
                // Because of ++stepCount, at most MaxSteps - 1 children are stepped per call: with
                // MaxSteps 100, the body runs for stepCount 1 to 99, and the check fails with
                // stepCount equal to 100. A newly yielded child is stepped in the same call that
                // yields it.
                while ( yielded != null && !Done && ++stepCount < MaxSteps )
                {
                    StepRoutine( yielded );

                    if ( Done )
                        return;

                    // A finished child lets the iterator advance and the next child run within
                    // this Step, while an unfinished child ends the Step.
                    if ( yielded.Done )
                    {
                        MoveNext();
                    }
                    else
                    {
                        return;
                    }
                }

                if ( stepCount == MaxSteps && yielded != null )
                {
                    UnityEngine.Debug.LogErrorFormat( "MethodRoutine reached the max number of steps ({0}), but still encountering a '{1}' that claims to be 'Done'\nTurn on the METHOD_ROUTINE_TEST define to see where it was instantiated.", MaxSteps, yielded.GetType().FullName );
                }
            }
        }

        /// <summary>
        /// Clears yielded first, so an ended iterator or a null yield leaves nothing to step. When
        /// the iterator ends, the routine is marked Completed and Current is not examined.
        /// Otherwise Current is checked for a Return before it is converted into a child.
        /// Exceptions from the iterator body land in the catch.
        /// </summary>
        protected virtual void MoveNext()
        {
            try
            {
                yielded = null;
                if ( enumerator.MoveNext() == false )
                {
                    if ( Done == false )
                    {
                        state = RoutineState.Completed;
                    }
                }

                if ( Done == false )
                {
                    AnalyzeReturn( enumerator.Current );
                }

                if (Done == false)
                {
                    object obj = enumerator.Current;
                    if (obj != null)
                    {
                        yielded = RoutineFactory.Make(obj);
                        if ( yielded != null )
                        {
                            SetOwner( yielded );
                        }
                        else
                        {
                            Throw( new BadYieldException("MethodRoutine: Yielded a value that is not an IRoutine or an IReturn: " + obj.GetType().Name + " " + (obj is Return)), true );
                        }
                    }
                }
            }
            catch ( Exception e ) 
            {
                Throw( e, throws: true );
            }
        }

        protected virtual void AnalyzeReturn( object value ) 
        {
            if (value is Return)
            {
                state = RoutineState.Completed;
            }
        }
    }


    /// <summary>
    /// Its iterator hands back a value by yielding Return&lt;T&gt;. The value is stored in the
    /// Optional exposed as Return, and the routine completes.
    /// </summary>
    public class MethodRoutine<T> : MethodRoutine,
        IReturnRoutine<T>
    {
        protected Optional<T> ret = new Optional<T>();
        public MethodRoutine( IEnumerator enumerator ) : base( enumerator ) { }
        public Optional<T> Return { get { return ret; } }

        /// <summary>
        /// Only an exact Return&lt;T&gt; is accepted. With T = object, yielding
        /// Return&lt;string&gt; raises TypeMismatchException, because the types are compared with
        /// != rather than for assignability. A non-generic Return isn't recognized here, so
        /// MoveNext hands it to Make and reports a BadYieldException.
        /// </summary>
        protected override void AnalyzeReturn( object value )
        {
            if (value == null)
            {
                return;
            }
            Type actualType = value.GetType();
            if (!actualType.IsGenericType || actualType.GetGenericTypeDefinition() != typeof(Return<>))
            {
                return;
            }
            Type[] genericArguments = actualType.GetGenericArguments();
            if (genericArguments.Length != 1)
            {
                return;
            }
            if (genericArguments[0] != typeof(T))
            {
                Throw( new TypeMismatchException("MethodRoutine<T>: Return type does not match expected type!"), true );
                return;
            }
            this.ret.Set(((Return<T>)value).Value);
            state = RoutineState.Completed;
        }
    }
    #endregion

    #region PredicateRoutines

    /// <summary>
    /// Completes on the first Step where condition returns true. The condition is evaluated once
    /// per Step, the first included, so a condition that is already true completes at once. An
    /// exception from condition goes to Throw.
    /// </summary>
    public class PredicateRoutine : BasicRoutine
    {
        private Func<bool> condition;

        public PredicateRoutine( Func<bool> condition )
        {
            if ( condition == null ) 
            {
                Throw( new System.ArgumentNullException( "PredicateRoutine: Value 'condition' is null!" ), true );
                return;
            }

            this.condition = condition;
        }

        public override void Step() 
        {
            if ( Done )
                return;
            try
            {
                if (condition())
                {
                    state = RoutineState.Completed;
                }
            }
            catch ( Exception e ) 
            {
                Throw( e, throws: true );
            }
        }
    }
    #endregion

    #region ReturnRoutines
    public class Return 
    { 
    }

    public class Return<T> : Return
    {
        public Return( T value )
        {
            this.Value = value;
        }
        public T Value
        {
            get;
            private set;
        }
    }
    #endregion

    #region RoutineFactory

    public static class RoutineFactory
    {
        /// <summary>
        /// Null and every UnityEngine.Object, such as a GameObject or a component, are refused.
        /// Make then returns null, which callers treat as an error.
        /// </summary>
        public static bool IsUnsupportedType( object value )
        {
            return value == null || value is UnityEngine.Object;
        }

        /// <summary>
        /// The checks run in order. An object that is already an IRoutine is returned unchanged
        /// even if it is also an IEnumerator or an Action. Only the exact delegate type Action
        /// matches; a Func&lt;T&gt;, an Action&lt;T&gt;, an IEnumerable that isn't an IEnumerator,
        /// or any other type gets null.
        /// </summary>
        public static IRoutine Make( object yielded )
        {
            if ( IsUnsupportedType( yielded ) )
            {
                return null;
            }

            if ( yielded as IRoutine != null )
            {
                return yielded as IRoutine;
            }
            if ( yielded as IEnumerator != null )
            {
                return new MethodRoutine( yielded as IEnumerator );
            }

            if ( yielded as Action != null )
            {
                return new LambdaRoutine( yielded as Action );
            }
            if ( yielded as UnityEngine.AsyncOperation != null )
            {
                return new AsyncRoutine( yielded as UnityEngine.AsyncOperation );
            }
            if ( yielded as EventWaitHandle != null )
            {
                return new EventWaitHandleRoutine( yielded as EventWaitHandle );
            }
            return null;
        }
    }
    #endregion

    #region Routines
    /// <summary>
    /// A top-level list that is not itself a routine. It owns what it adds, steps each routine once
    /// per Update in insertion order, drops those that are done or failed, and hands the first
    /// failure of a pass to ExceptionHandler or rethrows it.
    /// </summary>
    public class Routines
    {
        private class Routine
        {
            public IRoutine routine;
            public Optional<object> marker = new Optional<object>();

            public Routine( IRoutine routine )
            {
                this.routine = routine;
            }

            public Routine( IRoutine routine, object marker )
            {
                this.routine = routine;
                this.marker.Set( marker );
            }
        }

        private List<Routine> routines = new List<Routine>();

        public Routines()
        { 
        }

        public int Count
        {
            get { return routines.Count; }
        }

        public Action<Exception> ExceptionHandler
        {
            get;
            set;
        }

        ~Routines()
        {
            KillAll();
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

        protected void StepRoutine( IRoutine routine )
        {
            if ( routine != null && routine.Owner == this && routine.Done == false )
            {
                routine.Step();
            }
        }

        /// <summary>
        /// Throws ArgumentNullException at once when Make returns null, for example for null, a
        /// UnityEngine.Object or an int. A routine already owned elsewhere is still listed: Update
        /// doesn't step it, but removes it once it is Done or has an Exception.
        /// </summary>
        public IRoutine Add( object value )
        {
            IRoutine routine = RoutineFactory.Make( value );
            if ( routine == null )
            {
                throw new System.ArgumentNullException( "Routines: Unable to create an IRoutine from an object!" );
            }

            SetOwner( routine );
            routines.Add( new Routine( routine ) );
            return routine;
        }

        public IRoutine AddWithMarker( object value, object marker )
        {
            IRoutine routine = RoutineFactory.Make( value );
            if ( routine == null )
            {
                throw new System.ArgumentNullException( "Routines: Unable to create an IRoutine from an object!" );
            }

            SetOwner( routine );
            routines.Add( new Routine( routine, marker ) );
            return routine;
        }


        public void Kill( IRoutine routine )
        {
            KillRoutine( routine );
        }

        public void KillByMarker( object marker )
        {
            for ( int i = 0; i < routines.Count; ++i )
            {
                Routine routine = routines[i];
                // The marker is compared with == on object, which is reference equality, so two
                // separately boxed equal ints never match. Entries added without a marker are
                // skipped.
                if ( routine.marker && routine.marker.Value == marker )
                {
                    KillRoutine( routine.routine );
                }
            }
        }

        public void KillAll()
        {
            for ( int i = 0; i < routines.Count; ++i )
            {
                IRoutine routine = routines[i].routine;
                KillRoutine( routine );
            }
        }

        /// <summary>
        /// Count is re-read on each iteration, so a routine added during a step is stepped in the
        /// same pass. The pass stops at the first routine with an Exception. Removal then covers
        /// the whole list before the exception is handled or rethrown. Example: with [A, B, C] and
        /// B failing, A and B are stepped, C waits for the next Update, B is removed, and B's
        /// exception is reported.
        /// </summary>
        public void Update()
        {
            Exception thrownException = null;
            for (int i = 0; i < routines.Count; ++i)
            {
                IRoutine routine = routines[i].routine;
                StepRoutine( routine );

                // This is checked even when StepRoutine skipped the routine, so a failed routine
                // owned elsewhere is still reported and removed.
                if ( routine.Exception != null )
                {
                    thrownException = routine.Exception;
                    break;
                }
            }
            routines.RemoveAll( routine => routine.routine.Done || routine.routine.Exception != null );

            if ( thrownException != null )
            {
                if ( ExceptionHandler != null )
                {
                    ExceptionHandler( thrownException );
                }
                else
                {
                    throw thrownException;
                }
            }
        }
    }
    #endregion

    #region SequenceRoutine
    /// <summary>
    /// Runs children one after another. Each Step resumes at index and keeps moving on while
    /// children finish. Example: with [action a, one-second TimeRoutine, action b], the first Step
    /// runs a and starts the timer; a Step one second later ends the timer, runs b and completes.
    /// An empty sequence completes on its first Step.
    /// </summary>
    public class SequenceRoutine : ListRoutine
    {
        protected int index = 0;
        public SequenceRoutine() { }
        public SequenceRoutine( params object[] objects )
            : base( objects )
        {
        }

        public override void Step()
        {
            if ( Done )
                return;

            while (index < routines.Count)
            {
                IRoutine routine = routines[index];
                StepRoutine( routine );

                if ( Done )
                    return;

                // A child owned elsewhere isn't stepped here, but the sequence still waits until
                // that child reports Done.
                if ( routine.Done == false )
                {
                    break;
                }
                index++;
            }

            if ( index == routines.Count )
            {
                state = RoutineState.Completed;
            }         
        }
    }
    #endregion

    #region SplitRoutine
    /// <summary>
    /// Runs all children side by side and completes only in a pass where every child is done.
    /// Children that are already done are skipped by StepRoutine but still counted. Example: a
    /// 1-frame and a 3-frame FramesRoutine, first stepped on frame 10, finish together on the Step
    /// at frame 13. An empty split completes on its first Step.
    /// </summary>
    public class SplitRoutine : ListRoutine
    {
        public SplitRoutine() { }
        public SplitRoutine( params object[] objects )
            : base( objects )
        {
        }

        public override void Step()
        {
            if ( Done )
                return;

            int doneCount = 0;
            for ( int i = 0; i < routines.Count; ++i )
            {
                IRoutine routine = routines[i];
                StepRoutine( routine );

                if ( Done )
                    return;

                if ( routine.Done )
                {
                    doneCount++;
                }
            }

            if ( doneCount == routines.Count )
            {
                state = RoutineState.Completed;
            }
        }
    }
    #endregion

    #region TimeRoutine
    /// <summary>
    /// Like CustomTimeRoutine, but it reads UnityEngine.Time.time, Unity's scaled game time in
    /// seconds, as a float. While Time.timeScale is 0 the clock stands still. Example: with delay
    /// 0.5 and the first Step at 2.0, it completes on a Step at 2.5 or later.
    /// </summary>
    public class TimeRoutine : BasicRoutine
    {
        private float m_delay;

        private float m_firstStepTime;
        private bool m_steppedOnce;

        public TimeRoutine( float delay )
        {
            m_delay = delay;
        }

        public override void Step()
        {
            if ( Done )
                return;

            float curTime = UnityEngine.Time.time;
            if ( !m_steppedOnce )
            {
                m_firstStepTime = curTime;
                m_steppedOnce = true;
            }

            if ( ( curTime - m_firstStepTime ) >= m_delay ) 
            {
                state = RoutineState.Completed;
            }
        }
    }
    #endregion

}
