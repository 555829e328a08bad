/*
 * Json.NET token kinds numbered 0 to 17, with each Start kind paired with an End kind.
 */
namespace Newtonsoft.Json
{
    /// <summary>
    /// Specifies the type of Json token.
    /// </summary>
    public enum JsonToken
    {
        /// <summary>
        /// Default value; a reader reports it before any token has been read.
        /// </summary>
        None = 0,
        StartObject = 1,
        StartArray = 2,
        StartConstructor = 3,
        PropertyName = 4,
        Comment = 5,
        Raw = 6,
        Integer = 7,
        Float = 8,
        String = 9,
        Boolean = 10,
        Null = 11,
        Undefined = 12,
        EndObject = 13,
        EndArray = 14,
        EndConstructor = 15,
        Date = 16,
        Bytes = 17
    }
}
