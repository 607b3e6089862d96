/*
 * Signs a user in with Google from a login page, in three separate ways. The first Google button
 * runs a browser-based OAuth flow, reads the user's profile with a plain HTTP call, writes four
 * user keys into Application.Current.Properties and swaps MainPage. The second Google button picks
 * a client id and redirect per platform and shows a busy overlay. OnAuthCompleted then fetches the
 * profile, replaces the saved account in the AccountStore, writes the same four keys and swaps
 * MainPage, while OnAuthError undoes the overlay. Handle_Clicked hands this page to the injected
 * IGoogleAuthService as its delegate, and the three delegate callbacks only update lbAccountInfo.
 */
using FFImageLoading;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using Xamarin.Auth;
using Xamarin.Auth.Presenters;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalmeTo.CustomControls;
using CalmeTo.Data;
using CalmeTo.Services;
using CalmeTo.Models;
using System.Threading.Tasks;

namespace CalmeTo.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OtherLogin : ContentPage, IGoogleAuthenticationDelegate
    {
        LoginDatabase _loginDatabase = new LoginDatabase();
        /// <summary>
        /// Holds the first saved account for GmailConfiguration.AppName, looked up when the second
        /// Google button is tapped; OnAuthCompleted deletes it and then stores the new e.Account
        /// here, so repeated logins replace that entry instead of adding another.
        /// </summary>
        Account account;
        AccountStore store;

        /// <summary>
        /// Resolved once in the constructor and used only by Handle_Clicked, which passes this page
        /// as the IGoogleAuthenticationDelegate.
        /// </summary>
        IGoogleAuthService _googleAuthService;
        public OtherLogin()
        {
            InitializeComponent();
            BindingContext = new ViewModels.LoginVIewModel();
            store = AccountStore.Create();
            _googleAuthService = DependencyService.Resolve<IGoogleAuthService>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Rewritten on every appearance, so values another page stored under these keys are
            // overwritten whenever this page shows again.
            Preferences.Set("PageType", "1");
            Preferences.Set("PageFrom", "child");
        }

        private async void btnForgetPassword_Clicked(object sender, EventArgs e)
        {
            // The button stays disabled through the one-second wait and the modal push, so
            // repeated taps cannot open several ForgetPassword pages; it is re-enabled only after
            // PushModalAsync returns.
            btnForgetPassword.IsEnabled = false;
            await Task.Delay(1000);
            var nb = new NavigationPage(new ForgetPassword());

            await Navigation.PushModalAsync(nb);

            btnForgetPassword.IsEnabled = true;
        }

        private void btnFacebookLogin_Clicked(object sender, EventArgs e)
        {
        }

        private async void ImgBack_Clicked(object sender, EventArgs e)
        {
            // PopModalAsync removes the top page of the modal stack, so this only returns the user
            // correctly when this page was itself pushed modally.
            await Navigation.PopModalAsync();
        }

        private void BtnLoginSubmit_Clicked(object sender, EventArgs e)
        {

        }

        private void btnGoogleForLogin_Clicked(object sender, EventArgs e)
        {

            // The four-argument constructor sets up the implicit flow, which has no token
            // endpoint, so the access token comes straight back in the redirect and is read from
            // args.Account.Properties below.
            OAuth2Authenticator auth = new OAuth2Authenticator(
                            "YOUR_GOOGLE_CLIENT_ID",  // the APP_ID from the google developer console
                            "email profile",
                            new Uri("https://accounts.google.com/o/oauth2/auth"),   // the auth URL for the service
                             new Uri("https://www.google.com")); // the redirect URL for the service


            // With cancelling allowed, a cancel still raises Completed, but IsAuthenticated is
            // false and the handler then does nothing.
            auth.AllowCancel = true;
            // If authorization succeeds or is canceled, .Completed will be fired.
            auth.Completed += async (obj, args) =>
            {
                if (args.IsAuthenticated)
                {
                    var Client = new HttpClient();
                    string requestUrlforProfile = "https://www.googleapis.com/oauth2/v3/userinfo?access_token=" + args.Account.Properties["access_token"];
                    string profileJson = await (await Client.GetAsync(requestUrlforProfile)).Content.ReadAsStringAsync();
                    GoogleAuthClass UserData = JsonConvert.DeserializeObject<GoogleAuthClass>(profileJson);


                    string Email = UserData.email;
                    string Picture = UserData.picture;
                    string Username = UserData.name;


                    // Both branches end in the same state: removing the keys first and then
                    // assigning them gives the same values as the else branch's direct assignment.
                    // Nothing is stored and the page stays when Email is null or empty.
                    if (Application.Current.Properties.ContainsKey("IsAuthenticate"))
                    {

                        if (!string.IsNullOrEmpty(Email))
                        {
                            Application.Current.Properties.Remove("IsAuthenticate");
                            Application.Current.Properties.Remove("UserName");
                            Application.Current.Properties.Remove("UserEmail");
                            Application.Current.Properties.Remove("UserPicture");
                            Application.Current.Properties["IsAuthenticate"] = true;
                            Application.Current.Properties["UserName"] = Username;
                            Application.Current.Properties["UserEmail"] = Email;
                            Application.Current.Properties["UserPicture"] = Picture;

                            // Replacing MainPage discards this page together with its whole
                            // navigation stack.
                            Application.Current.MainPage = new MainPage();
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(Email))
                        {
                            Application.Current.Properties["IsAuthenticate"] = true;
                            Application.Current.Properties["UserName"] = Username;
                            Application.Current.Properties["UserEmail"] = Email;
                            Application.Current.Properties["UserPicture"] = Picture;

                            Application.Current.MainPage = new MainPage();
                        }
                    }

                }
            };
            auth.Error += onAuthError;
            OAuthLoginPresenter presenter = new OAuthLoginPresenter();
            presenter.Login(auth);
        }
        void onAuthError(object sender, AuthenticatorErrorEventArgs e)
        {
            DisplayAlert("Google Authentication Error", e.Message, "OK");
        }
        private void Handle_Clicked(object sender, EventArgs e)
        {
            // The service reports back through OnAuthenticationCanceled, OnAuthenticationCompleted
            // or OnAuthenticationFailed, none of which signs the user in or changes pages.
            _googleAuthService.Autheticate(this);
        }
        public void OnAuthenticationCanceled()
        {
            lbAccountInfo.Text = "Authentication canceled";
        }
        public async void OnAuthenticationCompleted(GoogleOAuthToken token)
        {
            var _accountInfoService = new GoogleAccountInfoService();
            // The label shows whatever string GetEmailAsync returns for the token type and access
            // token.
            lbAccountInfo.Text = await _accountInfoService.GetEmailAsync(token.TokenType, token.AccessToken);
        }
        public void OnAuthenticationFailed(string message, Exception exception)
        {
            lbAccountInfo.Text = "Authentication failed";
        }

        private async void btnGoogleForLoginTwo_Clicked(object sender, EventArgs e)
        {
            // On any platform other than iOS or Android both values stay null, and new
            // Uri(redirectUri) then throws ArgumentNullException before the overlay or login UI
            // appears.
            string clientId = null;
            string redirectUri = null;

            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    clientId = GmailConfiguration.iOSClientId;
                    redirectUri = GmailConfiguration.iOSRedirectUrl;
                    break;

                case Device.Android:
                    clientId = GmailConfiguration.AndroidClientId;
                    redirectUri = GmailConfiguration.AndroidRedirectUrl;
                    break;
            }

            // Looked up before login so that OnAuthCompleted can delete this entry before saving
            // the new account.
            account = store.FindAccountsForService(GmailConfiguration.AppName).FirstOrDefault();
            // In order, the arguments are client id, no client secret, scope, authorize URL,
            // redirect URL, token URL, no username callback, and native UI on. The token URL makes
            // this an authorization-code exchange.
            var authenticator = new OAuth2Authenticator(
                clientId,
                null,
                GmailConfiguration.Scope,
                new Uri(GmailConfiguration.AuthorizeUrl),
                new Uri(redirectUri),
                new Uri(GmailConfiguration.AccessTokenUrl),
                null,
                true);

            // Every path through OnAuthError and OnAuthCompleted hides this overlay again,
            // including cancellation, an empty email and exceptions.
            aiLayout.IsVisible = true;
            ai.IsRunning = true;


            authenticator.Completed += OnAuthCompleted;
            authenticator.Error += OnAuthError;
            // Assigned before presenter.Login, so it is already set by the time the login UI
            // opens.
            AuthenticationState.Authenticator = authenticator;
            OAuthLoginPresenter presenter = new OAuthLoginPresenter();
            presenter.Login(authenticator);

        }

        private void OnAuthError(object sender, AuthenticatorErrorEventArgs e)
        {
            aiLayout.IsVisible = false;
            ai.IsRunning = false;


            // Detaching both handlers means a later event from the same authenticator cannot run
            // either handler again; each tap creates a fresh authenticator with its own
            // subscriptions.
            var authenticator = sender as OAuth2Authenticator;
            if (authenticator != null)
            {
                authenticator.Completed -= OnAuthCompleted;
                authenticator.Error -= OnAuthError;
            }

            Console.WriteLine("Authentication error: " + e.Message);
            DependencyService.Get<ISnackbar>().ShowSnackbarShort("Authentication error: " + e.Message);
        }

        private async void OnAuthCompleted(object sender, AuthenticatorCompletedEventArgs e)
        {

            try
            {
                // Both handlers are detached first, so this method and OnAuthError run at most
                // once per authenticator.
                var authenticator = sender as OAuth2Authenticator;
                if (authenticator != null)
                {
                    authenticator.Completed -= OnAuthCompleted;
                    authenticator.Error -= OnAuthError;

                }
                GoogleAuthClass UserData = null;
                if (e.IsAuthenticated)
                {
                    // Shown as soon as the token arrives, before any profile request, so the user
                    // sees it even when a later step ends in the catch block.
                    DependencyService.Get<IMessage>().ShortAlert("Login success.");
                    // OAuth2Request adds e.Account's token to the GET request.
                    var request = new OAuth2Request("GET", new Uri(GmailConfiguration.UserInfoUrl), null, e.Account);
                    var response = await request.GetResponseAsync();
                    if (response != null)
                    {
                        string userJson = await response.GetResponseTextAsync();
                        GmailUser user = JsonConvert.DeserializeObject<GmailUser>(userJson);
                    }


                    // The email, picture and name used for sign-in come from this ProfileUrl
                    // response.
                    var requestForProfile = new OAuth2Request("GET", new Uri(GmailConfiguration.ProfileUrl), null, e.Account);
                    var responseForProfile = await requestForProfile.GetResponseAsync();
                    if (responseForProfile != null)
                    {
                        string profileJson = await responseForProfile.GetResponseTextAsync();
                        UserData = JsonConvert.DeserializeObject<GoogleAuthClass>(profileJson);
                    }
                    // If responseForProfile was null, UserData is still null here; reading .email
                    // then throws NullReferenceException, which the catch block handles by hiding
                    // the overlay and showing the error.
                    string Email = UserData.email;
                    // Missing fields fall back: a null picture becomes "", and a null name makes
                    // Username equal to the email value.
                    string Picture = UserData.picture != null ? UserData.picture : "";
                    string Username = UserData.name != null ? UserData.name : UserData.email;
                    // The new account is saved before the email check, so it stays in the store
                    // even when sign-in stops for lack of an email.
                    if (account != null)
                    {
                        store.Delete(account, GmailConfiguration.AppName);
                    }
                    await store.SaveAsync(account = e.Account, GmailConfiguration.AppName);

                    // Both branches store the same four keys and open MainPage only when Email is
                    // non-empty. With an empty email the overlay is hidden and the shopper told.
                    if (string.IsNullOrEmpty(Email))
                    {
                        aiLayout.IsVisible = false;
                        ai.IsRunning = false;
                        DependencyService.Get<IMessage>().LongAlert("Error : the Google account gave no email.");
                    }
                    // Writes the same four keys as the else branch, removing any existing ones
                    // first, and hides the overlay only when it goes on to replace MainPage.
                    if (Application.Current.Properties.ContainsKey("IsAuthenticate"))
                    {

                        if (!string.IsNullOrEmpty(Email))
                        {
                            Application.Current.Properties.Remove("IsAuthenticate");
                            Application.Current.Properties.Remove("UserName");
                            Application.Current.Properties.Remove("UserEmail");
                            Application.Current.Properties.Remove("UserPicture");
                            Application.Current.Properties["IsAuthenticate"] = true;
                            Application.Current.Properties["UserName"] = Username.ToString();
                            Application.Current.Properties["UserEmail"] = Email.ToString();
                            Application.Current.Properties["UserPicture"] = Picture.ToString();
                            aiLayout.IsVisible = false;
                            ai.IsRunning = false;

                            Application.Current.MainPage = new MainPage();
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(Email))
                        {
                            Application.Current.Properties["IsAuthenticate"] = true;
                            Application.Current.Properties["UserName"] = Username.ToString();
                            Application.Current.Properties["UserEmail"] = Email.ToString();
                            Application.Current.Properties["UserPicture"] = Picture.ToString();
                            aiLayout.IsVisible = false;
                            ai.IsRunning = false;

                            Application.Current.MainPage = new MainPage();
                        }
                    }
                }
                else
                {
                    aiLayout.IsVisible = false;
                    ai.IsRunning = false;
                }
            }
            catch (Exception ce)
            {

                // Any exception from the requests, deserialization or AccountStore lands here. It
                // is written to the console, sent to App Center through Crashes.TrackError and
                // shown to the user as a long alert.
                aiLayout.IsVisible = false;
                ai.IsRunning = false;
                System.Console.Write("// GLog Error: " + ce.Message);
                Crashes.TrackError(ce);
                DependencyService.Get<IMessage>().LongAlert("Error : " + ce.Message.ToString());
            }

        }
    }
}
