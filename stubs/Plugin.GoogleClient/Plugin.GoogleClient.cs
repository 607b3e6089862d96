// Stand-in for the Plugin.GoogleClient package (not served here): a sign-in stand-in. There is
// never a signed-in user or token; a login ends as cancelled ("not signed in").
using System;
using System.Threading.Tasks;
using Plugin.GoogleClient.Shared;

namespace Plugin.GoogleClient.Shared
{
    /// <summary>
    /// LoginAsync raises OnLogin synchronously with null Data and the Canceled status, before its
    /// completed task returns. AccessToken is always null and Logout does nothing.
    /// </summary>
    public interface IGoogleClientManager
    {
        string AccessToken { get; }
        event EventHandler<GoogleClientResultEventArgs<GoogleUser>> OnLogin;
        void Logout();
        Task LoginAsync();
    }

    public class GoogleClientResultEventArgs<T> : EventArgs
    {
        public GoogleClientResultEventArgs(T data, GoogleActionStatus status)
        {
            Data = data;
            Status = status;
        }

        public T Data { get; }
        public GoogleActionStatus Status { get; }
    }

    public enum GoogleActionStatus { Canceled, Unauthorized, Completed, Error }

    public class GoogleUser
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public Uri Picture { get; set; }
    }
}

namespace Plugin.GoogleClient
{
    public static class CrossGoogleClient
    {
        public static IGoogleClientManager Current { get; } = new GoogleClientManager();
    }

    public class GoogleClientManager : IGoogleClientManager
    {
        public string AccessToken => null;

        public event EventHandler<GoogleClientResultEventArgs<GoogleUser>> OnLogin;

        public void Logout() { }

        public Task LoginAsync()
        {
            OnLogin?.Invoke(this, new GoogleClientResultEventArgs<GoogleUser>(null, GoogleActionStatus.Canceled));
            return Task.CompletedTask;
        }
    }
}
