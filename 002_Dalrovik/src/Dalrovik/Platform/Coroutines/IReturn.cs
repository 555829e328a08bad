/*
 * Exposes a result of type T wrapped in Optional, so a routine can have no value.
 */
using System.Runtime.InteropServices;
using Dalrovik.Platform.Core;

namespace Dalrovik.Platform.Coroutines
{
    public interface IReturn<T>
    {
        Optional<T> Return
        {
            get;
        }
    }
}
