/*
 * Holds the shapes for reading the shop's tax settings: a page of tax rules (TaxRuleList.items), a
 * single tax rate, and the flat-rate delivery setting. GetFlatRateAsync returns a list of
 * FlatRateAmt, with an empty list in place of null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CalmeTo.Models
{
    public class TaxRule
    {
        /// <summary>
        /// The ids come as strings, so a comparison with a numeric class id has to convert one
        /// side.
        /// </summary>
        [JsonProperty("customer_tax_class_ids")]
        public List<string> CustomerTaxClassIds { get; set; }
    }

    public class TaxRuleList
    {
        public List<TaxRule> items { get; set; }
    }

    /// <summary>
    /// Rate is a percentage, e.g. "5".
    /// </summary>
    public class TaxRate
    {
        [JsonProperty("code")]
        public string Code { get; set; }
        /// <summary>
        /// Stays text, so it must be parsed before any tax arithmetic.
        /// </summary>
        [JsonProperty("rate")]
        public string Rate { get; set; }
    }

    /// <summary>
    /// The flat-rate delivery setting; IsEnabled is "Yes" or "No".
    /// </summary>
    public class FlatRateAmt
    {
        [JsonProperty("is_enabled")]
        public string IsEnabled { get; set; }
        [JsonProperty("type")]
        public string FlatRateType { get; set; }
        /// <summary>
        /// Decimal, which keeps money amounts exact.
        /// </summary>
        [JsonProperty("price")]
        public decimal FlatRate { get; set; }
        [JsonProperty("handling_type")]
        public string HandlingFeeType { get; set; }
    }
}
