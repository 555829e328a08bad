namespace Dalrovik.Platform.Social
{
    using Newtonsoft.Json;

    /// <summary>
    /// Holds one friend's score, deserialized from JSON keyed by short numeric names.
    /// </summary>
    public class FriendScore
    {
        public FriendScore()
        {
        }

        /// <summary>
        /// The Dalrovik unique identifier of the friend having this high scores.
        /// This identifier is protected against tampering and can be trusted in order to identify unique players.
        /// </summary>    
        [JsonProperty("1")]
        public string PersonId { get; set; }

        /// <summary>
        /// The current barrier this friend has reached so far according to the high score being fetched.
        /// </summary>
        [JsonProperty("2")]
        public long Score { get; set; }
    }
}
