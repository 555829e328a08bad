namespace Dalrovik.Platform.Coroutines
{
    /// <summary>
    /// A routine that ends with a typed result.
    /// </summary>
    public interface IReturnRoutine<T> : IRoutine, IReturn<T>
    {
    }
}
