/*
 * Checks cart rules before checkout and guards the Place Order button. action_condition tests a
 * list of conditions against the cart price or quantity and reports the outcome as one
 * "result#message" string. The tap handler uses the BottomName label as a busy indicator and reads
 * two numbers kept in Application.Current.Properties. It then asks the cart database whether any
 * items exist, and either opens the order confirmation page modally or shows an alert, setting the
 * label back to "Place Order" on every exit path, including errors.
 */
using Plugin.LatestVersion;
using System;
using System.Collections.Generic;
using CalmeTo.Data;
using CalmeTo.Helpers;
using CalmeTo.Models;
using CalmeTo.Services;
using Xamarin.Forms;

namespace CalmeTo.Views
{
    public partial class CartPage : ContentPage
    {
        /// <summary>
        /// Walks the conditions in order and lets each recognised one overwrite result, so the
        /// returned outcome belongs to the last condition whose attribute and operator both
        /// matched. An empty list, or one with no recognised attribute and operator pair, returns
        /// "Noresult#". message is written only on failure and never cleared, so an earlier failure
        /// text stays when a later condition passes: price &gt;= 100 with cartprice 80, then
        /// quantity &gt; 0 with totalQty 3, gives "valid#Cart price should be equals or greater
        /// than of 100". Callers must split the result on '#'.
        /// </summary>
        public string action_condition(List<ActionConditionCondition> ts, decimal cartprice, decimal cartqty)
        {
            // "Noresult" lets callers tell "no condition applied" apart from an explicit pass or
            // fail.
            string result = "Noresult";
            string message = "";
            foreach (ActionConditionCondition obj in ts)
            {
                if (obj.AttributeName == "quote_item_price")
                {
                    // action_attribute_Value is page state that each recognised attribute
                    // overwrites, even when no operator matches, so after the loop it holds the
                    // Value of the last such condition.
                    action_attribute_Value = obj.Value;
                    // The operator strings are distinct, so at most one of these checks runs per
                    // condition; any other operator leaves result as it was.
                    if (obj.Operator == "!=")
                    {
                        // obj.Value is converted afresh for each comparison, and a value
                        // Convert.ToDecimal cannot turn into a number throws out of this method,
                        // since nothing here catches it.
                        if (cartprice != Convert.ToDecimal(obj.Value))
                        {
                            result = "valid";
                        }
                        else
                        {
                            result = "invalid";
                            message = "Cart price is not valid";
                        }
                    }
                    if (obj.Operator == "==")
                    {
                        if (cartprice == Convert.ToDecimal(obj.Value))
                        {
                            result = "valid";
                        }
                        else
                        {
                            result = "invalid";
                            message = "Cart price is not equal of " + obj.Value;
                        }
                    }
                    if (obj.Operator == ">=")
                    {
                        if (cartprice >= Convert.ToDecimal(obj.Value))
                        {
                            result = "valid";
                        }
                        else
                        {
                            result = "invalid";
                            message = "Cart price should be equals or greater than of " + obj.Value;
                        }
                    }
                    if (obj.Operator == "<=")
                    {
                        if (cartprice <= Convert.ToDecimal(obj.Value))
                        {
                            result = "valid";
                        }
                        else
                        {
                            result = "invalid";
                            message = "Cart price should be equals or less than of " + obj.Value;
                        }
                    }
                    if (obj.Operator == ">")
                    {
                        if (cartprice > Convert.ToDecimal(obj.Value))
                        {
                            result = "valid";
                        }
                        else
                        {
                            result = "invalid";
                            message = "Cart price should be greater than of " + obj.Value;
                        }
                    }
                    if (obj.Operator == "<")
                    {
                        if (cartprice < Convert.ToDecimal(obj.Value))
                        {
                            result = "valid";
                        }
                        else
                        {
                            result = "invalid";
                            message = "Cart price should be less than of " + obj.Value;
                        }
                    }
                }
                else if (obj.AttributeName == "quote_item_qty")
                {
                    // Quantity conditions compare the page's totalQty field, so it must already
                    // hold the current cart quantity when this runs; for example, totalQty 4 with
                    // operator "<" and Value 5 gives valid.
                    action_attribute_Value = obj.Value;
                    if (obj.Operator == "!=")
                    {
                        if (totalQty != Convert.ToDecimal(obj.Value))
                        {
                            result = "valid";
                        }
                        else
                        {
                            result = "invalid";
                            message = "Cart quantity is not valid";
                        }
                    }
                    if (obj.Operator == "==")
                    {
                        if (totalQty == Convert.ToDecimal(obj.Value))
                        {
                            result = "valid";
                        }
                        else
                        {
                            result = "invalid";
                            message = "Cart quantity is not equal of " + obj.Value;
                        }
                    }
                    if (obj.Operator == ">=")
                    {
                        if (totalQty >= Convert.ToDecimal(obj.Value))
                        {
                            result = "valid";
                        }
                        else
                        {
                            result = "invalid";
                            message = "Cart quantity should be equals or greater than of " + obj.Value;
                        }
                    }
                    if (obj.Operator == "<=")
                    {
                        if (totalQty <= Convert.ToDecimal(obj.Value))
                        {
                            result = "valid";
                        }
                        else
                        {
                            result = "invalid";
                            message = "Cart quantity should be equals or less than of " + obj.Value;
                        }
                    }
                    if (obj.Operator == ">")
                    {
                        if (totalQty > Convert.ToDecimal(obj.Value))
                        {
                            result = "valid";
                        }
                        else
                        {
                            result = "invalid";
                            message = "Cart quantity should be greater than of " + obj.Value;
                        }
                    }
                    if (obj.Operator == "<")
                    {
                        if (totalQty < Convert.ToDecimal(obj.Value))
                        {
                            result = "valid";
                        }
                        else
                        {
                            result = "invalid";
                            message = "Cart quantity should be less than of " + obj.Value;
                        }
                    }
                }
                else if (obj.AttributeName == "special_offetr")
                {
                    // This attribute is tested against cartprice with the same six operators and
                    // messages as quote_item_price, so its failures read as cart price messages.
                    action_attribute_Value = obj.Value;
                    if (obj.Operator == "!=")
                    {
                        if (cartprice != Convert.ToDecimal(obj.Value))
                        {
                            result = "valid";
                        }
                        else
                        {
                            result = "invalid";
                            message = "Cart price is not valid";
                        }
                    }
                    if (obj.Operator == "==")
                    {
                        if (cartprice == Convert.ToDecimal(obj.Value))
                        {
                            result = "valid";
                        }
                        else
                        {
                            result = "invalid";
                            message = "Cart price is not equal of " + obj.Value;
                        }
                    }
                    if (obj.Operator == ">=")
                    {
                        if (cartprice >= Convert.ToDecimal(obj.Value))
                        {
                            result = "valid";
                        }
                        else
                        {
                            result = "invalid";
                            message = "Cart price should be equals or greater than of " + obj.Value;
                        }
                    }
                    if (obj.Operator == "<=")
                    {
                        if (cartprice <= Convert.ToDecimal(obj.Value))
                        {
                            result = "valid";
                        }
                        else
                        {
                            result = "invalid";
                            message = "Cart price should be equals or less than of " + obj.Value;
                        }
                    }
                    if (obj.Operator == ">")
                    {
                        if (cartprice > Convert.ToDecimal(obj.Value))
                        {
                            result = "valid";
                        }
                        else
                        {
                            result = "invalid";
                            message = "Cart price should be greater than of " + obj.Value;
                        }
                    }
                    if (obj.Operator == "<")
                    {
                        if (cartprice < Convert.ToDecimal(obj.Value))
                        {
                            result = "valid";
                        }
                        else
                        {
                            result = "invalid";
                            message = "Cart price should be less than of " + obj.Value;
                        }
                    }
                }
            }
            // A '#' inside obj.Value would end up in message and add an extra separator for
            // whoever splits this string.
            return result + "#" + message;
        }
        /// <summary>
        /// Each call pushes a new WishList page onto the current navigation stack, so repeated
        /// calls stack more pages.
        /// </summary>
        async void SnackbarAction()
        {
            await Navigation.PushAsync(new WishList());
        }

