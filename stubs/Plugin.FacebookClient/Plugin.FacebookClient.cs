// Stand-in for the Plugin.FacebookClient package (not served here): a sign-in stand-in. No user
// is ever logged in; a user-data request ends as cancelled ("not signed in").
using System;
using System.Threading.Tasks;

namespace Plugin.FacebookClient
{
    /// <summary>
    /// RequestUserDataAsync raises OnUserData synchronously with null Data, before its completed
    /// task returns. IsLoggedIn stays false and Logout does nothing.
    /// </summary>
    public static class CrossFacebookClient
    {
        public static IFacebookClient Current { get; } = new FacebookClientManager();
    }

    public interface IFacebookClient
    {
        bool IsLoggedIn { get; }
        event EventHandler<FBEventArgs<string>> OnUserData;
        void Logout();
        Task RequestUserDataAsync(string[] fields, string[] permissions, FacebookPermissionType permissionType);
    }

    public class FacebookClientManager : IFacebookClient
    {
        public bool IsLoggedIn => false;

        public event EventHandler<FBEventArgs<string>> OnUserData;

        public void Logout() { }

        public Task RequestUserDataAsync(string[] fields, string[] permissions, FacebookPermissionType permissionType)
        {
            OnUserData?.Invoke(this, new FBEventArgs<string>(null, FacebookActionStatus.Canceled));
            return Task.CompletedTask;
        }
    }

    public class FBEventArgs<T> : EventArgs
    {
        public FBEventArgs(T data, FacebookActionStatus status)
        {
            Data = data;
            Status = status;
        }

        public T Data { get; }
        public FacebookActionStatus Status { get; }
    }

    public enum FacebookActionStatus { Canceled, Unauthorized, Completed, Error }

    public enum FacebookPermissionType { Read }
}
