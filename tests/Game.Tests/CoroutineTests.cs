/*
 * Tests the coroutine library through a Routines scheduler: each test adds routines, advances them
 * one step per Update call, and then checks logs, routine states and the scheduler's Count. Waits
 * are ended by hand between updates, by flipping a captured flag, setting UnityEngine.Time.time or
 * setting an AsyncOperation's isDone. The exception tests check two paths: Catch and Finally
 * handlers run for a child's exception, and an exception nobody catches goes to the scheduler's
 * ExceptionHandler and ends the routine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalrovik.Platform.Coroutines;
using Xunit;

public class CoroutineTests
{
    [Fact]
    public void SequenceRunsChildrenInOrderAndWaitsOnAPredicate()
    {
        var log = new List<string>();
        bool go = false;
        var routines = new Routines();
        // A lambda has no delegate type of its own, so the Action casts give it one. On the first
        // update "a" runs and the sequence stops at the predicate while go is false, so "b" has to
        // wait for the second update.
        routines.Add(new SequenceRoutine((Action)(() => log.Add("a")), new PredicateRoutine(() => go), (Action)(() => log.Add("b"))));

        routines.Update();
        Assert.Equal(new[] { "a" }, log);

        go = true;
        routines.Update();
        Assert.Equal(new[] { "a", "b" }, log);
        // Once the sequence has finished, the scheduler drops it, so Count is back to zero.
        Assert.Equal(0, routines.Count);
    }

    [Fact]
    public void SplitEndsWhenTheTimeWaitAndTheAsyncOperationAreBothDone()
    {
        UnityEngine.Time.time = 0f;
        var operation = new UnityEngine.AsyncOperation();
        var routines = new Routines();
        IRoutine split = routines.Add(new SplitRoutine(new TimeRoutine(1f), operation));

        routines.Update();
        UnityEngine.Time.time = 1f;
        routines.Update();
        // At time 1 the one-second wait has run out, but the split still isn't done because the
        // operation isn't done; both must finish.
        Assert.False(split.Done);

        operation.isDone = true;
        routines.Update();
        Assert.Equal(RoutineState.Completed, split.State);
    }

    /// <summary>
    /// Yields null once and then a Return&lt;int&gt; holding 42, so the method routine gets its
    /// result only on the second update.
    /// </summary>
    private static IEnumerator Answer()
    {
        yield return null;
        yield return new Return<int>(42);
    }

    [Fact]
    public void MethodRoutineReturnsItsValue()
    {
        var routine = new MethodRoutine<int>(Answer());
        var routines = new Routines();
        routines.Add(routine);

        routines.Update();
        // After one update the enumerator has only yielded null, so Return still tests false.
        Assert.False(routine.Return);

        routines.Update();
        Assert.True(routine.Done);
        Assert.True(routine.Return);
        Assert.Equal(42, routine.Return.Value);
    }

    [Fact]
    public void CatchAndFinallyHandleAChildsException()
    {
        Exception caught = null;
        bool finallyRan = false;
        var routine = new ExceptionRoutine((Action)(() => throw new InvalidOperationException()))
            .Catch<InvalidOperationException>(e => caught = e)
            .Finally(() => finallyRan = true);
        var routines = new Routines();
        routines.Add(routine);

        routines.Update();

        Assert.IsType<InvalidOperationException>(caught);
        Assert.True(finallyRan);
        Assert.Equal(RoutineState.Completed, routine.State);
    }

    private static IEnumerator FailThenLog(List<string> log)
    {
        // The yielded Action throws when the scheduler runs it, so the line that adds "after" is
        // never reached.
        yield return (Action)(() => throw new InvalidOperationException());
        log.Add("after");
    }

    [Fact]
    public void AnUncaughtExceptionEndsTheRoutineAndReachesTheHandler()
    {
        var log = new List<string>();
        Exception handled = null;
        var routines = new Routines { ExceptionHandler = e => handled = e };
        IRoutine routine = routines.Add(FailThenLog(log));

        routines.Update();
        // The second Update checks that the failed routine doesn't resume, which the empty log and
        // the zero Count confirm.
        routines.Update();

        Assert.IsType<InvalidOperationException>(handled);
        Assert.True(routine.Done);
        Assert.Empty(log);
        Assert.Equal(0, routines.Count);
    }

    [Fact]
    public void KillEndsTheRoutineAndItsChildren()
    {
        var child = new PredicateRoutine(() => false);
        var routines = new Routines();
        IRoutine sequence = routines.Add(new SequenceRoutine(child));

        routines.Update();
        // The child predicate never turns true, so only the kill ends the sequence; the kill also
        // marks the child Killed, and the next Update removes the sequence.
        routines.Kill(sequence);
        routines.Update();

        Assert.Equal(RoutineState.Killed, sequence.State);
        Assert.Equal(RoutineState.Killed, child.State);
        Assert.Equal(0, routines.Count);
    }
}
