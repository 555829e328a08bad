namespace Dalrovik.Platform.Core
{
    /// <summary>
    /// A value that may be unset; it converts to true once Set.
    /// </summary>
    public class Optional<T>
    {
        private bool m_hasValue;

        public T Value { get; private set; }

        public void Set(T value)
        {
            Value = value;
            m_hasValue = true;
        }

        public static implicit operator bool(Optional<T> optional)
        {
            return optional != null && optional.m_hasValue;
        }
    }
}
