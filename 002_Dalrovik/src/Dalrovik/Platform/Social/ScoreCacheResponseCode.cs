/*
 * Score cache outcome codes; UnknownError sits at -1 instead of Invalid.
 */
namespace Dalrovik.Platform.Social
{
	public enum ScoreCacheResponseCode
	{
		UnknownError = -1,
		Success = 0,
		ProviderDoesNotExist = 1
	}
}
