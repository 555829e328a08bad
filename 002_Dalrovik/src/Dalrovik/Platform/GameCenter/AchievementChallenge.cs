/*
 * Declares an empty type that GetChallenges names as the achievement half of its result.
 */
namespace Dalrovik.Platform.GameCenter
{
    public class AchievementChallenge
    {
    }
}
