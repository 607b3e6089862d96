namespace CalmeTo.Services
{
    /// <summary>
    /// The Google sign-in's client ids, redirect URLs and endpoints.
    /// </summary>
    public static class GmailConfiguration
    {
        public const string AppName = "CalmeTo";

        public const string AndroidClientId = "YOUR_ANDROID_GOOGLE_CLIENT_ID";
        public const string AndroidRedirectUrl = "com.googleusercontent.apps.your-android-google-client-id:/oauth2redirect";

        public const string iOSClientId = "YOUR_IOS_GOOGLE_CLIENT_ID";
        public const string iOSRedirectUrl = "com.googleusercontent.apps.your-ios-google-client-id:/oauth2redirect";

        public const string Scope = "email profile";
        public const string AuthorizeUrl = "https://accounts.google.com/o/oauth2/auth";
        public const string AccessTokenUrl = "https://www.googleapis.com/oauth2/v4/token";

        /// <summary>The account as GmailUser reads it.</summary>
        public const string UserInfoUrl = "https://www.googleapis.com/oauth2/v2/userinfo";

        /// <summary>The profile as GoogleAuthClass reads it (email, picture, name).</summary>
        public const string ProfileUrl = "https://www.googleapis.com/oauth2/v3/userinfo";
    }
}