        /// <summary>
        /// Runs on tap of the order button, and lets checkout proceed only when the cart has items
        /// and the stored amount reaches the stored threshold.
        /// </summary>
        async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

            try
            {
                // The label reads "Loading" while the database and navigation calls are awaited.
                BottomName.Text = "Loading";
                //Check Minimum Order
                decimal minimum_order = 0;
                // OrderAmount is the threshold and stays 0 when the key is absent; Convert.ToInt32
                // throws on fractional text such as "99.5", which lands in the catch below.
                int OrderAmount = 0;

                if (Application.Current.Properties.ContainsKey("MinimumOrder"))
                {
                    OrderAmount = Convert.ToInt32(Application.Current.Properties["MinimumOrder"].ToString());
                }

                // The item count is checked first, so an empty cart always gets the basket alert
                // whatever amounts are stored.
                if ((await _cartDatabase.GetItemsAsync()).Count > 0)
                {
                    if (Application.Current.Properties.ContainsKey("Minimun_amount"))
                    {
                        // minimum_order stays 0 when this key is absent.
                        minimum_order = Convert.ToDecimal(Application.Current.Properties["Minimun_amount"].ToString());
                    }

                    // A zero amount, whether missing or stored as 0, only restores the label: no
                    // page opens and no alert shows.
                    if (minimum_order != 0)
                    {
                        // Example: MinimumOrder 500 and Minimun_amount 650 gives 650 >= 500 and
                        // opens the confirmation page, 300 shows the alert naming TK.500, and
                        // exactly 500 proceeds.
                        if (minimum_order >= Convert.ToDecimal(OrderAmount))
                        {
                            BottomName.Text = "Place Order";
                            // The label is reset before the push, so it reads correctly once the
                            // modal closes, and wrapping the page in a NavigationPage gives the
                            // modal its own navigation stack.
                            await Navigation.PushModalAsync(new NavigationPage(new ConfirmOrderPage()));

                        }
                        else
                        {
                            BottomName.Text = "Place Order";
                            // The alert quotes the threshold OrderAmount, not the amount that fell
                            // short.
                            await DisplayAlert("Alert", string.Format(
                                "You have to order more than TK.{0} to proceed checkout.", OrderAmount), "OK");
                        }
                    }
                    else
                    {
                        BottomName.Text = "Place Order";
                    }
                }
                else
                {
                    BottomName.Text = "Place Order";
                    await DisplayAlert("Alert", "Please add some item in your basket.", "OK");
                }
            }
            catch (Exception ex)
            {
                // Because the handler is async void, this catch is the only place its errors are
                // handled; it restores the label so the button never stays on "Loading", and only
                // logs the message.
                BottomName.Text = "Place Order";
                Console.WriteLine("//------------ Error ---: " + ex.Message.ToString());
            }
        }
    }
}
