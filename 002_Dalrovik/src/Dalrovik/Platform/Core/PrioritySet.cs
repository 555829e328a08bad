namespace Dalrovik.Platform.Core
{
    /// <summary>
    /// An ordered list of preferences, the first preferred.
    /// </summary>
    public class PrioritySet<T>
    {
    }
}
