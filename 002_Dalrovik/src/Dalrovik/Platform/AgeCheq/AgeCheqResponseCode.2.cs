/*
 * Two integer-backed enums: one describes a parent authorization level, the other the kind of age
 * check to run.
 */
using Dalrovik.Platform.Core;

namespace Dalrovik.Platform.AgeCheq
{
    public enum ParentAuthorization : int
    {
        NotVerified = 0,
        FullyVerified = 1,
        PartiallyVerified = 2,
        AllAllow = 3
    }

    public enum CheckType : int
    {
        Check = 0,
        ThrottledCheck = 1,
        AllAllow = 2
    }
}
