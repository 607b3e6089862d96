/*
 * Keeps one OAuth2 authenticator in a static field that the whole app shares.
 */
using Xamarin.Auth;
namespace CalmeTo.Models
{
    public class AuthenticationState 
    {
        public static OAuth2Authenticator Authenticator;
    }
}
