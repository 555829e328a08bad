/*
 * Requested photo size; the default value 0 is Square.
 */
namespace Dalrovik.Platform.Social
{
	public enum PhotoSize
	{
		Square = 0,
		Small = 1,
		Normal = 2,
		Large = 3
	}
}
