/*
 * Integer-backed enums for the Facebook integration. They cover response codes with -1 as Invalid,
 * a filter for app requests, profile photo sizes, and share modes. Share modes come as one
 * link-content mode plus separate dialog modes for Android and iOS.
 */
using Dalrovik.Platform.Core;

namespace Dalrovik.Platform.Facebook
{
    public enum FacebookResponseCode : int
    {
        Invalid = -1,
        NotAuthenticated = 1,
        PermissionDenied = 2,
        Cancelled = 3,
        RequestInFlight = 4,
        NotSupported = 5,
        NotConnectedToNetwork = 6,
        UsageError = 7,
        InternalError = 8,
        PlatformError = 9,
    }

    public enum AppRequestFilter : int
    {
        None = 0,
        RecognizedUsers = 1,
        NonRecognizedUsers = 2
    }

    public enum FacebookPhotoSize : int
    {
        Square = 0,
        Small = 1,
        Normal = 2,
        Large = 3
    }

    public enum FacebookShareLinkContentMode : int
    {
        ShareDialog = 0,
        MessageDialog = 1,
        NoUI = 2
    }

    public enum FacebookAndroidShareDialogMode : int
    {
        Native = 0,
        Web = 1,
        Feed = 2
    }

    public enum FacebookiOSShareDialogMode : int
    {
        ShareSheet = 0,
        Web = 1,
        FeedWeb = 2
    }
}
