namespace Dalrovik.Platform.Notification
{   
    using System.Collections.Generic;
    
    /// <summary>
    /// The local notification description contains all of the data that can be set when scheduling a new local notification.
    /// </summary>
    public class LocalNotificationDescription
    {
        public LocalNotificationDescription()
        {
            // Starts empty rather than null because ScheduleLocalNotificationAt reads Parameters
            // directly when flattening it into key and value arrays.
            Parameters = new Dictionary<string, string>();
        }

        /// <summary>
        /// Action that will be associated with the notification, and that can be used to figure out what should happen when the user clicks the given notification.
        /// </summary>
        public string Action { get; set; }

        /// <summary>
        /// Message that will be displayed in the notification.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Amount that will be set to the app's badge count once the notification fires.
        /// </summary>
        public int BadgeCount { get; set; }

        /// <summary>
        /// Dictionary of custom data to be added with the scheduled notification.
        /// </summary>
        public Dictionary<string, string> Parameters { get; set; }

        /// <summary>
        /// String used to identify the notification action.
        /// </summary>
        public string Category { get; set; }
    }
}
