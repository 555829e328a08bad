/*
 * Exception carrying a message and optionally an inner cause; it adds no members of its own.
 */
using System;

namespace Dalrovik.Platform
{
    public class RateLimitException : Exception
    {
        public RateLimitException(string message)
            : base(message)
        {
        }

        public RateLimitException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
