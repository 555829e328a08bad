namespace Dalrovik.Platform.Core
{
    /// <summary>
    /// A deep link the application was opened with, read from JSON.
    /// </summary>
    public class DeepLinkData
    {
    }
}
