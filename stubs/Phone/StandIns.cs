// The phone's side of three stand-ins: the network (stubs/Plugin.Connectivity), push notifications
// (stubs/Plugin.FirebasePushNotification) and the device (stubs/Xamarin.Essentials: its lines, such as
// "VIBRATE 2000 ms", show on the screen).
using System.Collections.Generic;

namespace Phone
{
    static class StandIns
    {
        public static void Start(bool online)
        {
            Xamarin.Essentials.Platform.Show = line => Program.Notify(line);
            if (!online) SetNetwork(false);
        }

        public static void SetNetwork(bool on) =>
            ((Plugin.Connectivity.ConnectivityImplementation)Plugin.Connectivity.CrossConnectivity.Current).SetConnected(on);

        public static IDictionary<string, object> Push(string text)
        {
            var data = new Dictionary<string, object> { ["body"] = text };
            ((Plugin.FirebasePushNotification.FirebasePushNotificationManager)Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current).Receive(data);
            return data;
        }

        public static void Dismiss(IDictionary<string, object> data) =>
            ((Plugin.FirebasePushNotification.FirebasePushNotificationManager)Plugin.FirebasePushNotification.CrossFirebasePushNotification.Current).Dismiss(data);
    }
}
