using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CalmeTo.Data;
using CalmeTo.Models;
using CalmeTo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    public partial class CartPage : ContentPage
    {
        /// <summary>
        /// Returns "discount#total" with both parts formatted with N0 (whole numbers with group
        /// separators); the result is "0#subtotal" whenever the rule is inactive, out of date or
        /// the subtotal is zero.
        /// </summary>
        public async Task<string> CouponCodeConditions(decimal subTotal, decimal totalQty)
        {
            string returnstr = "", ConditionType = "", Operator = "", AttributeName = "";
            decimal Value = 0;
            SalesRules salesrule = await _apiCategory.GetSalesRulesAsync(ruleid.ToString());
            // Dropping the time part makes fromdate midnight of the start day, so the whole first
            // day counts. A rule with no end date has no last day.
            DateTime fromdate = DateTime.Parse(Convert.ToDateTime(salesrule.FromDate).ToShortDateString());
            DateTime todate = salesrule.ToDate == null ? DateTime.MaxValue : DateTime.Parse(Convert.ToDateTime(salesrule.ToDate).ToShortDateString());
            if (salesrule.IsActive == true)
            {
                // todate is midnight at the start of the end day, so today's date is compared with
                // it and the whole last day passes this check.
                if (DateTime.Now >= fromdate && DateTime.Now.Date <= todate)
                {
                    salesname = salesrule.Name;
                    Is_active = salesrule.IsActive;
                    Discount_amount = Convert.ToInt32(salesrule.DiscountAmount);
                    string actiontype = salesrule.SimpleAction;
                    SalesRuleCondition cond = salesrule.Condition;
                    List<ActionConditionElement> conditionslist = cond.Conditions;
                    if (conditionslist != null)
                    {
                        foreach (ActionConditionElement item in conditionslist)
                        {
                            ConditionType = item.ConditionType;
                            // Each matching element overwrites returnstr, so the last element of a
                            // handled type decides the result.
                            if (ConditionType.Contains("Magento\\SalesRule\\Model\\Rule\\Condition\\Address") || ConditionType.Contains("Magento\\SalesRule\\Model\\Rule\\Condition\\Product\\Found") || ConditionType.Contains("Magento\\SalesRule\\Model\\Rule\\Condition\\Product"))
                            {
                                Operator = item.Operator;
                                AttributeName = item.AttributeName;
                                Value = Convert.ToInt32(item.Value);
                                returnstr = await AttributeConditions(AttributeName, Operator, actiontype, subTotal, Value, totalQty);
                            }
                            else
                            {
                                // An element of another type gives no discount only while no
                                // earlier element has decided the result; it does not overwrite it.
                                if (returnstr == "") returnstr = 0 + "#" + subTotal.ToString("N0");
                            }
                        }
                    }
                    else if (actiontype == "by_percent")
                    {
                        if (subTotal != (decimal)0.00)
                        {
                            // Discount_amount is an int, so the cast to decimal keeps the
                            // fraction; 15 becomes 0.15.
                            decimal discpercentage = Discount_amount / (decimal)100;
                            // Convert.ToInt32 rounds the subtotal to an even integer first; with
                            // 15% and 1999.50 it gives 2000, so this is 300 and the total 1700.
                            string returnstr1 = (Discount_amount / (decimal)100 * Convert.ToInt32(subTotal)).ToString("N0");
                            string returnstr2 = (Convert.ToInt32(subTotal) - discpercentage * Convert.ToInt32(subTotal)).ToString("N0");
                            returnstr = returnstr1 + "#" + returnstr2;
                        }
                        else
                        {
                            returnstr = 0 + "#" + subTotal.ToString("N0");
                        }
                    }
                    else if (actiontype == "by_fixed")
                    {
                        if (subTotal != (decimal)0.00)
                        {
                            // by_fixed takes its amount off each item, so 50 off with 3 items is 150.
                            string returnstr1 = (Discount_amount * totalQty).ToString("N0");
                            // The total stops at zero; 50 off 30 gives 0.
                            string returnstr2 = Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                            returnstr = returnstr1 + "#" + returnstr2;
                        }
                        else
                        {
                            returnstr = 0 + "#" + subTotal.ToString("N0");
                        }
                    }
                    else if (actiontype == "cart_fixed")
                    {
                        if (subTotal != (decimal)0.00)
                        {
                            string returnstr1 = Discount_amount.ToString("N0");
                            // cart_fixed takes its amount off the cart once, whatever the quantity.
                            string returnstr2 = Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToInt32(Discount_amount)).ToString("N0");
                            returnstr = returnstr1 + "#" + returnstr2;
                        }
                        else
                        {
                            returnstr = 0 + "#" + subTotal.ToString("N0");
                        }
                    }
                }
                else
                {
                    returnstr = 0 + "#" + subTotal.ToString("N0");
                }
            }
            else
            {
                returnstr = 0 + "#" + subTotal.ToString("N0");
            }
            // An empty condition list or an action of another type leaves returnstr empty: no
            // discount.
            return returnstr != "" ? returnstr : 0 + "#" + subTotal.ToString("N0");
        }
    }
}
