/*
 * Turns one coupon rule into a discount and the total left after it. Control runs down a
 * three-level if/else ladder: the attribute picks a block, the operator picks a test inside it,
 * and the action picks one of three formulas. A leaf whose test passes returns the formula's pair,
 * and one whose test fails returns a zero discount beside subTotal. A null attribute skips the
 * test entirely, an unrecognised attribute string is tested like a subtotal, and in the subtotal
 * and quantity blocks an unrecognised operator is tested as "<".
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.Connectivity;
using CalmeTo.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    public partial class CartPage : ContentPage
    {
        /// <summary>
        /// This method works out a coupon result as "discount#newTotal". Both parts are formatted
        /// with "N0", so they use the current culture's group separator (for example "1,050" under
        /// en-US), and callers that split or parse the string must allow for that. AConAttribute
        /// picks the value that is tested, AConOperator picks the comparison against AConValue, and
        /// simple_action picks the formula. The amount itself comes from the instance member
        /// Discount_amount. Only a category condition awaits (it reads the cart); otherwise the task
        /// is already complete when the method returns.
        /// </summary>
        public async Task<string> AttributeConditions(string AConAttribute, string AConOperator, string simple_action, decimal subTotal, decimal AConValue, decimal totalQty)
        {
            // myAmnt is set only at a leaf whose simple_action is by_percent, by_fixed or
            // cart_fixed. For any other action string, in every block, it reaches the return
            // unchanged, so a caller splitting the result on "#" can get a single piece back.
            string myAmnt = "";
            // Both subtotal names compare the same subTotal argument, so for equal inputs they
            // produce the same string. Nothing in this block tells a discounted subtotal from a
            // plain one.
            if (AConAttribute == "base_subtotal" || AConAttribute == "base_subtotal_with_discount")
            {
                // Decimal equality compares values, not scale, so a subTotal of 200.00 satisfies
                // "==" against an AConValue of 200. A subTotal of 200.01 does not, and it gets the
                // zero-discount pair.
                if (AConOperator == "==")
                {
                    // Each action test owns an inner if that has its own else, so every else binds
                    // to the nearest condition and the following else-if continues the action
                    // chain. Adding a branch without braces can reattach an else to a different
                    // if.
                    if (simple_action == "by_percent")
                        if (subTotal == AConValue)
                        {
                            // discountedPrice holds a rate, not a price: a Discount_amount of 15
                            // becomes 0.15. The discount part on the next line recomputes the same
                            // rate inline, and this variable feeds only the total.
                            var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                            // Convert.ToInt32 rounds subTotal to whole units first and sends
                            // midpoints to the even neighbour, so 10.5 becomes 10 and 11.5 becomes
                            // 12. It throws OverflowException outside the int range. With subTotal
                            // 1200 and Discount_amount 15, the parts are 180 and 1020, so the
                            // string is "180#1,020" under en-US.
                            myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                        }
                        else
                        {
                            // A failed test still returns a two-part string, "0" followed by
                            // subTotal in N0 form, so 1199.6 shows as "1,200" with no discount.
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "by_fixed")
                        if (subTotal == AConValue)
                        {
                            // by_fixed takes Discount_amount off each of the totalQty items, and the
                            // total stops at zero: a subtotal of 300 with Discount_amount 100 and 4
                            // items gives "400#0".
                            myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                        }
                        else
                        {
                            // by_fixed gives no discount whenever subTotal differs from AConValue,
                            // whatever totalQty is, and reports the subtotal as it stands.
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "cart_fixed")
                        if (subTotal == AConValue)
                        {
                            // cart_fixed takes Discount_amount off the cart once, whatever the
                            // quantity, and its total stops at zero too. The ">" and "<" branches
                            // convert Discount_amount with Convert.ToDecimal.
                            myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToInt32(Discount_amount)).ToString("N0");
                        }
                        else
                        {
                            // Discount_amount is never read on this mismatch path; only subTotal
                            // is formatted.
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                }
                else if (AConOperator == "!=")
                {
                    // "!=" inverts the equality test: with AConValue 200, every subTotal except
                    // exactly 200 earns the discount, including 0 and 200.5.
                    if (simple_action == "by_percent")
                        if (subTotal != AConValue)
                        {
                            // Same rate as in the "==" block; a Discount_amount of 20 gives 0.2.
                            var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                            // A subTotal of 345 at 20% gives 0.2 * 345 = 69 and 345 - 69 = 276, so
                            // "69#276".
                            myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                        }
                        else
                        {
                            // Reached only when subTotal equals AConValue, which is the one value
                            // this rule excludes.
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "by_fixed")
                        if (subTotal != AConValue)
                        {
                            // Because of the quantity factor, a cart with no items gets nothing
                            // even when the test passes. Discount_amount 50 with totalQty 0 gives
                            // "0#345" for a subTotal of 345, since 345 - 0 stays 345.
                            myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                        }
                        else
                        {
                            // Reached when subTotal matches AConValue exactly; the pair is zero
                            // plus the unchanged subtotal.
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "cart_fixed")
                        if (subTotal != AConValue)
                        {
                            // cart_fixed ignores totalQty: a subTotal of 180 and a Discount_amount
                            // of 50 give "50#130" however many items the cart holds.
                            myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToInt32(Discount_amount)).ToString("N0");
                        }
                        else
                        {
                            // The excluded value gets no flat cart discount either.
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                }
                else if (AConOperator == ">=")
                {
                    // ">=" includes the boundary: with AConValue 500, a subTotal of 500 qualifies
                    // and 499.99 does not.
                    if (simple_action == "by_percent")
                        if (subTotal >= AConValue)
                        {
                            // The rate is derived here; for 25% it is 0.25.
                            var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                            // The test reads the unrounded subTotal, but the formula uses the
                            // rounded one. 500.4 passes ">= 500", becomes 500, and at 25% yields
                            // "125#375".
                            myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                        }
                        else
                        {
                            // Below the threshold no discount applies and the subtotal passes
                            // through.
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "by_fixed")
                        if (subTotal >= AConValue)
                        {
                            // A subTotal of 600 with 3 items and Discount_amount 40 gives 40 * 3 =
                            // 120 and 600 - 120 = 480, so "120#480". Subtracting the decimal
                            // product from the int makes Math.Max compare decimals.
                            myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                        }
                        else
                        {
                            // A subtotal under AConValue leaves the per-item discount unapplied.
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "cart_fixed")
                        if (subTotal >= AConValue)
                        {
                            // Both operands here come from Convert.ToInt32, so the zero floor is
                            // taken on ints. A subTotal of 700 with Discount_amount 250 prints
                            // "250#450".
                            myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToInt32(Discount_amount)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                }
                else if (AConOperator == "<=")
                {
                    // "<=" admits AConValue itself and everything below it, so a zero or negative
                    // subTotal also qualifies.
                    if (simple_action == "by_percent")
                        if (subTotal <= AConValue)
                        {
                            // A cart with a subTotal of 0 passes this test and yields "0#0".
                            var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                            // A subTotal of 80 at 10% gives parts of 8 and 72, so "8#72".
                            myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                        }
                        else
                        {
                            // Above the ceiling the rule does not apply.
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "by_fixed")
                        if (subTotal <= AConValue)
                        {
                            // A subTotal of 900 with 2 items and Discount_amount 60 gives 120 off,
                            // so "120#780".
                            myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "cart_fixed")
                        if (subTotal <= AConValue)
                        {
                            // A subTotal of 950 with a fixed 100 off gives "100#850".
                            myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToInt32(Discount_amount)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                }
                else if (AConOperator == ">")
                {
                    // ">" excludes the boundary, so a subTotal equal to AConValue falls to the
                    // else and gets "0#" plus the subtotal.
                    if (simple_action == "by_percent")
                        if (subTotal > AConValue)
                        {
                            // Rate for this leaf; 5% gives 0.05.
                            var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                            // A subTotal of 1000.2 passes "> 1000", rounds to 1000, and at 5%
                            // gives "50#950".
                            myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                        }
                        else
                        {
                            // Equal to or below AConValue, there is no discount.
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "by_fixed")
                        if (subTotal > AConValue)
                        {
                            // A subTotal of 1500 with 5 items and Discount_amount 20 gives
                            // "100#1,400" under en-US.
                            myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "cart_fixed")
                        if (subTotal > AConValue)
                        {
                            // Subtracting a decimal makes this Math.Max a decimal comparison,
                            // while the "==" to "<=" blocks floor an int. For whole inputs the
                            // printed text is the same: 1200 less 300 shows "300#900".
                            myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToDecimal(Discount_amount)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                }
                else if (AConOperator == "<")
                {
                    // In the formulas of this block, Convert.ToDecimal(subTotal) keeps the
                    // fraction until N0 rounds each part at the end.
                    if (simple_action == "by_percent")
                        if (subTotal < AConValue)
                        {
                            var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                            // A subTotal of 10.6 at 20% gives 2.12 and 8.48, printed "2#8". The
                            // Convert.ToInt32 form in the blocks above would first make it 11 and
                            // print "2#9".
                            myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToDecimal(subTotal)).ToString("N0") + "#" + (Convert.ToDecimal(subTotal) - discountedPrice * Convert.ToDecimal(subTotal)).ToString("N0");
                        }
                        else
                        {
                            // At or above AConValue no discount applies.
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "by_fixed")
                        if (subTotal < AConValue)
                        {
                            // A subTotal of 10.6 with one item and Discount_amount 3 leaves 7.6,
                            // printed "3#8".
                            myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToDecimal(subTotal) - Discount_amount * totalQty).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "cart_fixed")
                        if (subTotal < AConValue)
                        {
                            // A subTotal of 49.4 less a fixed 10 leaves 39.4, printed "10#39".
                            myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToDecimal(subTotal) - Convert.ToDecimal(Discount_amount)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                }
                else
                    if (simple_action == "by_percent")
                    if (subTotal < AConValue)
                    {
                        // This leaf sits under the else that catches every operator not matched
                        // above, null and strings such as "{}" included. Such rules are tested
                        // exactly like "<", so subTotal must be below AConValue.
                        var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                        // Same decimal formula as the "<" block: a subTotal of 250 at 10% gives
                        // "25#225".
                        myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToDecimal(subTotal)).ToString("N0") + "#" + (Convert.ToDecimal(subTotal) - discountedPrice * Convert.ToDecimal(subTotal)).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
                else if (simple_action == "by_fixed")
                    if (subTotal < AConValue)
                    {
                        // Same as the "<" by_fixed leaf: a subTotal of 300, 2 items and
                        // Discount_amount 25 give "50#250".
                        myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToDecimal(subTotal) - Discount_amount * totalQty).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
                else if (simple_action == "cart_fixed")
                    if (subTotal < AConValue)
                    {
                        // A subTotal of 120 with a fixed 20 off gives "20#100".
                        myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToDecimal(subTotal) - Convert.ToDecimal(Discount_amount)).ToString("N0");
                    }
                    else
                    {
                        // An unrecognised operator with subTotal at or above AConValue gives no
                        // discount.
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
            }
            else if (AConAttribute == "total_qty")
            {
                // In the total_qty block, the condition reads totalQty. The discount is still
                // worked out from subTotal (by_fixed counts the items, as everywhere). For example,
                // the rule ">= 3" with 3 items, a subtotal of 500 and 10% gives "50#450".
                if (AConOperator == "==")
                {
                    // The test here is on the item count. With AConValue 3, a cart of exactly 3
                    // items qualifies whatever its subtotal, while the formula still uses the
                    // rounded subTotal.
                    if (simple_action == "by_percent")
                        if (totalQty == AConValue)
                        {
                            var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                            // 3 items worth 240 at 10% give "24#216".
                            myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                        }
                        else
                        {
                            // Any other count leaves the cart at full price.
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "by_fixed")
                        if (totalQty == AConValue)
                        {
                            // by_fixed multiplies by the same count that the test just matched.
                            // With AConValue 4 and Discount_amount 25 the discount is always 100,
                            // so a subTotal of 400 gives "100#300".
                            myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "cart_fixed")
                        if (totalQty == AConValue)
                        {
                            // cart_fixed takes the flat amount once: 4 items, a subTotal of 400
                            // and Discount_amount 60 give "60#340".
                            myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToInt32(Discount_amount)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                }
                else if (AConOperator == "!=")
                {
                    // "!=" on the count: every quantity except AConValue earns the discount,
                    // including a cart with totalQty 0.
                    if (simple_action == "by_percent")
                        if (totalQty != AConValue)
                        {
                            var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                            // With AConValue 3, a cart of 5 items worth 500 at 20% gives
                            // "100#400".
                            myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                        }
                        else
                        {
                            // Only the excluded count lands here.
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "by_fixed")
                        if (totalQty != AConValue)
                        {
                            // With totalQty 0 the test can pass, yet the discount is 0, because
                            // the formula multiplies by the same count.
                            myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "cart_fixed")
                        if (totalQty != AConValue)
                        {
                            // The flat amount ignores the count: a subTotal of 500 with 50 off
                            // gives "50#450".
                            myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToInt32(Discount_amount)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                }
                else if (AConOperator == ">=")
                {
                    // ">=" on the count includes AConValue: with AConValue 2, carts of 2 or more
                    // items qualify.
                    if (simple_action == "by_percent")
                        if (totalQty >= AConValue)
                        {
                            var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                            // 2 items worth 330 at 30% give 99 and 231, so "99#231".
                            myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                        }
                        else
                        {
                            // A cart with fewer items than AConValue gets nothing.
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "by_fixed")
                        if (totalQty >= AConValue)
                        {
                            // 6 items at 15 each off a subtotal of 600 give "90#510".
                            myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "cart_fixed")
                        if (totalQty >= AConValue)
                        {
                            // A subTotal of 800 with a flat 150 off gives "150#650".
                            myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToInt32(Discount_amount)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                }
                else if (AConOperator == "<=")
                {
                    // "<=" on the count: AConValue 2 admits carts of 0, 1 or 2 items.
                    if (simple_action == "by_percent")
                        if (totalQty <= AConValue)
                        {
                            var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                            // 1 item priced 75 at 20% gives 15 and 60, so "15#60".
                            myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                        }
                        else
                        {
                            // More items than AConValue means no discount.
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "by_fixed")
                        if (totalQty <= AConValue)
                        {
                            // 2 items at 10 each off a subtotal of 150 give "20#130".
                            myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "cart_fixed")
                        if (totalQty <= AConValue)
                        {
                            // 1 item at 75 with a flat 25 off gives "25#50".
                            myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToInt32(Discount_amount)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                }
                else if (AConOperator == ">")
                {
                    // ">" on the count excludes AConValue, so for whole counts AConValue 5 needs
                    // at least 6 items.
                    if (simple_action == "by_percent")
                        if (totalQty > AConValue)
                        {
                            var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                            // 6 items worth 1200 at 10% give "120#1,080" under en-US.
                            myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "by_fixed")
                        if (totalQty > AConValue)
                        {
                            // 6 items at 10 each off 1200 give "60#1,140".
                            myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "cart_fixed")
                        if (totalQty > AConValue)
                        {
                            // This is the decimal floor again: 1200 less 200 gives "200#1,000".
                            myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToDecimal(Discount_amount)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                }
                else if (AConOperator == "<")
                {
                    // "<" on the count uses the decimal form of subTotal in its formulas, as the
                    // subtotal "<" block does.
                    if (simple_action == "by_percent")
                        if (totalQty < AConValue)
                        {
                            var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                            // 1 item priced 19.9 at 10% gives 1.99 and 17.91, printed "2#18".
                            myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToDecimal(subTotal)).ToString("N0") + "#" + (Convert.ToDecimal(subTotal) - discountedPrice * Convert.ToDecimal(subTotal)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "by_fixed")
                        if (totalQty < AConValue)
                        {
                            // 2 items with a subTotal of 39.8 and Discount_amount 5 leave 29.8,
                            // printed "10#30".
                            myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToDecimal(subTotal) - Discount_amount * totalQty).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "cart_fixed")
                        if (totalQty < AConValue)
                        {
                            // A subTotal of 39.8 less a flat 5 leaves 34.8, printed "5#35".
                            myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToDecimal(subTotal) - Convert.ToDecimal(Discount_amount)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                }
                else
                    if (simple_action == "by_percent")
                    if (totalQty < AConValue)
                    {
                        // Any other operator on the count, null included, is tested as totalQty <
                        // AConValue.
                        var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                        // 2 items worth 100 at 50% give "50#50".
                        myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToDecimal(subTotal)).ToString("N0") + "#" + (Convert.ToDecimal(subTotal) - discountedPrice * Convert.ToDecimal(subTotal)).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
                else if (simple_action == "by_fixed")
                    if (totalQty < AConValue)
                    {
                        // 1 item worth 40 with Discount_amount 15 gives "15#25".
                        myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToDecimal(subTotal) - Discount_amount * totalQty).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
                else if (simple_action == "cart_fixed")
                    if (totalQty < AConValue)
                    {
                        myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToDecimal(subTotal) - Convert.ToDecimal(Discount_amount)).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
            }
            else if (AConAttribute == "category_ids")
            {
                // A category condition asks whether a cart line is in the category AConValue, so
                // "==" and "!=" test the cart's lines, not subTotal, and the set operators ("{}",
                // "()" and their "!" forms) that fall to the last else test them the same way.
                bool inCategory = (await _cartDatabase.GetItemsAsync()).Any(c => (c.CategoryIds ?? "").Split(',').Any(id => id.Trim() == AConValue.ToString()));
                // inCategory is true when at least one cart line lists AConValue among its
                // comma-separated CategoryIds, compared as text after trimming spaces. For
                // example, lines "3,7" and " 12" match an AConValue of 12 on the second line, and
                // a cart with no items gives false. With "==", a match discounts the whole
                // subTotal, not only the matching lines.
                if (AConOperator == "==")
                {
                    if (simple_action == "by_percent")
                        if (inCategory)
                        {
                            var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                            // With a match, a subTotal of 400 at 15% gives "60#340".
                            myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                        }
                        else
                        {
                            // No line in the category means no discount.
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "by_fixed")
                        if (inCategory)
                        {
                            // totalQty counts every item, matching or not: 3 items, one line in
                            // the category, Discount_amount 10 and a subTotal of 300 give
                            // "30#270".
                            myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "cart_fixed")
                        if (inCategory)
                        {
                            // With a match, a subTotal of 300 with a flat 40 off gives "40#260".
                            myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToInt32(Discount_amount)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                }
                else if (AConOperator == "!=")
                {
                    // "!=" discounts carts with no line in the category, and that includes a cart
                    // with no items.
                    if (simple_action == "by_percent")
                        if (!inCategory)
                        {
                            var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                            // With no match, a subTotal of 200 at 10% gives "20#180".
                            myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                        }
                        else
                        {
                            // A single matching line is enough to block the discount.
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "by_fixed")
                        if (!inCategory)
                        {
                            myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "cart_fixed")
                        if (!inCategory)
                        {
                            myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToInt32(Discount_amount)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                }
                else if (AConOperator == ">=")
                {
                    // These ordering operators compare subTotal with AConValue, as the subtotal
                    // block does, so here AConValue is read as an amount. AConValue 300 with a
                    // subtotal of 350 passes ">=".
                    if (simple_action == "by_percent")
                        if (subTotal >= AConValue)
                        {
                            var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                            myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "by_fixed")
                        if (subTotal >= AConValue)
                        {
                            myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "cart_fixed")
                        if (subTotal >= AConValue)
                        {
                            myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToInt32(Discount_amount)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                }
                else if (AConOperator == "<=")
                {
                    // A subTotal of 280 passes "<= 300"; at 10% it gives "28#252".
                    if (simple_action == "by_percent")
                        if (subTotal <= AConValue)
                        {
                            var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                            myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "by_fixed")
                        if (subTotal <= AConValue)
                        {
                            myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "cart_fixed")
                        if (subTotal <= AConValue)
                        {
                            myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToInt32(Discount_amount)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                }
                else if (AConOperator == ">")
                {
                    // A subTotal of 301 passes "> 300"; with a flat 50 off it gives "50#251".
                    if (simple_action == "by_percent")
                        if (subTotal > AConValue)
                        {
                            var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                            myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "by_fixed")
                        if (subTotal > AConValue)
                        {
                            myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "cart_fixed")
                        if (subTotal > AConValue)
                        {
                            myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToDecimal(Discount_amount)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                }
                else if (AConOperator == "<")
                {
                    // The decimal formulas apply here as in the subtotal "<" block: 99.4 at 10%
                    // gives 9.94 and 89.46, printed "10#89".
                    if (simple_action == "by_percent")
                        if (subTotal < AConValue)
                        {
                            var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                            myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToDecimal(subTotal)).ToString("N0") + "#" + (Convert.ToDecimal(subTotal) - discountedPrice * Convert.ToDecimal(subTotal)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "by_fixed")
                        if (subTotal < AConValue)
                        {
                            myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToDecimal(subTotal) - Discount_amount * totalQty).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                    else if (simple_action == "cart_fixed")
                        if (subTotal < AConValue)
                        {
                            myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToDecimal(subTotal) - Convert.ToDecimal(Discount_amount)).ToString("N0");
                        }
                        else
                        {
                            myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                        }
                }
                else
                    if (simple_action == "by_percent")
                    if (inCategory != (AConOperator ?? "").StartsWith("!"))
                    {
                        // The != against StartsWith("!") turns the set operators into a membership
                        // test. "{}" or "()" with a matching line gives true != false, so the
                        // discount applies, while "!{}" or "!()" with a match gives true != true,
                        // so it does not. The ?? "" keeps a null operator from throwing and makes
                        // it act as a positive test.
                        var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                        myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToDecimal(subTotal)).ToString("N0") + "#" + (Convert.ToDecimal(subTotal) - discountedPrice * Convert.ToDecimal(subTotal)).ToString("N0");
                    }
                    else
                    {
                        // A matching line under a "!" operator, or no match under any other
                        // operator, gives no discount.
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
                else if (simple_action == "by_fixed")
                    if (inCategory != (AConOperator ?? "").StartsWith("!"))
                    {
                        // The count still covers every item in the cart: a match with 2 items,
                        // Discount_amount 15 and a subTotal of 90 gives "30#60".
                        myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToDecimal(subTotal) - Discount_amount * totalQty).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
                else if (simple_action == "cart_fixed")
                    if (inCategory != (AConOperator ?? "").StartsWith("!"))
                    {
                        // A match with a subTotal of 90 and a flat 15 off gives "15#75".
                        myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToDecimal(subTotal) - Convert.ToDecimal(Discount_amount)).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
            }
            else if (AConAttribute == null)
            {
                // With no attribute there is no test at all and AConValue is never read; the
                // chosen action applies outright.
                if (simple_action == "by_percent")
                {
                    var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                    // A subTotal of 640 at 25% gives 160 and 480, so "160#480" whatever AConValue
                    // holds.
                    myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                }
                else if (simple_action == "by_fixed")
                    myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                else if (simple_action == "cart_fixed")
                    myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToInt32(Discount_amount)).ToString("N0");
            }
            else if (AConOperator == "==")
            {
                // Any non-null attribute string not named above reaches this chain. From here to
                // the end the tests are the subtotal comparisons again, so an unrecognised
                // attribute behaves like base_subtotal.
                if (simple_action == "by_percent")
                    if (subTotal == AConValue)
                    {
                        var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                        myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
                else if (simple_action == "by_fixed")
                    if (subTotal == AConValue)
                    {
                        myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
                else if (simple_action == "cart_fixed")
                    if (subTotal == AConValue)
                    {
                        myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToInt32(Discount_amount)).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
            }
            else if (AConOperator == "!=")
            {
                // With an unrecognised attribute, "!=" still compares subTotal: AConValue 100
                // excludes a subtotal of exactly 100.
                if (simple_action == "by_percent")
                    if (subTotal != AConValue)
                    {
                        var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                        myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
                else if (simple_action == "by_fixed")
                    if (subTotal != AConValue)
                    {
                        myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
                else if (simple_action == "cart_fixed")
                    if (subTotal != AConValue)
                    {
                        myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToInt32(Discount_amount)).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
            }
            else if (AConOperator == ">=")
            {
                // ">=" includes AConValue here too, so a subtotal of 100 passes against 100.
                if (simple_action == "by_percent")
                    if (subTotal >= AConValue)
                    {
                        var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                        myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
                else if (simple_action == "by_fixed")
                    if (subTotal >= AConValue)
                    {
                        myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
                else if (simple_action == "cart_fixed")
                    if (subTotal >= AConValue)
                    {
                        myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToInt32(Discount_amount)).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
            }
            else if (AConOperator == "<=")
            {
                // "<=" here admits AConValue and anything below it.
                if (simple_action == "by_percent")
                    if (subTotal <= AConValue)
                    {
                        var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                        myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
                else if (simple_action == "by_fixed")
                    if (subTotal <= AConValue)
                    {
                        myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
                else if (simple_action == "cart_fixed")
                    if (subTotal <= AConValue)
                    {
                        myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToInt32(Discount_amount)).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
            }
            else if (AConOperator == ">")
            {
                // ">" here excludes AConValue, so a subtotal equal to it gets the zero-discount
                // pair.
                if (simple_action == "by_percent")
                    if (subTotal > AConValue)
                    {
                        var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                        myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToInt32(subTotal)).ToString("N0") + "#" + (Convert.ToInt32(subTotal) - discountedPrice * Convert.ToInt32(subTotal)).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
                else if (simple_action == "by_fixed")
                    if (subTotal > AConValue)
                    {
                        myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Discount_amount * totalQty).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
                else if (simple_action == "cart_fixed")
                    if (subTotal > AConValue)
                    {
                        myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToInt32(subTotal) - Convert.ToDecimal(Discount_amount)).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
            }
            else if (AConOperator == "<")
            {
                // This "<" leaf keeps subTotal's fraction, like the other "<" blocks.
                if (simple_action == "by_percent")
                    if (subTotal < AConValue)
                    {
                        var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                        myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToDecimal(subTotal)).ToString("N0") + "#" + (Convert.ToDecimal(subTotal) - discountedPrice * Convert.ToDecimal(subTotal)).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
                else if (simple_action == "by_fixed")
                    if (subTotal < AConValue)
                    {
                        myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToDecimal(subTotal) - Discount_amount * totalQty).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
                else if (simple_action == "cart_fixed")
                    if (subTotal < AConValue)
                    {
                        myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToDecimal(subTotal) - Convert.ToDecimal(Discount_amount)).ToString("N0");
                    }
                    else
                    {
                        myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                    }
            }
            else
                if (simple_action == "by_percent")
                if (subTotal < AConValue)
                {
                    // With both the attribute and the operator unrecognised, the rule still
                    // applies only when subTotal < AConValue.
                    var discountedPrice = Convert.ToDecimal(Discount_amount) / 100;
                    myAmnt = (Convert.ToDecimal(Discount_amount) / 100 * Convert.ToDecimal(subTotal)).ToString("N0") + "#" + (Convert.ToDecimal(subTotal) - discountedPrice * Convert.ToDecimal(subTotal)).ToString("N0");
                }
                else
                {
                    myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                }
            else if (simple_action == "by_fixed")
                if (subTotal < AConValue)
                {
                    myAmnt = (Discount_amount * totalQty).ToString("N0") + "#" + Math.Max(0, Convert.ToDecimal(subTotal) - Discount_amount * totalQty).ToString("N0");
                }
                else
                {
                    myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                }
            else if (simple_action == "cart_fixed")
                if (subTotal < AConValue)
                {
                    myAmnt = Discount_amount.ToString("N0") + "#" + Math.Max(0, Convert.ToDecimal(subTotal) - Convert.ToDecimal(Discount_amount)).ToString("N0");
                }
                else
                {
                    myAmnt = 0.ToString() + "#" + subTotal.ToString("N0");
                }
            // The pair is returned whether or not the condition held; only an action outside the
            // three known kinds leaves myAmnt at its starting value.
            return myAmnt;
        }
    }
}
