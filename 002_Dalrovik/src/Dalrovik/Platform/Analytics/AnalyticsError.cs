/*
 * An empty class whose instances carry nothing but their runtime type.
 */
namespace Dalrovik.Platform.Analytics
{
    public class AnalyticsError
    {
    }
}
