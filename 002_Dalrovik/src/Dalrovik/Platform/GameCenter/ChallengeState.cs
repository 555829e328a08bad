/*
 * Challenge status values; the default value 0 is Pending, not Invalid.
 */
namespace Dalrovik.Platform.GameCenter
{
	public enum ChallengeState
	{
		Invalid = -1,
		Pending = 0,
		Completed = 1,
		Declined = 2
	}
}
