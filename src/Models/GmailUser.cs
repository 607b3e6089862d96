/*
 * Maps Google's user profile JSON to properties. Each JsonProperty attribute links a snake_case
 * key to a PascalCase name, for example given_name to GivenName.
 */
using Newtonsoft.Json;

namespace CalmeTo.Models
{
    public class GmailUser
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// A JSON boolean, not a string.
        /// </summary>
        [JsonProperty("verified_email")]
        public bool VerifiedEmail { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("given_name")]
        public string GivenName { get; set; }

        [JsonProperty("family_name")]
        public string FamilyName { get; set; }

        [JsonProperty("link")]
        public string Link { get; set; }

        /// <summary>
        /// Picture and Link are kept as plain strings, not nested objects.
        /// </summary>
        [JsonProperty("picture")]
        public string Picture { get; set; }

        [JsonProperty("gender")]
        public string Gender { get; set; }
    }
}
