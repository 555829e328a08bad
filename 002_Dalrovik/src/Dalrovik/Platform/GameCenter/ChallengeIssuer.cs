/*
 * Tells whether a challenge was sent by the local player or by another player.
 */
namespace Dalrovik.Platform.GameCenter
{
	public enum ChallengeIssuer
	{
		Me = 0,
		Them = 1
	}
}
