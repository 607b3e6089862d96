/*
 * Maps the shop's category menu JSON. MenuItemList holds the top-level entries under
 * children_data, and each MenuName holds its own children_data entries. Children_data has no child
 * list of its own, so only two levels of the menu are kept. All ids and flags are strings here,
 * unlike the Int64 ids in ChildrenData.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CalmeTo.Models
{
    public class MenuName
    {
        [JsonProperty("id")]
        public string id { get; set; }
        [JsonProperty("parent_id")]
        public string parent_id { get; set; }
        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("is_active")]
        public string is_active { get; set; }
        /// <summary>
        /// The shop sends children_data as a list (empty for a leaf), as MenuItemList reads the
        /// same key.
        /// </summary>
        [JsonProperty("children_data")]
        public List<Children_data> children_Data { get; set; }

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
        /// <summary>
        /// The property name matches the JSON key children_data, so Json.NET binds it without an
        /// attribute.
        /// </summary>
        public List<MenuName> children_data { get; set; }
    }
}
