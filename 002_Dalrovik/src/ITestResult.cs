/*
 * Read-only view of one test's outcome: result state, message, logs, names and id, success and
 * ignore flags, duration and stack trace.
 */
using UnityEngine;
using UnityTest;

public interface ITestResult
{
    TestResultState ResultState { get; } 
    string Message { get; }
    string Logs { get; }
    bool Executed { get; }
    string Name { get; }
    string FullName { get; }
    string Id { get; }
    bool IsSuccess { get; }
    double Duration { get; }
    string StackTrace { get; }
    bool IsIgnored { get; }
}
