// Stand-in for the Plugin.FirebasePushNotification package (not served here): push never fires
// unless the phone hands a notification in (Receive) or dismisses it (Dismiss).
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationManager Current { get; } = new FirebasePushNotificationManager();
    }

    public class FirebasePushNotificationManager
    {
        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;
        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationAction;
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationDeleted;

        /// <summary>A notification arrives (the phone's `push` command).</summary>
        public void Receive(IDictionary<string, object> data) =>
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));

        /// <summary>The user dismisses a notification.</summary>
        public void Dismiss(IDictionary<string, object> data) =>
            OnNotificationDeleted?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data) => Data = data;

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationTokenEventArgs : EventArgs { }

    public class FirebasePushNotificationResponseEventArgs : EventArgs { }
}
