/*
 * Reference-type tuples with settable items, so code that holds the object, such as a callback
 * that reaches it through a GCHandle, can fill an item after creation; the Create helpers infer
 * the type arguments.
 */
namespace Dalrovik.Platform.Core
{
    /// <summary>
    /// Mutable boxes: a callback reached through a GCHandle fills in their items.
    /// </summary>
    public static class Tuple
    {
        public static Tuple<T1> Create<T1>(T1 item1)
        {
            return new Tuple<T1>(item1);
        }

        public static Tuple<T1, T2> Create<T1, T2>(T1 item1, T2 item2)
        {
            return new Tuple<T1, T2>(item1, item2);
        }
    }

    public class Tuple<T1>
    {
        public Tuple(T1 item1)
        {
            Item1 = item1;
        }

        /// <summary>
        /// Settable so the callback can write the result into a box the caller already holds.
        /// </summary>
        public T1 Item1 { get; set; }
    }

    public class Tuple<T1, T2>
    {
        public Tuple(T1 item1, T2 item2)
        {
            Item1 = item1;
            Item2 = item2;
        }

        public T1 Item1 { get; set; }

        public T2 Item2 { get; set; }
    }
}
