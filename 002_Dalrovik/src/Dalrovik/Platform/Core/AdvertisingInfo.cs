/*
 * Holds the advertising id that InformationService fills from a native answer.
 */
namespace Dalrovik.Platform.Core
{
    public class AdvertisingInfo
    {
        public string AdvertisingId { get; set; }
    }
}
