/*
 * These are the exceptions MethodRoutine raises when a Return<> carries the wrong type or when a
 * yielded value can't become a routine.
 */
using System;

namespace Dalrovik.Platform.Coroutines
{
    public class TypeMismatchException : Exception
    {
        public TypeMismatchException( string message )
            : base( message )
        {
        }
    };

    public class BadYieldException : Exception
    {
        public BadYieldException( string message )
            : base( message )
        {
        }
    }
}
