using System.Collections.Generic;
using Newtonsoft.Json;

namespace CalmeTo.Models
{
    public class MenuName
    {
        /// <summary>
        /// Ids and is_active are strings here, unlike the Int64 ids in ChildrenData.
        /// </summary>
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("parent_id")]
        public string parent_id { get; set; }
        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("is_active")]
        public string is_active { get; set; }
        /// <summary>
        /// Here children_data is a single object, while MenuItemList reads the same key as a list
        /// of MenuName.
        /// </summary>
        [JsonProperty("children_data")]
        public Children_data children_Data { get; set; }

    }
    public class Children_data
    {
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("parent_id")]
        public string parent_id { get; set; }
        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("is_active")]
        public string is_active { get; set; }
    }
    public class MenuItemList
    {
        public List<MenuName> children_data { get; set; }
    }
}
