/*
 * Json.NET maps Facebook's snake_case user fields onto these PascalCase properties through
 * JsonProperty. The picture arrives nested, so the image address is read as Picture.Data.Url.
 */
using Newtonsoft.Json;

namespace CalmeTo.Models
{
    /// <summary>
    /// The Facebook user data asked for at sign-in (email, first_name, last_name, picture).
    /// </summary>
    public class FacebookProfile
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Json.NET leaves a property null when its key is missing, so Picture or its Data is null
        /// whenever the answer has no picture.
        /// </summary>
        [JsonProperty("picture")]
        public FacebookPicture Picture { get; set; }
    }

    public class FacebookPicture
    {
        [JsonProperty("data")]
        public FacebookPictureData Data { get; set; }
    }

    public class FacebookPictureData
    {
        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
