/*
 * Applies a typed coupon code on the cart page. It looks up the code and fetches the code's sales
 * rule, then checks that the rule is active and that today falls in its date range. It totals the
 * local cart and chooses a base amount from the rule's category condition. CouponCodeConditions
 * turns that base into a discount, which is stored in Application.Current.Properties and shown on
 * the Discount label. Results pass through page fields shared with the rest of the partial class:
 * ruleid, couponid, Coupon_Code, salesname, PriceForDisCoupon, existPriceInCoupon and the ACC*
 * fields. Every rejection re-enables btnCoupons, stops activityin and shows an alert before the
 * totals are refreshed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using CalmeTo.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    public partial class CartPage : ContentPage
    {
        /// <summary>
        /// The Apply button awaits it, so what it throws (no network) reaches that handler's catch;
        /// GetSubTotal starts it without waiting. Every path that returns normally still ends in
        /// GetSubTotal (without re-applying the coupon), so the totals on screen are refreshed
        /// whether the coupon was applied, rejected or not found.
        /// </summary>
        public async Task SetDiscountByCouponCode(string couponText)
        {
            List<CouponCode> coupons = await _apiCategory.GetCouponCodeAsync(couponText);
            // An empty list from the coupon lookup means the code is unknown. That case goes
            // straight to the "not found" branch at the end, with no call to the sales-rule
            // service.
            if (coupons.Count > 0)
            {
                // Each pass overwrites the same four page fields. When the lookup returns several
                // coupons, only the last one's rule id, coupon id, expiry and code remain; with a
                // single coupon this is a plain copy. These fields keep their values after the
                // method returns.
                foreach (var v in coupons)
                {
                    ruleid = v.rule_id;
                    couponid = v.coupon_id;
                    coupon_expiration = v.expiration_date;
                    Coupon_Code = v.code;
                }
                // A rule id of 0 counts as no rule. The coupon is then rejected as "not valid"
                // without any call for its sales rule.
                if (ruleid != 0)
                {
                    // The rule id is sent as a string. The returned rule's FromDate, ToDate,
                    // IsActive, Name and ActionCondition drive every decision below.
                    SalesRules salesrule = await _apiCategory.GetSalesRulesAsync(ruleid.ToString());

                    // Round-tripping through a short date string cuts the time of day, so both
                    // bounds become midnight of their day. The string is written and read back
                    // with the current culture, so the format has to survive that round trip. A
                    // rule with no end date has no last day.
                    DateTime fromDate = DateTime.Parse(Convert.ToDateTime(salesrule.FromDate).ToShortDateString());
                    DateTime toDate = salesrule.ToDate == null ? DateTime.MaxValue : DateTime.Parse(Convert.ToDateTime(salesrule.ToDate).ToShortDateString());

                    // An inactive rule reaches the outer else. That branch gives the same cleanup
                    // and "not valid" alert as a date out of range or a zero rule id, so the alert
                    // alone does not tell these cases apart.
                    if (salesrule.IsActive)
                    {
                        // The check uses local device time against the day-truncated bounds. For
                        // example, if the rule runs from 1st to 10th, it passes from midnight on
                        // the 1st to the end of the 10th.
                        if (DateTime.Now >= fromDate && DateTime.Now.Date <= toDate)
                        {
                            // salesname and Is_active are set only after both the active check and
                            // the date check pass. On any rejection they keep whatever an earlier
                            // call left in them.
                            salesname = salesrule.Name;
                            Is_active = salesrule.IsActive;

                            // tprice builds the whole-cart base amount: each line's price times
                            // quantity, then delivery fee and VAT. totalQty sums quantities across
                            // lines, while totalItems counts lines. totalItems is only set when
                            // the cart has lines, so an empty cart leaves its earlier value.
                            decimal tprice = new decimal();
                            decimal taxprice = new decimal();
                            totalQty = new decimal();
                            int deliverycharge = 0;

                            // The cart is read once from the local database. The same getp list is
                            // walked again in each category branch below, so all branches see the
                            // same lines.
                            List<Cart> getp = await _cartDatabase.GetItemsAsync();
                            if (getp.Count > 0)
                            {
                                totalItems = getp.Count;
                                foreach (var q in getp)
                                {
                                    // For example, lines of 120 × 2 and 50 × 1 give tprice 290 and
                                    // totalQty 3.
                                    tprice += q.Price * q.Quantity;
                                    totalQty += q.Quantity;
                                }
                            }

                            // Both extra charges are read through their string form. Deliveryfee
                            // must parse as an int and Vat as a decimal, or Convert throws. A
                            // missing key leaves that charge at 0.
                            if (Application.Current.Properties.ContainsKey("Deliveryfee"))
                            {
                                deliverycharge = Convert.ToInt32(Application.Current.Properties["Deliveryfee"].ToString());
                            }
                            if (Application.Current.Properties.ContainsKey("Vat"))
                            {
                                taxprice = Convert.ToDecimal(Application.Current.Properties["Vat"].ToString());
                            }
                            // Continuing the example, a delivery fee of 60 and a stored Vat of 15
                            // make tprice 365. The Vat value is added as an amount, not applied as
                            // a rate.
                            tprice = tprice + deliverycharge + taxprice;


                            // CouponDis receives the '#'-separated string returned by
                            // CouponCodeConditions. Only its first part, the discount amount, is
                            // read further down.
                            var CouponDis = "";
                            var acc = salesrule.ActionCondition.Conditions;
                            if (acc != null)
                            {
                                // action_condition is called once for each of the three attribute
                                // groups, always with the whole-cart tprice and totalQty. Only the
                                // string form of each result is used. Split on '#', it yields a
                                // status that is compared with "valid" and "invalid", and a
                                // message for the alert.
                                var quotePrice = acc.Where(u => u.AttributeName == "quote_item_price").ToList();
                                var quoteItemPrice = action_condition(quotePrice, tprice, totalQty);

                                var quoteQty = acc.Where(u => u.AttributeName == "quote_item_qty").ToList();
                                var quoteItemQty = action_condition(quoteQty, tprice, totalQty);

                                var specialOff = acc.Where(u => u.AttributeName == "special_offetr").ToList();
                                var specialOffer = action_condition(specialOff, tprice, totalQty);

                                // Only a rule with a category_ids condition takes the category
                                // split below. Any other rule that has conditions falls to the
                                // else and is discounted on the whole tprice. With several
                                // category_ids conditions, each is handled in turn, and the last
                                // one that sets CouponDis decides the discount.
                                if (acc.Where(u => u.AttributeName == "category_ids").ToList().Count > 0)
                                {
                                    var cate = acc.Where(u => u.AttributeName == "category_ids").ToList();
                                    foreach (var i in cate)
                                    {
                                        // The ACC* page fields hold the condition being handled.
                                        // Because they are fields, they still hold the last
                                        // condition's values after the method returns.
                                        ACCconType = i.ConditionType; ACCoperator = i.Operator; ACCattribute = i.AttributeName; ACCvalue = i.Value;
                                        // The condition type must contain one of these class-name
                                        // strings. The second string begins with the third, so the
                                        // third test alone already covers it. A condition of any
                                        // other type leaves CouponDis as it was.
                                        if (ACCconType.Contains("Magento\\SalesRule\\Model\\Rule\\Condition\\Address") || ACCconType.Contains("Magento\\SalesRule\\Model\\Rule\\Condition\\Product\\Found") || ACCconType.Contains("Magento\\SalesRule\\Model\\Rule\\Condition\\Product"))
                                        {
                                            // Part [1] is read from all three results, so each
                                            // action_condition result must contain a '#' or the
                                            // indexing throws. The messages are split out even
                                            // when none will be shown.
                                            var op1 = quoteItemPrice.ToString().Split('#')[0];
                                            var op2 = quoteItemQty.ToString().Split('#')[0];
                                            var op3 = specialOffer.ToString().Split('#')[0];

                                            var msg1 = quoteItemPrice.ToString().Split('#')[1];
                                            var msg2 = quoteItemQty.ToString().Split('#')[1];
                                            var msg3 = specialOffer.ToString().Split('#')[1];

                                            // cate holds only category_ids entries, so this test
                                            // always passes here.
                                            if (ACCattribute == "category_ids")
                                            {
                                                // If any of the three checks reports "valid", the
                                                // first set of operator branches runs. An "invalid"
                                                // result rejects the coupon only when none of the
                                                // checks is "valid". When neither word appears, the
                                                // second set of operator branches below runs, and it
                                                // splits the cart the same way as the first.
                                                if (op1 == "valid" || op2 == "valid" || op3 == "valid")
                                                {
                                                    // For "!=" the cart is split into matching and
                                                    // non-matching lines. A line matches if it shares
                                                    // any category id with the condition; its total goes
                                                    // to PriceForDisCoupon, and the rest go to
                                                    // existPriceInCoupon. Lines with null CategoryIds
                                                    // count in neither. The discount is based on the
                                                    // non-matching subtotal, without delivery or VAT.
                                                    // Example: line A (categories "3,7", 100 × 2), line
                                                    // B ("9", 50 × 1) and condition value "7" give 200
                                                    // matching and 50 non-matching, so 50 is passed.
                                                    if (ACCoperator == "!=")
                                                    {
                                                        PriceForDisCoupon = 0; existPriceInCoupon = 0;
                                                        if (getp.Count > 0)
                                                        {
                                                            foreach (var v in getp)
                                                            {
                                                                var cartPid = v.CategoryIds;
                                                                if (cartPid != null)
                                                                {
                                                                    // Both strings are comma-separated integer ids.
                                                                    // Empty entries are dropped, but any entry that is
                                                                    // not a number makes int.Parse throw. The
                                                                    // condition's list is parsed again for every cart
                                                                    // line.
                                                                    int[] cartPids = cartPid.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                                                                    int[] couponC = ACCvalue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();

                                                                    // A single shared id is enough for a line to match.
                                                                    // Intersect also drops duplicates, so a repeated id
                                                                    // changes nothing.
                                                                    if ((cartPids.Intersect(couponC)).Count() > 0)
                                                                        PriceForDisCoupon = PriceForDisCoupon + (v.Price * v.Quantity);
                                                                    else
                                                                        existPriceInCoupon = existPriceInCoupon + (v.Price * v.Quantity);
                                                                }
                                                            }
                                                        }
                                                        CouponDis = await CouponCodeConditions(existPriceInCoupon, totalQty);
                                                    }
                                                    else if (ACCoperator == "==")
                                                    {
                                                        // For "==" the matching subtotal is passed, and
                                                        // lines with null CategoryIds are left out. When
                                                        // nothing matches, the code falls back to the
                                                        // non-matching subtotal. In the example above 200 is
                                                        // passed; with condition value "5" nothing matches,
                                                        // so 250 is passed.
                                                        PriceForDisCoupon = 0; existPriceInCoupon = 0;
                                                        if (getp.Count > 0)
                                                        {
                                                            foreach (var v in getp)
                                                            {
                                                                var cartPid = v.CategoryIds;
                                                                if (cartPid != null)
                                                                {
                                                                    int[] cartPids = cartPid.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                                                                    int[] couponC = ACCvalue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();

                                                                    if ((cartPids.Intersect(couponC)).Count() > 0)
                                                                        PriceForDisCoupon = PriceForDisCoupon + (v.Price * v.Quantity);
                                                                    else
                                                                        existPriceInCoupon = existPriceInCoupon + (v.Price * v.Quantity);
                                                                }
                                                            }
                                                        }

                                                        if (PriceForDisCoupon == 0)
                                                            PriceForDisCoupon = existPriceInCoupon;

                                                        CouponDis = await CouponCodeConditions(PriceForDisCoupon, totalQty);
                                                    }
                                                    else if (ACCoperator == "{}")
                                                    {
                                                        // "{}" passes the same amount as "==", matching
                                                        // subtotal with fallback, but lines without
                                                        // categories count toward the non-matching subtotal,
                                                        // as noted below.
                                                        PriceForDisCoupon = 0; existPriceInCoupon = 0;
                                                        if (getp.Count > 0)
                                                        {
                                                            foreach (var v in getp)
                                                            {
                                                                // Unlike the != and == branches, a line with null
                                                                // CategoryIds is not skipped: it has no category, so
                                                                // it adds to the non-matching subtotal.
                                                                int[] cartPids = (v.CategoryIds ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                                                                int[] couponC = ACCvalue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();

                                                                if ((cartPids.Intersect(couponC)).Count() > 0)
                                                                    PriceForDisCoupon = PriceForDisCoupon + (v.Price * v.Quantity);
                                                                else
                                                                    existPriceInCoupon = existPriceInCoupon + (v.Price * v.Quantity);
                                                            }
                                                        }

                                                        if (PriceForDisCoupon == 0)
                                                            PriceForDisCoupon = existPriceInCoupon;

                                                        CouponDis = await CouponCodeConditions(PriceForDisCoupon, totalQty);
                                                    }
                                                    else if (ACCoperator == "!{}")
                                                    {
                                                        // "!{}" passes the non-matching subtotal, as "!="
                                                        // does. The fallback assignment just before the call
                                                        // leaves PriceForDisCoupon set, but it does not
                                                        // change the amount passed.
                                                        PriceForDisCoupon = 0; existPriceInCoupon = 0;
                                                        if (getp.Count > 0)
                                                        {
                                                            foreach (var v in getp)
                                                            {
                                                                int[] cartPids = (v.CategoryIds ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                                                                int[] couponC = ACCvalue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();

                                                                if ((cartPids.Intersect(couponC)).Count() > 0)
                                                                    PriceForDisCoupon = PriceForDisCoupon + (v.Price * v.Quantity);
                                                                else
                                                                    existPriceInCoupon = existPriceInCoupon + (v.Price * v.Quantity);
                                                            }
                                                        }

                                                        if (PriceForDisCoupon == 0)
                                                            PriceForDisCoupon = existPriceInCoupon;

                                                        CouponDis = await CouponCodeConditions(existPriceInCoupon, totalQty);
                                                    }
                                                    else if (ACCoperator == "()")
                                                    {
                                                        // "()" passes the matching subtotal, with the same
                                                        // fallback to the non-matching subtotal as "==".
                                                        PriceForDisCoupon = 0; existPriceInCoupon = 0;
                                                        if (getp.Count > 0)
                                                        {
                                                            foreach (var v in getp)
                                                            {
                                                                int[] cartPids = (v.CategoryIds ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                                                                int[] couponC = ACCvalue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();

                                                                if ((cartPids.Intersect(couponC)).Count() > 0)
                                                                    PriceForDisCoupon = PriceForDisCoupon + (v.Price * v.Quantity);
                                                                else
                                                                    existPriceInCoupon = existPriceInCoupon + (v.Price * v.Quantity);
                                                            }
                                                        }

                                                        if (PriceForDisCoupon == 0)
                                                            PriceForDisCoupon = existPriceInCoupon;

                                                        CouponDis = await CouponCodeConditions(PriceForDisCoupon, totalQty);
                                                    }
                                                    else if (ACCoperator == "!()")
                                                    {
                                                        // "!()" passes the non-matching subtotal. Lines
                                                        // without categories are counted in it.
                                                        PriceForDisCoupon = 0; existPriceInCoupon = 0;
                                                        if (getp.Count > 0)
                                                        {
                                                            foreach (var v in getp)
                                                            {
                                                                int[] cartPids = (v.CategoryIds ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                                                                int[] couponC = ACCvalue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();

                                                                if ((cartPids.Intersect(couponC)).Count() > 0)
                                                                    PriceForDisCoupon = PriceForDisCoupon + (v.Price * v.Quantity);
                                                                else
                                                                    existPriceInCoupon = existPriceInCoupon + (v.Price * v.Quantity);
                                                            }
                                                        }

                                                        if (PriceForDisCoupon == 0)
                                                            PriceForDisCoupon = existPriceInCoupon;

                                                        CouponDis = await CouponCodeConditions(existPriceInCoupon, totalQty);
                                                    }
                                                }
                                                else if (op1 == "invalid" || op2 == "invalid" || op3 == "invalid")
                                                {
                                                    // This path rejects the coupon: the stored coupon
                                                    // code and discount are removed. The Discount label
                                                    // is reset to 0 only when a discount had been
                                                    // stored.
                                                    if (Application.Current.Properties.ContainsKey("CouponCode"))
                                                        Application.Current.Properties.Remove("CouponCode");

                                                    if (Application.Current.Properties.ContainsKey("Discount_amount"))
                                                    {
                                                        Application.Current.Properties.Remove("Discount_amount");
                                                        Discount.Text = "৳ " + 0.ToString();
                                                    }

                                                    // These settings put the entry controls back so the
                                                    // user can try another code, and stop the activityin
                                                    // spinner.
                                                    btnCoupons.IsEnabled = true;
                                                    btnCoupons.IsVisible = true;
                                                    CouponCode.IsEnabled = true;
                                                    activityin.IsEnabled = false;
                                                    activityin.IsVisible = false;
                                                    activityin.IsRunning = false;

                                                    var msg = "";
                                                    // The alert shows the message of the first "invalid"
                                                    // result, checked in the order price, quantity,
                                                    // special offer.
                                                    if (op1 == "invalid")
                                                        msg = msg1;
                                                    else if (op2 == "invalid")
                                                        msg = msg2;
                                                    else if (op3 == "invalid")
                                                        msg = msg3;

                                                    await DisplayAlert("Alert", msg, "OK");
                                                }
                                                else if (ACCoperator == "!=")
                                                {
                                                    PriceForDisCoupon = 0; existPriceInCoupon = 0;
                                                    if (getp.Count > 0)
                                                    {
                                                        foreach (var v in getp)
                                                        {
                                                            var cartPid = v.CategoryIds;
                                                            if (cartPid != null)
                                                            {
                                                                int[] cartPids = cartPid.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                                                                int[] couponC = ACCvalue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();

                                                                if ((cartPids.Intersect(couponC)).Count() > 0)
                                                                    PriceForDisCoupon = PriceForDisCoupon + (v.Price * v.Quantity);
                                                                else
                                                                    existPriceInCoupon = existPriceInCoupon + (v.Price * v.Quantity);
                                                            }
                                                        }
                                                    }
                                                    CouponDis = await CouponCodeConditions(existPriceInCoupon, totalQty);
                                                }
                                                else if (ACCoperator == "==")
                                                {
                                                    // This "==" passes the matching subtotal, or the
                                                    // non-matching subtotal when nothing matched. Lines
                                                    // without categories are skipped.
                                                    PriceForDisCoupon = 0; existPriceInCoupon = 0;
                                                    if (getp.Count > 0)
                                                    {
                                                        foreach (var v in getp)
                                                        {
                                                            var cartPid = v.CategoryIds;
                                                            if (cartPid != null)
                                                            {
                                                                int[] cartPids = cartPid.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                                                                int[] couponC = ACCvalue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();

                                                                if ((cartPids.Intersect(couponC)).Count() > 0)
                                                                    PriceForDisCoupon = PriceForDisCoupon + (v.Price * v.Quantity);
                                                                else
                                                                    existPriceInCoupon = existPriceInCoupon + (v.Price * v.Quantity);
                                                            }
                                                        }
                                                    }

                                                    if (PriceForDisCoupon == 0)
                                                        PriceForDisCoupon = existPriceInCoupon;

                                                    CouponDis = await CouponCodeConditions(PriceForDisCoupon, totalQty);
                                                }
                                                else if (ACCoperator == "{}")
                                                {
                                                    // This "{}" passes the matching subtotal, with
                                                    // fallback. Lines without categories count as
                                                    // non-matching.
                                                    PriceForDisCoupon = 0; existPriceInCoupon = 0;
                                                    if (getp.Count > 0)
                                                    {
                                                        foreach (var v in getp)
                                                        {
                                                            int[] cartPids = (v.CategoryIds ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                                                            int[] couponC = ACCvalue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();

                                                            if ((cartPids.Intersect(couponC)).Count() > 0)
                                                                PriceForDisCoupon = PriceForDisCoupon + (v.Price * v.Quantity);
                                                            else
                                                                existPriceInCoupon = existPriceInCoupon + (v.Price * v.Quantity);
                                                        }
                                                    }

                                                    if (PriceForDisCoupon == 0)
                                                        PriceForDisCoupon = existPriceInCoupon;

                                                    CouponDis = await CouponCodeConditions(PriceForDisCoupon, totalQty);
                                                }
                                                else if (ACCoperator == "!{}")
                                                {
                                                    // This "!{}" passes the non-matching subtotal, in
                                                    // which lines without categories are counted.
                                                    PriceForDisCoupon = 0; existPriceInCoupon = 0;
                                                    if (getp.Count > 0)
                                                    {
                                                        foreach (var v in getp)
                                                        {
                                                            int[] cartPids = (v.CategoryIds ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                                                            int[] couponC = ACCvalue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();

                                                            if ((cartPids.Intersect(couponC)).Count() > 0)
                                                                PriceForDisCoupon = PriceForDisCoupon + (v.Price * v.Quantity);
                                                            else
                                                                existPriceInCoupon = existPriceInCoupon + (v.Price * v.Quantity);
                                                        }
                                                    }

                                                    if (PriceForDisCoupon == 0)
                                                        PriceForDisCoupon = existPriceInCoupon;

                                                    CouponDis = await CouponCodeConditions(existPriceInCoupon, totalQty);
                                                }
                                                else if (ACCoperator == "()")
                                                {
                                                    PriceForDisCoupon = 0; existPriceInCoupon = 0;
                                                    if (getp.Count > 0)
                                                    {
                                                        foreach (var v in getp)
                                                        {
                                                            int[] cartPids = (v.CategoryIds ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                                                            int[] couponC = ACCvalue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();

                                                            if ((cartPids.Intersect(couponC)).Count() > 0)
                                                                PriceForDisCoupon = PriceForDisCoupon + (v.Price * v.Quantity);
                                                            else
                                                                existPriceInCoupon = existPriceInCoupon + (v.Price * v.Quantity);
                                                        }
                                                    }

                                                    if (PriceForDisCoupon == 0)
                                                        PriceForDisCoupon = existPriceInCoupon;

                                                    // As in the "()" branch inside the valid check, the
                                                    // matching subtotal is passed, falling back to the
                                                    // non-matching one when nothing matched.
                                                    CouponDis = await CouponCodeConditions(PriceForDisCoupon, totalQty);
                                                }
                                                else if (ACCoperator == "!()")
                                                {
                                                    // This "!()" passes the non-matching subtotal, the
                                                    // same as the first "!()".
                                                    PriceForDisCoupon = 0; existPriceInCoupon = 0;
                                                    if (getp.Count > 0)
                                                    {
                                                        foreach (var v in getp)
                                                        {
                                                            int[] cartPids = (v.CategoryIds ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                                                            int[] couponC = ACCvalue.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();

                                                            if ((cartPids.Intersect(couponC)).Count() > 0)
                                                                PriceForDisCoupon = PriceForDisCoupon + (v.Price * v.Quantity);
                                                            else
                                                                existPriceInCoupon = existPriceInCoupon + (v.Price * v.Quantity);
                                                        }
                                                    }

                                                    if (PriceForDisCoupon == 0)
                                                        PriceForDisCoupon = existPriceInCoupon;

                                                    CouponDis = await CouponCodeConditions(existPriceInCoupon, totalQty);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Without a category_ids condition, the base is the whole
                                    // tprice with delivery and VAT included. The category branches
                                    // pass only line subtotals, so the two bases differ by those
                                    // charges.
                                    CouponDis = await CouponCodeConditions(tprice, totalQty);
                                }
                            }
                            else
                            {
                                // A rule with a null conditions list is also discounted on the
                                // whole tprice.
                                CouponDis = await CouponCodeConditions(tprice, totalQty);
                            }

                            // Only cc[0], the amount, is used. For example, "1,250" parses as 1250
                            // under the current culture when ',' is that culture's group
                            // separator.
                            var cc = CouponDis.Split('#');
                            // The amount is formatted "N0" (group separators, e.g. "1,000").
                            Discount_amount = int.Parse(cc[0], NumberStyles.Number);

                            // Zero counts as the coupon not applying. The stored CouponCode is
                            // removed and the entry text is cleared. A stored Discount_amount key
                            // and the Discount label are left unchanged on this path.
                            if (Discount_amount != 0)
                            {
                                // Either branch leaves the key holding Coupon_Code, which comes
                                // from the last coupon the lookup returned. The discount is stored
                                // as the parsed int, and the label shows it after the currency
                                // sign.
                                if (Application.Current.Properties.ContainsKey("CouponCode"))
                                {
                                    Application.Current.Properties.Remove("CouponCode");
                                    Application.Current.Properties["CouponCode"] = Coupon_Code;
                                }
                                else
                                {
                                    Application.Current.Properties["CouponCode"] = Coupon_Code;
                                }

                                if (Application.Current.Properties.ContainsKey("Discount_amount"))
                                {
                                    Application.Current.Properties.Remove("Discount_amount");
                                    Application.Current.Properties["Discount_amount"] = Discount_amount;
                                    Discount.Text = "৳ " + Discount_amount.ToString();
                                }
                                else
                                {
                                    Application.Current.Properties["Discount_amount"] = Discount_amount;
                                    Discount.Text = "৳ " + Discount_amount.ToString();
                                }

                                // The entry shows the text before the first '_', or the whole text
                                // when there is none. For example, "SAVE10_x" becomes "SAVE10".
                                CouponCode.Text = couponText.ToString().Split('_')[0];
                                // btnCoupons and activityin keep their state for two seconds
                                // before btnCoupons and the spinner are hidden and
                                // btnCouponsRemove is shown. The totals refresh at the end waits
                                // for this delay too.
                                await Task.Delay(2000);

                                btnCoupons.IsEnabled = false;
                                btnCoupons.IsVisible = false;

                                activityin.IsEnabled = false;
                                activityin.IsVisible = false;
                                activityin.IsRunning = false;
                                btnCouponsRemove.IsVisible = true;
                            }
                            else
                            {

                                if (Application.Current.Properties.ContainsKey("CouponCode"))
                                {
                                    Application.Current.Properties.Remove("CouponCode");
                                }

                                CouponCode.Text = "";

                                CouponCode.IsEnabled = true;
                                btnCoupons.IsEnabled = true;
                                btnCoupons.IsVisible = true;

                                activityin.IsEnabled = false;
                                activityin.IsVisible = false;
                                activityin.IsRunning = false;
                                btnCouponsRemove.IsVisible = false;

                                await DisplayAlert("Alert", "Coupon code not applicable.", "OK");
                            }
                        }
                        else
                        {
                            // The rule is active but today is outside its date range. This path
                            // gets the same cleanup and "not valid" alert as an inactive rule.
                            if (Application.Current.Properties.ContainsKey("CouponCode"))
                            {
                                Application.Current.Properties.Remove("CouponCode");
                            }

                            if (Application.Current.Properties.ContainsKey("Discount_amount"))
                            {
                                Application.Current.Properties.Remove("Discount_amount");
                                Discount.Text = "৳ " + 0.ToString();
                            }

                            btnCoupons.IsEnabled = true;
                            btnCoupons.IsVisible = true;
                            CouponCode.IsEnabled = true;
                            activityin.IsEnabled = false;
                            activityin.IsVisible = false;
                            activityin.IsRunning = false;

                            await DisplayAlert("Alert", "Coupon code not valid.", "OK");
                        }
                    }
                    else
                    {
                        if (Application.Current.Properties.ContainsKey("CouponCode"))
                        {
                            Application.Current.Properties.Remove("CouponCode");
                        }

                        if (Application.Current.Properties.ContainsKey("Discount_amount"))
                        {
                            Application.Current.Properties.Remove("Discount_amount");
                            Discount.Text = "৳ " + 0.ToString();
                        }

                        btnCoupons.IsEnabled = true;
                        btnCoupons.IsVisible = true;
                        CouponCode.IsEnabled = true;
                        activityin.IsEnabled = false;
                        activityin.IsVisible = false;
                        activityin.IsRunning = false;

                        await DisplayAlert("Alert", "Coupon code not valid.", "OK");
                    }
                }
                else
                {
                    // A rule id of 0 is rejected the same way as an inactive or out-of-date rule.
                    if (Application.Current.Properties.ContainsKey("CouponCode"))
                    {
                        Application.Current.Properties.Remove("CouponCode");
                    }

                    if (Application.Current.Properties.ContainsKey("Discount_amount"))
                    {
                        Application.Current.Properties.Remove("Discount_amount");
                        Discount.Text = "৳ " + 0.ToString();
                    }

                    btnCoupons.IsEnabled = true;
                    btnCoupons.IsVisible = true;
                    CouponCode.IsEnabled = true;
                    activityin.IsEnabled = false;
                    activityin.IsVisible = false;
                    activityin.IsRunning = false;

                    await DisplayAlert("Alert", "Coupon code not valid.", "OK");
                }
            }
            else
            {              
                // Unlike the other rejections, this path clears the entry text but leaves any
                // stored CouponCode and Discount_amount keys, and the Discount label, as they
                // were.
                CouponCode.Text = "";

                btnCoupons.IsEnabled = true;
                btnCoupons.IsVisible = true;
                CouponCode.IsEnabled = true;
                activityin.IsEnabled = false;
                activityin.IsVisible = false;
                activityin.IsRunning = false;

                await DisplayAlert("Alert", "Coupon code not found.", "OK");
            }
            // Each DisplayAlert is awaited, so on a rejection the totals refresh only after the
            // user dismisses the alert. On success they refresh after the two-second delay.
            GetSubTotal(false);
        }
    }
}
