/*
 * Holds the shop's minimum-order setting. Its JSON keys contain spaces, so each property needs
 * JsonProperty to map them.
 */
using System;
using Newtonsoft.Json;

namespace CalmeTo.Models
{
    public class MinimumOrderAmt
    {
        /// <summary>
        /// The enabled and include flags are strings, not bools, so callers must compare the text.
        /// </summary>
        [JsonProperty("is_enabled")]
        public string IsEnabled { get; set; }

        [JsonProperty("minimum order amount")]
        public Int64 MinimumOrderAmount { get; set; }

        [JsonProperty("include dicount amount")]
        public string IncludeDicountAmount { get; set; }

        [JsonProperty("include tax to amount")]
        public string IncludeTaxToAmount { get; set; }

    }
}
