/*
 * Login serializes credentials to lowercase keys, and LoginToken holds a token id string.
 */
using Newtonsoft.Json;

namespace CalmeTo.Models
{
    public class Login
    {
        [JsonProperty("username")]
        public string username { get; set; }
        [JsonProperty("password")]
        public string password { get; set; }
    }
    public class LoginToken
    {
        public string TokenID { get; set; }
    }
}
