namespace Dalrovik.Platform.Notification
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// A Notification object represents a local/remote notification. It contains information such as its unique Id, its type, message, and action if available.
    /// </summary>
    public class Notification
    {
        public Notification()
        {
            // Fields start as empty strings so an instance built by the deserializer, with keys
            // missing from the JSON, still yields non-null strings.
            Id = string.Empty;
            Action = string.Empty;
            Message = string.Empty;
            Category = string.Empty;
            // Starts empty so callers can read Parameters without a null check when the JSON
            // carries no "7" entry.
            Parameters = new Dictionary<string, string>();
        }
        
        /// <summary>
        /// The type of this notification.
        /// </summary>
        [JsonProperty("1")]
        public NotificationType Type { get; set; }

        /// <summary>
        /// The unique identifier is used to reference a single notification in any applicable service function.
        /// </summary>
        [JsonProperty("2")]
        public string Id { get; private set; }

        /// <summary>
        /// Action that will be associated with the notification, and that can be used to figure out what should happen when the user clicks the given notification.
        /// </summary>
        [JsonProperty("3")]
        public string Action { get; set; }

        /// <summary>
        /// Message that will be displayed in the notification.
        /// </summary>
        [JsonProperty("4")]
        public string Message { get; set; }

        /// <summary>
        /// Amount that will be set to the app's badge count once the notification fires.
        /// </summary>
        [JsonProperty("5")]
        public int BadgeCount { get; set; }    
        
        /// <summary>
        /// String used to identify the notification action.
        /// </summary>
        [JsonProperty("6")]
        public string Category { get; set; }
        
        /// <summary>
        /// Dictionary of custom data to be added with the scheduled notification.
        /// </summary>
        [JsonProperty("7")]
        public Dictionary<string, string> Parameters { get; set; }
    }
}
