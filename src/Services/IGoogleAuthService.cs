using System;

namespace CalmeTo.Services
{
    /// <summary>
    /// Google sign-in done by the platform; a head project implements it and registers it with
    /// the DependencyService. The result comes back through the delegate.
    /// </summary>
    public interface IGoogleAuthService
    {
        void Autheticate(IGoogleAuthenticationDelegate googleAuthenticationDelegate);
    }

    public interface IGoogleAuthenticationDelegate
    {
        void OnAuthenticationCompleted(GoogleOAuthToken token);
        void OnAuthenticationFailed(string message, Exception exception);
        void OnAuthenticationCanceled();
    }

    /// <summary>
    /// An OAuth2 sign-in service; held by the login view model, which calls nothing on it.
    /// </summary>
    public interface IOAuth2Service
    {
    }
}
