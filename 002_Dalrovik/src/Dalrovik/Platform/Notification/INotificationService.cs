using System;
using System.Collections.Generic;
using Dalrovik.Platform.Core;

namespace Dalrovik.Platform.Notification
{
	/// <summary>
	/// Service that manages the registration, reception, scheduling of local and remote notifications.
	///
	/// On OSX updating a game to a new version that contains added code to the AppDelegate will cause a
	/// problem with playing changes to our existing OSX library's DidReceiveRemoteNotification and DidReceiveLocalNotification,
	/// unless you react properly, see:
	///
	///	Updating Games With New Dalrovik Versions
	/// On OSX, any time new notification code is introduced (files added to OSXNotifications.cs, OSXNotificationsAppDelegate.cs, OSXRemoteNotificationRegistrationCallback.cs, ...), it is necessary to update the Xcode project manually. There are a couple of different ways to do this, see below. If you forget to do either, CI compiles for OSX will fail with linker errors relating to OSSystemNotificationCenter.
	///	1) The simplest, but takes the longest to build, is just to close XCode, delete your Build directory, and the Info.plist. When you build again, they will be recreated. This takes a long time to build because iOS native code will be built as well.
	///	2) Open XCode. Make sure you have all of the OSX libraries listed on the left (ex: MacMediaPlayer, MacNotifications, ...). If not, right click and add the files manually. If they have a warning sign next to them, right click and delete the old reference, then add new files again. Now go into the Compile Sources list under build phases of the Unity-iPhone project and choose + to add the new files. You can skip this step if you already have the library since we decided not to remove library entries if a new library is added.
	///
	/// THEN
	/// 	In the App delegate you have to add the following:
	///		Under DidReceiveRemoteNotification (or add it if you haven't already):
	///     OSXNotifications.Instance.DidReceiveRemoteNotification (ref userInfo);
	///
	///		Under DidReceiveLocalNotification (or add it if you haven't already):
	///     OSXNotifications.Instance.DidReceiveLocalNotification (ref notification);
	///
	///		Additionally add this to your DidFailToRegisterForRemoteNotificationWithError (or add one if you haven't already):
	///     OSXNotifications.Instance.DidFailToRegisterForRemoteNotificationWithError (ref error);
	/// </summary>
	public interface INotificationService
	{
		/// <summary>
		/// Registers for notifications.
		/// </summary>
		/// <param name="type">Type of notifications to register for (local only, or local and remote (push)).</param>
		ServiceResponse<NotificationResponseCode> RegisterForNotifications( NotificationRegistrationType type );

		/// <summary>
		/// Determine whether the user is allowing local notifications on this device.
		/// </summary>
		bool UserAllowsLocalNotifications();

		/// <summary>
		/// Determine whether the user is allowing remote (push) notifications on this device.
		/// 
		/// This check returns true even if your game hasn't asked for permissions (indeterminate state).
		/// In order to determine whether you've asked for permissions use IsRegisteredForRemoteNotifications().
		/// </summary>
		bool UserAllowsRemoteNotifications();

		/// <summary>
		/// Determine whether remote (push) notifications are available on this device.
		/// Another way to state this is to ask if this is an iOS or OSX device with
		/// Internet access. Remote notifications are not currently supported on
		/// iOS simulator or OSX emulator.
		/// </summary>
		bool AreRemoteNotificationsAvailable();

		/// <summary>
		/// Determine whether the user is allowing local notifications on this device.
		/// </summary>
		bool IsRegisteredForRemoteNotifications();

		/// <summary>
		/// Gets the launch notification. If there was no launch notification, parameterSet.Count is 0.
		/// </summary>
		Notification GetLaunchNotification();

		/// <summary>
		/// The number of unconsumed notifications of the specified type
		/// </summary>
		/// <returns>Number of notifications.</returns>
		/// <param name="type">Type of notification to count.</param>
		int NumberOfReceivedNotifications( NotificationType type );

		/// <summary>
		/// Returns a list of all the unconsumed notifications of the given type since the last time
		/// ConsumeReceivedNotification was called.
		/// </summary>
		/// <param name="type">Type of notifications to return.</param>
		List<Notification> GetReceivedNotifications( NotificationType type );

		/// <summary>
		/// Consumes the received notification.
		/// </summary>
		/// <param name="notification">Notification.</param>
		void ConsumeReceivedNotification( Notification notification );
		
		/// <summary>
		/// Consumes all received notification.
		/// </summary>
		/// <param name="type">Type.</param>
		void ConsumeAllReceivedNotifications( NotificationType type );

		/// <summary>
		/// Schedules a local notification to be triggered in the given amount of time from now.
		/// </summary>
		/// <returns>The local notification in.</returns>
		/// <param name="time">Time until the notification fires.</param>
		/// <param name="notificationDescription">Notification description.</param>
		PlatformError<NotificationResponseCode> ScheduleLocalNotificationIn( TimeSpan time, LocalNotificationDescription notificationDescription );

		/// <summary>
		/// Schedules a local notification at the specified absolute time.
		/// </summary>
		/// <returns>The local notification at.</returns>
		/// <param name="time">Time.</param>
		/// <param name="notificationDescription">Notification description.</param>
		PlatformError<NotificationResponseCode> ScheduleLocalNotificationAt( DateTime time, LocalNotificationDescription notificationDescription );

		/// <summary>
		/// Gets the list of notifications that have been scheduled for local delivery.
		/// </summary>
		List<Notification> GetScheduledLocalNotifications();

		/// <summary>
		/// Schedules the local notifications.
		/// </summary>
		/// <returns>The local notifications.</returns>
		void CancelScheduledLocalNotification( Notification notification );

		/// <summary>
		/// Cancels all scheduled local notifications
		/// </summary>
		void CancelScheduledLocalNotifications();

		/// <summary>
		/// Blocks until the next local notification arrives or we're aborted.
		/// </summary>
		/// <returns>Response code, length of event.</returns>
		ServiceResponse<NotificationResponseCode, int> WaitForNextLocalNotification();

		/// <summary>
		/// Gets the push token.
		/// </summary>
		/// <returns>The push token.</returns>
		string GetPushToken();

		/// <summary>
		/// Gets the push type (this is always APNS on Apple and Windows devices).
		/// </summary>
		/// <returns>The push type.</returns>
		string GetPushType();

		/// <summary>
		/// Blocks until the next push notification arrives or we're aborted.
		/// </summary>
		/// <returns>Response code, length of event</returns>
		ServiceResponse<NotificationResponseCode, int> WaitForNextRemoteNotification();

		/// <summary>
		/// Sets the badge counter to the specified number.
		/// </summary>
		/// <param name="count">Count.</param>
		void SetBadgeCount( int count );

		/// <summary>
		/// Gets the badge counter to the specified number.
		/// </summary>
		/// <param name="count">Count.</param>
		int GetBadgeCount();
	}
}
