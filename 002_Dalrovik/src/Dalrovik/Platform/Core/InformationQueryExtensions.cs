namespace Dalrovik.Platform.Core
{
    /// <summary>
    /// Query forms that leave the caller's value unchanged when the key gives no answer, unlike
    /// IInformationService.Query's out forms.
    /// </summary>
    public static class InformationQueryExtensions
    {
        public static bool Query(this IInformationService service, string key, ref string rval)
        {
            string value;
            if (service.Query(key, out value))
            {
                rval = value;
                return true;
            }
            return false;
        }

        public static bool Query(this IInformationService service, string key, ref bool rval)
        {
            bool value;
            if (service.Query(key, out value))
            {
                rval = value;
                return true;
            }
            return false;
        }
    }
}
