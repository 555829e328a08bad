namespace Dalrovik.Platform.Notification
{
    using Dalrovik.Platform.Extensions;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using AOT;
    using Dalrovik.Platform.Core;
    using Newtonsoft.Json;
    
    /// <summary>
    /// The notification service allows you to send both local and remote (a.k.a. push) notifications to your user's device.
    /// </summary>
    public class NotificationService : INotificationService
    {
        /// <summary>
        /// Opaque handle passed to every native call; this class never frees it, so whoever created
        /// it owns it.
        /// </summary>
        private System.IntPtr m_nativeServicePtr;

        /// <summary>
        /// All entry points live in the native "game" library; enum arguments are passed as int, so
        /// enum values must match the native side.
        /// </summary>
        [DllImport("game", EntryPoint = "BFNotificationRegisterForNotifications")]
        private static extern void BFNotificationRegisterForNotifications(System.IntPtr nativeServicePtr, System.IntPtr handle, OnRegisterForNotificationsDelegate callback, int registrationType);

        [DllImport("game", EntryPoint = "BFNotificationUserAllowsLocalNotifications")]
        private static extern int BFNotificationUserAllowsLocalNotifications(System.IntPtr nativeServicePtr);

        [DllImport("game", EntryPoint = "BFNotificationUserAllowsRemoteNotifications")]
        private static extern int BFNotificationUserAllowsRemoteNotifications(System.IntPtr nativeServicePtr);

        [DllImport("game", EntryPoint = "BFNotificationAreRemoteNotificationsAvailable")]
        private static extern int BFNotificationAreRemoteNotificationsAvailable(System.IntPtr nativeServicePtr);

        [DllImport("game", EntryPoint = "BFNotificationsIsRegisteredForRemoteNotifications")]
        private static extern int BFNotificationsIsRegisteredForRemoteNotifications(System.IntPtr nativeServicePtr);

        [DllImport("game", EntryPoint = "BFNotificationGetLaunchNotification")]
        private static extern void BFNotificationGetLaunchNotification(System.IntPtr nativeServicePtr, System.IntPtr handle, OnNotificationListDelegate callback);

        [DllImport("game", EntryPoint = "BFNotificationNumberOfReceivedNotifications")]
        private static extern int BFNotificationNumberOfReceivedNotifications(System.IntPtr nativeServicePtr, int notificationType);

        [DllImport("game", EntryPoint = "BFNotificationGetReceivedNotifications")]
        private static extern int BFNotificationGetReceivedNotifications(System.IntPtr nativeServicePtr, System.IntPtr handle, OnNotificationListDelegate callback, int notificationType);

        [DllImport("game", EntryPoint = "BFNotificationConsumeReceivedNotification")]
        private static extern void BFNotificationConsumeReceivedNotification(System.IntPtr nativeServicePtr, string id);

        [DllImport("game", EntryPoint = "BFNotificationConsumeAllReceivedNotifications")]
        private static extern void BFNotificationConsumeAllReceivedNotifications(System.IntPtr nativeServicePtr, int notificationType);

        /// <summary>
        /// Action and message are sent as UTF-16 with explicit lengths; the fire time is whole
        /// seconds since the Unix epoch as a 32-bit unsigned value.
        /// </summary>
        [DllImport("game", EntryPoint = "BFNotificationScheduleLocalNotificationAt")]
        private static extern PlatformErrorInternal BFNotificationScheduleLocalNotificationAt(System.IntPtr nativeServicePtr, uint epochTimeSeconds,
                                                                                             [MarshalAs(UnmanagedType.LPWStr)] string action, int actionLength,
                                                                                             [MarshalAs(UnmanagedType.LPWStr)] string message, int messageLength,
                                                                                             int badgeCount, string[] parameterKeys, string[] parameterValues,
                                                                                             int parameterCount, string category);

        [DllImport("game", EntryPoint = "BFNotificationGetScheduledLocalNotifications")]
        private static extern void BFNotificationGetScheduledLocalNotifications(System.IntPtr nativeServicePtr, System.IntPtr handle, OnNotificationListDelegate callback);

        [DllImport("game", EntryPoint = "BFNotificationCancelScheduledLocalNotification")]
        private static extern void BFNotificationCancelScheduledLocalNotification(System.IntPtr nativeServicePtr, string id);

        [DllImport("game", EntryPoint = "BFNotificationCancelScheduledLocalNotifications")]
        private static extern void BFNotificationCancelScheduledLocalNotifications(System.IntPtr nativeServicePtr);

        [DllImport("game", EntryPoint = "BFNotificationWaitForNextLocalNotification")]
        private static extern void BFNotificationWaitForNextLocalNotification(System.IntPtr nativeServicePtr, System.IntPtr handle, OnWaitForNextNotificationDelegate callback);

        [DllImport("game", EntryPoint = "BFNotificationGetPushToken")]
        private static extern void BFNotificationGetPushToken(System.IntPtr nativeServicePtr, System.IntPtr handle, OnGetStringDelegate callback);

        [DllImport("game", EntryPoint = "BFNotificationGetPushType")]
        private static extern void BFNotificationGetPushType(System.IntPtr nativeServicePtr, System.IntPtr handle, OnGetStringDelegate callback);

        [DllImport("game", EntryPoint = "BFNotificationWaitForNextRemoteNotification")]
        private static extern void BFNotificationWaitForNextRemoteNotification(System.IntPtr nativeServicePtr, System.IntPtr handle, OnWaitForNextNotificationDelegate callback);

        [DllImport("game", EntryPoint = "BFNotificationSetBadgeCount")]
        private static extern void BFNotificationSetBadgeCount(System.IntPtr nativeServicePtr, int badgeCount);

        [DllImport("game", EntryPoint = "BFNotificationGetBadgeCount")]
        private static extern int BFNotificationGetBadgeCount(System.IntPtr nativeServicePtr);

        public NotificationService(System.IntPtr nativeServicePtr)
        {
            m_nativeServicePtr = nativeServicePtr;
        }
        
        /// <summary>
        /// Retrieves the unique service identifier for the Notification service.
        /// </summary>
        public static string ServiceId
        {
            get { return "notification"; }
        }

        /// <summary>
        /// Native code may call this on another thread; the attribute lets AOT builds such as
        /// IL2CPP marshal a static method as a function pointer.
        /// </summary>
        [MonoPInvokeCallback(typeof(OnRegisterForNotificationsDelegate))]
        private static void OnRegisterForNotificationsCallback(System.IntPtr handle, PlatformErrorInternal error)
        {
            // A handle that no longer maps to a live response yields null, and the result is then
            // dropped.
            var response = ServiceResponseHandle<NotificationResponseCode>.ServiceResponseHandleFromIntPtr(handle);
            if (response != null)
            {
                response.Fulfill(PlatformError<NotificationResponseCode>.MakeFromInternal(error));
            }
        }

        /// <summary>
        /// The handle wraps a GCHandle to the caller's tuple; native code must call this before the
        /// native function returns, because the caller frees the handle right after.
        /// </summary>
        [MonoPInvokeCallback(typeof(OnNotificationListDelegate))]
        private static void OnNotificationListCallback(System.IntPtr handle, int jsonBytesLength, System.IntPtr jsonBytes)
        {
            if (handle != System.IntPtr.Zero)
            {
                var gcHandle = (GCHandle)handle;
                var tuple = (Tuple<List<Notification>>)gcHandle.Target;
                // With length zero the tuple keeps its starting value: null for the launch
                // notification, an empty list for the other queries.
                if (jsonBytesLength > 0)
                {
                    string json = MarshalExtensions.IntPtrByteArrayToString(jsonBytes, jsonBytesLength);
                    // Replaces the caller's list outright, so the result is whatever JSON arrived,
                    // possibly null if the JSON is "null".
                    tuple.Item1 = JsonConvert.DeserializeObject<List<Notification>>(json);
                }
            }
        }

        [MonoPInvokeCallback(typeof(OnWaitForNextNotificationDelegate))]
        private static void OnWaitForNextNotificationCallback(System.IntPtr handle, PlatformErrorInternal error, int notificationCount)
        {
            // Carries both the error and the count of unconsumed notifications at the moment the
            // wait ended.
            var response = ServiceResponseHandle<NotificationResponseCode, int>.ServiceResponseHandleFromIntPtr(handle);
            if (response != null)
            {
                response.Fulfill(PlatformError<NotificationResponseCode>.MakeFromInternal(error), notificationCount);
            }
        }

        [MonoPInvokeCallback(typeof(OnGetStringDelegate))]
        private static void OnGetStringCallback(System.IntPtr handle, int stringBytesLength, System.IntPtr stringBytes)
        {
            if (handle != System.IntPtr.Zero)
            {
                var gcHandle = (GCHandle)handle;
                var tuple = (Tuple<string>)gcHandle.Target;
                // An empty or absent string leaves Item1 null, so callers see null rather than an
                // empty string.
                if (stringBytesLength > 0)
                {
                    tuple.Item1 = MarshalExtensions.IntPtrByteArrayToString(stringBytes, stringBytesLength);
                }
            }
        }
        
        /// <summary>
        /// Must be called before attempting to display any notifications.
        /// </summary>
        /// <param name="type">Determines the types of notifications that should be registered.</param>
        /// <returns>ServiceResponse indicating whether the registration was successful.</returns>
        public ServiceResponse<NotificationResponseCode> RegisterForNotifications(NotificationRegistrationType type)
        {
            var response = new ServiceResponseHandle<NotificationResponseCode>();
            
            // Returns at once; the response is fulfilled later when native code invokes the
            // callback with the same handle.
            BFNotificationRegisterForNotifications(m_nativeServicePtr, response.GCHandleAsIntPtr, OnRegisterForNotificationsCallback, (int)type);

            return response.ServiceResponse;
        }
        
        /// <summary>
        /// Whether the user allows this app to show local notifications.
        /// </summary>
        /// <returns>True if user allows this app to show local notifications, false otherwise.</returns>
        public bool UserAllowsLocalNotifications()
        {
            return BFNotificationUserAllowsLocalNotifications(m_nativeServicePtr).ToBool();
        }
        
        /// <summary>
        /// Whether the user allows this app to show remote notifications.
        /// </summary>
        /// <returns>True if user allows this app to show remote notifications, false otherwise.</returns>
        public bool UserAllowsRemoteNotifications()
        {
            return BFNotificationUserAllowsRemoteNotifications(m_nativeServicePtr).ToBool();
        }
        
        /// <summary>
        /// Whether or not remote notifications are available on this platform.
        /// </summary>
        /// <remarks>
        /// If false, it means push notifications are not supported on this platform and current configuration.
        /// </remarks>
        /// <returns>True if push notifications are supported on this platform, false otherwise.</returns>
        public bool AreRemoteNotificationsAvailable()
        {
            return BFNotificationAreRemoteNotificationsAvailable(m_nativeServicePtr).ToBool();
        }
        
        /// <summary>
        /// Whether or not this app is registered to receive remote notifications.
        /// </summary>
        /// <returns>True if this app is registered to receive notifications, false otherwise</returns>
        public bool IsRegisteredForRemoteNotifications()
        {
            return BFNotificationsIsRegisteredForRemoteNotifications(m_nativeServicePtr).ToBool();
        }
        
        /// <summary>
        /// Returns the notification received when the application is launched, or returns null if the application was not launched via notification.
        /// </summary>
        /// <returns>The notification received at app launch time, or null if the application was not launched via notification.</returns>
        public Notification GetLaunchNotification()
        {
            // Starts null so an app not launched from a notification returns null instead of an
            // empty list.
            var tuple = new Tuple<List<Notification>>(null);
            
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(tuple);
            // The callback runs during this call, which is why the handle can be freed on the next
            // line.
            BFNotificationGetLaunchNotification(m_nativeServicePtr, (System.IntPtr)handle, OnNotificationListCallback); 
            handle.Free();

            Notification notification = null;
            if (tuple.Item1 != null)
            {
                // Only the first entry is used; an empty JSON list would throw here, so native
                // code is expected to send either nothing or one item.
                notification = tuple.Item1[0];
            }

            return notification;
        }
        
        /// <summary>
        /// Returns the number of notifications that are currently buffered in the plugin or not yet consumed.
        /// </summary>
        /// <param name="type">Notifications type to filter by.</param>
        /// <returns>Number of buffered notifications that are filtered by the given type.</returns>
        public int NumberOfReceivedNotifications(NotificationType type)
        {
            return BFNotificationNumberOfReceivedNotifications(m_nativeServicePtr, (int)type);
        }
        
        /// <summary>
        /// Retrieves a list containing all notifications that are currently buffered in the plugin and not yet consumed.
        /// </summary>
        /// <param name="type">Notifications type to filter by.</param>
        /// <returns>A list of buffered notifications that are filtered by the given type.</returns>
        public List<Notification> GetReceivedNotifications(NotificationType type)
        {
            // Starting with an empty list means no buffered notifications gives an empty list, not
            // null.
            var tuple = new Tuple<List<Notification>>(new List<Notification>());
            
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(tuple);
            BFNotificationGetReceivedNotifications(m_nativeServicePtr, (System.IntPtr)handle, OnNotificationListCallback, (int)type); 
            handle.Free();

            return tuple.Item1;
        }
        
        /// <summary>
        /// Removes the given notification from the buffer of un-consumed incoming notifications.
        /// </summary>
        public void ConsumeReceivedNotification(Notification notification)
        {
            // Only the Id is sent; a notification whose Id is null or empty will not match any
            // buffered entry.
            BFNotificationConsumeReceivedNotification(m_nativeServicePtr, notification.Id);
        }
        
        /// <summary>
        /// Removes all notifications that are filtered by the given type, from the buffer of un-consumed incoming notifications.
        /// </summary>
        /// <param name="type">Notifications type to filter by.</param>
        public void ConsumeAllReceivedNotifications(NotificationType type)
        {
            BFNotificationConsumeAllReceivedNotifications(m_nativeServicePtr, (int)type);
        }
        
        /// <summary>
        /// Schedules a local notification to be fired in the given amount of time from now.
        /// </summary>
        /// <param name="timeSpan">Amount of time from now to fire the notification.</param>
        /// <param name="notificationDescription">A notification description containing custom settings for the notification.</param>
        /// <returns>PlatformError indicating whether the notification was successfully scheduled.</returns>
        public PlatformError<NotificationResponseCode> ScheduleLocalNotificationIn(System.TimeSpan timeSpan, LocalNotificationDescription notificationDescription)
        {
            // Local time is used; ToUnixTime is expected to turn it into the right epoch instant,
            // e.g. now plus 2 hours gives a fire time 7200 seconds later.
            System.DateTime fireDate = System.DateTime.Now + timeSpan;
            return ScheduleLocalNotificationAt(fireDate, notificationDescription);
        }
        
        /// <summary>
        /// Schedules a local notification to be fired at the given DateTime.
        /// </summary>
        /// <param name="time">DateTime to schedule the notification for.</param>
        /// <param name="notificationDescription">A notification description containing custom settings for the notification.</param>
        /// <returns>PlatformError indicating whether the notification was successfully scheduled.</returns>
        public PlatformError<NotificationResponseCode> ScheduleLocalNotificationAt(System.DateTime time, LocalNotificationDescription notificationDescription)
        {
            string[] keys;
            string[] values;
            int size;
            
            // Splits the dictionary into parallel arrays of equal length; size gives how many
            // pairs native code should read.
            notificationDescription.Parameters.ToArrays(out size, out keys, out values);
            
            // Casting to uint wraps dates before 1970 and limits fire times to before 2106.
            var platformError = BFNotificationScheduleLocalNotificationAt(m_nativeServicePtr, (uint)time.ToUnixTime(),
                                                                          notificationDescription.Action,
                                                                          notificationDescription.Action.NullSafeLength(),
                                                                          notificationDescription.Message,
                                                                          notificationDescription.Message.NullSafeLength(),
                                                                          notificationDescription.BadgeCount,
                                                                          keys, values, size, notificationDescription.Category);
            
            return PlatformError<NotificationResponseCode>.MakeFromInternal(platformError);
        }
        
        /// <summary>
        /// Retrieves all local notifications that are currently scheduled to be fired in the future.
        /// </summary>
        /// <returns>A list of scheduled local notifications, or an empty list if there are no scheduled local notifications found.</returns>
        public List<Notification> GetScheduledLocalNotifications()
        {
            var tuple = new Tuple<List<Notification>>(new List<Notification>());
            
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(tuple);
            BFNotificationGetScheduledLocalNotifications(m_nativeServicePtr, (System.IntPtr)handle, OnNotificationListCallback); 
            handle.Free();

            return tuple.Item1;
        }
        
        /// <summary>
        /// Cancels the scheduled notification corresponding to the given notification.
        /// </summary>
        public void CancelScheduledLocalNotification(Notification notification)
        {
            // Native code matches by Id alone, so a Notification from
            // GetScheduledLocalNotifications is the normal source.
            BFNotificationCancelScheduledLocalNotification(m_nativeServicePtr, notification.Id);
        }
        
        /// <summary>
        /// Cancels all currently scheduled local notifications.
        /// </summary>
        public void CancelScheduledLocalNotifications()
        {
            BFNotificationCancelScheduledLocalNotifications(m_nativeServicePtr);
        }
        
        /// <summary>
        /// Wait for the next local notification to come in.
        /// </summary>
        /// <returns>ServiceResponse indicating the result of the wait operation, and count of all unconsumed notifications.</returns>
        public ServiceResponse<NotificationResponseCode, int> WaitForNextLocalNotification()
        {
            var response = new ServiceResponseHandle<NotificationResponseCode, int>();
            
            // Completes only when a local notification arrives or the wait fails, so the response
            // may stay pending for a long time.
            BFNotificationWaitForNextLocalNotification(m_nativeServicePtr, response.GCHandleAsIntPtr, OnWaitForNextNotificationCallback); 

            return response.ServiceResponse;
        }
        
        /// <summary>
        /// Retrieves the unique push token used for sending subsequent remote notifications.
        /// </summary>
        /// <returns>String representation of the push token, or null if the token is unavailable.</returns>
        public string GetPushToken()
        {
            // The callback fills Item1 synchronously; if native code sends no bytes the token
            // stays null.
            var tuple = Tuple.Create<string>(null);
            
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(tuple);
            BFNotificationGetPushToken(m_nativeServicePtr, (System.IntPtr)handle, OnGetStringCallback); 
            handle.Free();
            
            return tuple.Item1;
        }
        
        /// <summary>
        /// Retrieves the push type chosen or assigned by the push notification service.
        /// </summary>
        /// <returns>String representation of the push type, or null if there was an error retrieving the push type.</returns>
        /// <remarks>This function is currently only supported on iOS.</remarks>
        public string GetPushType()
        {
            var tuple = Tuple.Create<string>(null);
            
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(tuple);
            BFNotificationGetPushType(m_nativeServicePtr, (System.IntPtr)handle, OnGetStringCallback); 
            handle.Free();
            
            return tuple.Item1;
        }
        
        /// <summary>
        /// Wait for the next remote notification to come in.
        /// </summary>
        /// <returns>ServiceResponse indicating the result of the wait operation, and count of all unconsumed notifications.</returns>
        public ServiceResponse<NotificationResponseCode, int> WaitForNextRemoteNotification()
        {
            var response = new ServiceResponseHandle<NotificationResponseCode, int>();
            
            BFNotificationWaitForNextRemoteNotification(m_nativeServicePtr, response.GCHandleAsIntPtr, OnWaitForNextNotificationCallback); 

            return response.ServiceResponse;
        }
        
        /// <summary>
        /// Set the badge count on the app icon. The badge count will be cleared if 0 is passed.
        /// </summary>
        /// <param name="badgeCount">New badge count.</param>
        /// <remarks>This function is currently only supported on Android and iOS.</remarks>
        public void SetBadgeCount(int badgeCount)
        {
            // Passing 0 clears the badge; negative values go to native code unchecked.
            BFNotificationSetBadgeCount(m_nativeServicePtr, badgeCount);
        }
        
        /// <summary>
        /// Get the current badge count on the app icon.
        /// </summary>
        /// <returns>Current badge count.</returns>
        /// <remarks>This function is currently only supported on Android and iOS.</remarks>
        public int GetBadgeCount()
        {
            return BFNotificationGetBadgeCount(m_nativeServicePtr);
        }

        /// <summary>
        /// Private delegates whose signatures must match the native function pointer types exactly.
        /// </summary>
        private delegate void OnGetStringDelegate(System.IntPtr handle, int stringBytesLength, System.IntPtr stringBytes);

        private delegate void OnNotificationListDelegate(System.IntPtr handle, int jsonBytesLength, System.IntPtr jsonBytes);

        private delegate void OnRegisterForNotificationsDelegate(System.IntPtr handle, PlatformErrorInternal error);

        private delegate void OnWaitForNextNotificationDelegate(System.IntPtr handle, PlatformErrorInternal error, int notificationCount);
    }
}
