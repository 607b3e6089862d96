/*
 * Holds category records deserialized from shop JSON, with CategoryList wrapping them in an items
 * list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CalmeTo.Models
{
    public class ChildrenData
    {
        [JsonProperty("id")]
        public Int64 id { get; set; }
        [JsonProperty("parent_id")]
        public Int64 parent_id { get; set; }
        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("is_active")]
        public string is_active { get; set; }
        /// <summary>
        /// Children arrive as one string rather than nested records, so this type stores no tree.
        /// </summary>
        [JsonProperty("children")]
        public string children { get; set; }
        [JsonProperty("position")]
        public Int64 position { get; set; }
    }
    public class CategoryList
    {
        /// <summary>
        /// Json.NET leaves this null when the JSON has no items key.
        /// </summary>
        public List<ChildrenData> items { get; set; }
    }
}
