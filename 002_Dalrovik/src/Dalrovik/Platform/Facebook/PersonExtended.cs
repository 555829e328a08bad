namespace Dalrovik.Platform.Facebook
{
    public class PersonExtended
    {
    }
}
