using System.Collections.Generic;

using UnityEngine;

namespace DarkTonic.MasterAudio {
    /// <summary>
    /// This interface is used to help you quickly skin what sounds will respond to Custom Event calls you make.
    /// Write a class that inherits from this interface (see documentation) to use it.
    /// </summary>
    public interface ICustomEventReceiver {
        /// <summary>
        /// Returns whether this receiver subscribes to the given Custom Event.
        /// </summary>
        /// <param name="customEventName">Custom event name.</param>
        bool SubscribesToEvent(string customEventName);

        /// <summary>
        /// This method is called when this Monobehavior is enabled.
        /// IMPORTANT: This gets called in Awake()
        /// </summary>
        void RegisterReceiver();

        /// <summary>
        /// This method is called when this Monobehavior is disabled.
        /// </summary>
        void UnregisterReceiver();

        /// <summary>
        /// This method is called after the receiver is instantiated to determine 
        /// if any events are invalid for this receiver. (bad names!)
        /// When DisableOnIllegalCustomEvents is false, this method should log what events are invalid.
        /// </summary>
        void CheckForIllegalCustomEvents();

        /// <summary>
        /// This method is called when a Custom Event is fired and a receiver is not disabled for the given event name.
        /// </summary>
        /// <param name="customEventName">Custom event name.</param>
        /// <param name="originPoint">Origin point.</param>
        void ReceiveEvent(string customEventName, Vector3 originPoint);

        /// <summary>
        /// Gets all the events this object will respond to and has sound groups.
        /// </summary>
        /// <returns>The all events.</returns>
        IList<AudioEventGroup> GetAllEvents();
    }
}
