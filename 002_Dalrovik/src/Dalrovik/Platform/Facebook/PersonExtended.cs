/*
 * Declares a Person subclass that adds no members of its own.
 */
namespace Dalrovik.Platform.Facebook
{
    public class PersonExtended : Dalrovik.Platform.Social.Person
    {
    }
}
