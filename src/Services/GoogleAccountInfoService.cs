/*
 * Fetches the email of a Google account through Google's userinfo endpoint. The caller passes a
 * token type and an access token, which become the HTTP Authorization header. The JSON response is
 * read into GoogleEmail, and GoogleOAuthToken is a simple pair of the token type and token.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
namespace CalmeTo.Services
{
    public class GoogleAccountInfoService
    {
        
        /// <summary>
        /// Each call creates its own HttpClient and authorizes with a header of the form
        /// "&lt;tokenType&gt; &lt;accessToken&gt;", for example "Bearer abc".
        /// </summary>
        public async Task<string> GetEmailAsync(string tokenType, string accessToken)
        {
            var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(tokenType, accessToken);
            // GetStringAsync throws HttpRequestException on a non-success status, for example an
            // expired token.
            var json = await httpClient.GetStringAsync("https://www.googleapis.com/userinfo/email?alt=json");
            var userInfo = JsonConvert.DeserializeObject<GoogleEmail>(json);
            // A response without a data object leaves Data null, and reading Email then throws
            // NullReferenceException.
            return userInfo.Data.Email;
        }
    }
    public class GoogleEmail
    {
        public GoogleEmailData Data { get; set; }
    }
    /// <summary>
    /// Json.NET matches names case-insensitively, so Data and Email bind to lowercase JSON keys.
    /// </summary>
    public class GoogleEmailData
    {
        public string Email { get; set; }
    }
    public class GoogleOAuthToken
    {
        public string TokenType { get; set; }
        public string AccessToken { get; set; }
    }
}
