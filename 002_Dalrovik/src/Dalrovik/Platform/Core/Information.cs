/*
 * Information service contract. Advertising info comes either as a ServiceResponse or through an
 * out parameter, with a PlatformError returned. Query overloads read a value by string key into a
 * typed out parameter and return a bool.
 */
using Dalrovik.Platform.Core;

namespace Dalrovik.Platform.Core
{
    public interface IInformationService
    {
        ServiceResponse<InformationResponseCode, AdvertisingInfo> GetAdvertisingInformation();
        PlatformError<InformationResponseCode> GetAdvertisingInformation(out AdvertisingInfo advertisingInfo);
        bool Query(string key, out int rval);
        bool Query(string key, out ulong rval);
        bool Query(string key, out string rval);
        bool Query(string key, out bool rval);
        bool Query(string key, out float rval);
        bool Query(string key, out double rval);
    }

    public enum InformationResponseCode : int
    {
        Invalid = -1,
        RequestInFlight = 1,
        Unavailable = 2,
        InternalError = 3,
        PlatformError = 4
    }
}
