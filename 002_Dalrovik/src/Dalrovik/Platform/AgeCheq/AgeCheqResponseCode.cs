/*
 * Error codes for age-check requests. Invalid is -1, codes start at 1, and there is no success
 * value.
 */
using Dalrovik.Platform.Core;
using Dalrovik.Platform.Extensions;
using AOT;

namespace Dalrovik.Platform.AgeCheq
{
    public enum AgeCheqResponseCode : int
    {
        Invalid = -1,
        RequestInFlight = 1,
        InternalError = 2,
        PlatformError = 3
    }
}
