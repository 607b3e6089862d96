// Stand-in for the Plugin.Connectivity package (not served here): IsConnected reports the machine's
// network until the phone's `network off|on` command sets it through SetConnected.
using System;
using System.Net.NetworkInformation;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
        event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation : IConnectivity
    {
        private bool? connected;

        public bool IsConnected => connected ?? NetworkInterface.GetIsNetworkAvailable();

        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>The phone's `network off|on`: raises ConnectivityChanged when the state changes.</summary>
        public void SetConnected(bool connected)
        {
            var was = IsConnected;
            this.connected = connected;
            if (was != connected)
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = connected });
        }
    }
}
