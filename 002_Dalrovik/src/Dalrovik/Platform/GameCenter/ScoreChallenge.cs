/*
 * Declares an empty type that GetChallenges names as the score half of its result.
 */
namespace Dalrovik.Platform.GameCenter
{
    public class ScoreChallenge
    {
    }
}
