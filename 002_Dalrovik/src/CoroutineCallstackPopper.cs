/*
 * An empty disposable: its constructor and Dispose do nothing, and MethodRoutine.Step wraps its
 * stepping in one.
 */
using System;

public class CoroutineCallstackPopper : IDisposable 
{
	public CoroutineCallstackPopper() {}
	public void Dispose() {}
}
