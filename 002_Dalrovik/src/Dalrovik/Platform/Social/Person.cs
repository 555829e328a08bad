namespace Dalrovik.Platform.Social
{
    using Newtonsoft.Json;
    
    /// <summary>
    /// The Person class encompasses a player's social network information.
    /// </summary>
    public abstract class Person
    {
        /// <summary>
        /// Protected so only derived types can be created; the numeric JsonProperty keys must match
        /// the names used by the serialized data.
        /// </summary>
        protected Person()
        {
        }
        
        /// <summary>
        /// The unique ID which maps to a single player or friend.
        /// </summary>
        [JsonProperty("1")]
        public string PersonId { get; protected set; }

        /// <summary>
        /// The social alias or social name of the player.
        /// </summary>
        [JsonProperty("2")]
        public string Alias { get; protected set; }

        /// <summary>
        /// The provider ID representing the social provider this person is associated with.
        /// </summary>
        [JsonProperty("3")]
        public string ProviderId { get; protected set; }
    }
}
