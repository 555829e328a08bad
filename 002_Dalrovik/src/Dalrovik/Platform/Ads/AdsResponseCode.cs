/*
 * Result codes for ad requests. Invalid is -1 and Success is 0. The positive values from 1 to 10
 * each name a reason an ad call did not succeed.
 */
using AOT;
using Dalrovik.Platform.Ads;
using Dalrovik.Platform.Coroutines;
using Dalrovik.Platform.Core;
using Dalrovik.Platform.Extensions;
using Dalrovik.Platform.Mpm;
using UnityEngine;



namespace Dalrovik.Platform.Ads
{
    public enum AdsResponseCode : int
    {
        Invalid = -1,
        Success = 0,

        TagNotActive = 1,
        InterstialRequestInFlight = 2,
        AdNotFoundInAdList = 3,
        InvalidAdTagForShowInterstitial= 4,
        Timeout = 5,
        ShowConditionsNotMeet = 6,
        Cancelled = 7,
        InterstitialNotValid = 8,
        InternalError = 9,
        PlatformError = 10
    } 
}
