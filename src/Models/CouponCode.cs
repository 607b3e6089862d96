using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CalmeTo.Models
{
    public class CouponCode
    {
		[JsonProperty("coupon_id")]
        public int coupon_id { get; set; }

        [JsonProperty("rule_id")]
        public int rule_id { get; set; }

        [JsonProperty("code")]
        public string code { get; set; }

        [JsonProperty("times_used")]
        public int times_used { get; set; }

        /// <summary>
        /// Null when the coupon does not expire (the shop sends a JSON null) or the key is missing.
        /// </summary>
        [JsonProperty("expiration_date")]
        public DateTime? expiration_date { get; set; }

        [JsonProperty("is_primary")]
        public bool is_primary { get; set; }

        [JsonProperty("type")]
        public string type { get; set; }

    }
    public class CouponCodeList
    {
        public List<CouponCode> items { get; set; }
    }
}
