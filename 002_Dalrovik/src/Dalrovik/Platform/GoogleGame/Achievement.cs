namespace Dalrovik.Platform.GoogleGame
{
    /// <summary>
    /// One achievement as LoadAchievements reads it from JSON.
    /// </summary>
    public class Achievement
    {
    }
}
