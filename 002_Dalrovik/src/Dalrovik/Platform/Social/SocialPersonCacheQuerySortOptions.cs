/*
 * Sort order for person cache queries, whose sort parameters default to None.
 */
namespace Dalrovik.Platform.Social
{
	public enum SocialPersonCacheQuerySortOptions
	{
		None = 0,
		Ascending = 1,
		Descending = 2
	}
}
