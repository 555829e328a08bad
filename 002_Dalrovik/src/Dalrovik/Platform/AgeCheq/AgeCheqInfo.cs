/*
 * Declares an empty class with no fields, properties or methods.
 */
namespace Dalrovik.Platform.AgeCheq
{
    public class AgeCheqInfo
    {
    }
}
