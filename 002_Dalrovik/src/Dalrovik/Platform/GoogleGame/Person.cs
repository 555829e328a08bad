/*
 * Defines the GoogleGame variant of the shared social Person, which GoogleGameService parses from
 * native JSON and registers under "gg".
 */
namespace Dalrovik.Platform.GoogleGame
{
    public sealed class Person : Dalrovik.Platform.Social.Person
    {
        public Person()
        {
        }

        public override string ToString()
        {
            return string.Format("GoogleGame.Person - PersonId: {0} | Alias: {1}",
                                 PersonId,
                                 Alias);
        }
    }
}
