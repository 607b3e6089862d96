/*
 * Maps a cart price rule, whose conditions and action conditions share one element shape:
 * condition type, operator, attribute name and value. ActionConditionCondition adds nothing to
 * ActionConditionElement, so code that reads one form can read the other. Any missing key
 * deserializes to null, false or 0.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CalmeTo.Models
{
    /// <summary>
    /// A cart price rule. Dates stay strings; Condition holds the rule's conditions,
    /// ActionCondition those its actions apply to.
    /// </summary>
    public class SalesRules
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// Kept as the shop's text; anything that checks whether the rule applies now must parse
        /// these strings first.
        /// </summary>
        [JsonProperty("from_date")]
        public string FromDate { get; set; }
        [JsonProperty("to_date")]
        public string ToDate { get; set; }
        [JsonProperty("is_active")]
        public bool IsActive { get; set; }
        [JsonProperty("simple_action")]
        public string SimpleAction { get; set; }
        [JsonProperty("discount_amount")]
        public decimal DiscountAmount { get; set; }
        [JsonProperty("condition")]
        public SalesRuleCondition Condition { get; set; }
        [JsonProperty("action_condition")]
        public ActionCondition ActionCondition { get; set; }
    }

    public class SalesRuleCondition
    {
        [JsonProperty("conditions")]
        public List<ActionConditionElement> Conditions { get; set; }
    }

    public class ActionConditionElement
    {
        [JsonProperty("condition_type")]
        public string ConditionType { get; set; }
        [JsonProperty("operator")]
        public string Operator { get; set; }
        [JsonProperty("attribute_name")]
        public string AttributeName { get; set; }
        /// <summary>
        /// A string even when the condition compares a number, so a consumer must convert it before
        /// comparing.
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }
    }

    public class ActionCondition
    {
        [JsonProperty("conditions")]
        public List<ActionConditionCondition> Conditions { get; set; }
    }

    /// <summary>
    /// Exists only to type the ActionCondition list; it has the same four fields as its base.
    /// </summary>
    public class ActionConditionCondition : ActionConditionElement
    {
    }
}
