// Stand-in for the Xamarin.Auth package (not served here): a sign-in stand-in. The login presenter
// never completes a sign-in: it ends every flow with the error "not signed in".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Xamarin.Auth
{
    public class Account
    {
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }

    /// <summary>Keeps accounts per service for the life of the process.</summary>
    public class AccountStore
    {
        private static readonly List<(Account Account, string ServiceId)> Saved = new List<(Account, string)>();

        public static AccountStore Create() => new AccountStore();

        public IEnumerable<Account> FindAccountsForService(string serviceId)
        {
            lock (Saved)
                return Saved.Where(s => s.ServiceId == serviceId).Select(s => s.Account).ToList();
        }

        public Task SaveAsync(Account account, string serviceId)
        {
            lock (Saved)
                Saved.Add((account, serviceId));
            return Task.CompletedTask;
        }

        public void Delete(Account account, string serviceId)
        {
            lock (Saved)
                Saved.Remove((account, serviceId));
        }
    }

    public class OAuth2Authenticator
    {
        /// <summary>
        /// Both constructors drop all their arguments, unlike the package's authenticator, which
        /// uses them to build the sign-in and token requests.
        /// </summary>
        public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl) { }

        public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl, Uri redirectUrl,
            Uri accessTokenUrl, Func<IDictionary<string, string>, Task<string>> getUsernameAsync, bool isUsingNativeUI) { }

        public bool AllowCancel { get; set; }

        /// <summary>
        /// Nothing in this stub raises Completed, so its handlers never run; only Error fires,
        /// through OnNotSignedIn.
        /// </summary>
        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        public event EventHandler<AuthenticatorErrorEventArgs> Error;

        internal void OnNotSignedIn() => Error?.Invoke(this, new AuthenticatorErrorEventArgs { Message = "not signed in" });
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account) => Account = account;

        public Account Account { get; }

        public bool IsAuthenticated => Account != null;
    }

    public class AuthenticatorErrorEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    /// <summary>A request signed with the account's access token.</summary>
    public class OAuth2Request
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly string method;
        private readonly Uri url;
        private readonly Account account;

        /// <summary>
        /// The parameters argument is ignored, so the request carries none of them, unlike the
        /// package's OAuth2Request, which sends them.
        /// </summary>
        public OAuth2Request(string method, Uri url, IDictionary<string, string> parameters, Account account)
        {
            this.method = method;
            this.url = url;
            this.account = account;
        }

        public async Task<Response> GetResponseAsync()
        {
            var request = new HttpRequestMessage(new HttpMethod(method), url);
            if (account != null && account.Properties.TryGetValue("access_token", out var token))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return new Response(await Client.SendAsync(request));
        }
    }

    public class Response
    {
        private readonly HttpResponseMessage message;

        public Response(HttpResponseMessage message) => this.message = message;

        public Task<string> GetResponseTextAsync() => message.Content.ReadAsStringAsync();
    }
}

namespace Xamarin.Auth.Presenters
{
    public class OAuthLoginPresenter
    {
        /// <summary>The sign-in page of the stand-in: no account is ever given, the flow ends "not signed in".</summary>
        public void Login(OAuth2Authenticator authenticator) => authenticator.OnNotSignedIn();
    }
}
