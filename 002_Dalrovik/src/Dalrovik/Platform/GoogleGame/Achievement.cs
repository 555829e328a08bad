namespace Dalrovik.Platform.GoogleGame
{
    using Newtonsoft.Json;

    /// <summary>
    /// One achievement as LoadAchievements reads it from JSON.
    /// </summary>
    public class Achievement
    {
        /// <summary>
        /// The achievement's key, as UnlockAchievement was given it.
        /// </summary>
        [JsonProperty("1")]
        public string Key { get; set; }

        /// <summary>
        /// Whether the player has unlocked it.
        /// </summary>
        [JsonProperty("3")]
        public bool Unlocked { get; set; }
    }
}
