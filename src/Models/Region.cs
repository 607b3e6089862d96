/*
 * Holds one region as its name, short code and numeric id, each bound through JsonProperty.
 */
using Newtonsoft.Json;

namespace CalmeTo.Models
{
    public class Region
    {
        [JsonProperty("region")]
        public string region { get; set; }
        [JsonProperty("region_code")]
        public string region_code { get; set; }
        [JsonProperty("region_id")]
        public int region_id { get; set; }
    }
}
