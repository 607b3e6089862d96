/*
 * Maps a banner record from shop JSON, one property per snake_case key.
 */
using Newtonsoft.Json;

namespace CalmeTo.Models
{
    public class Banner
    {
		[JsonProperty("id")]
        public int id { get; set; }
        [JsonProperty("identifier")]
        public string identifier { get; set; }
        [JsonProperty("title")]
        public string title { get; set; }
        [JsonProperty("content")]
        public string content { get; set; }
        /// <summary>
        /// The timestamps stay raw strings, because nothing parses them into dates when the JSON is
        /// read.
        /// </summary>
        [JsonProperty("creation_time")]
        public string creation_time { get; set; }
        [JsonProperty("update_time")]
        public string update_time { get; set; }
        [JsonProperty("active")]
        public bool active { get; set; }
    }
}
