/*
 * Drives the cart through a PhoneSession against a ShopServer, and each test shares one cart state
 * from step to step. Tests check totals, the plus and minus steppers, placing an order and
 * coupons. Every step waits for the exact text it expects, so each asserted total is a worked sum
 * over the previous step. Most totals add a 60 delivery fee that drops to 0 once the subtotal
 * reaches 1000. A second session pointed at an address the shop doesn't serve shows that the cart
 * and the coupon button survive failed fetches.
 */
using System.Collections.Generic;
using Xunit;

namespace CalmeTo.Tests
{
    /// <summary>Issue 9: the cart, placing an order from it and coupons, through the phone.</summary>
    public class CartJobTests
    {
        // Miniket Rice (tier 430 from 3, max 5) from the home page's list and Butter Biscuits (tax
        // class "2", min sale qty 2) from its product page, in the order asked; the cart opens.
        static string FillCart(PhoneSession phone, bool riceFirst)
        {
            // With riceFirst, tapping plus.png in the home list adds one rice before the biscuits'
            // product page is opened.
            if (riceFirst) phone.Until("tap plus.png", "Product add successfully.");
            phone.Send("tap Butter Biscuits 200g");
            // On the product page the first plus adds the biscuits' minimum of two.
            phone.Until("tap Plusbtn", "Product add successfully.");
            phone.Send("back");
            if (!riceFirst) phone.Until("tap plus.png", "Product add successfully.");
            // After the cart opens, the biscuits' row (2 × 60 = 120) must show before the rice row
            // and the total are read.
            phone.Until("tap ShoppingBag", "Butter Biscuits 200g | 2001 | ৳ 120.00 | 2");
            phone.Wait("Miniket Rice 5kg | 1001 | ৳ 450.00 | 1");
            // Worked total: subtotal 120 + 450 = 570, plus 6.00 VAT on the taxed biscuits and 60
            // delivery, gives 636.00.
            return phone.Wait("Totalfee] ৳ 636.00");
        }

        [Fact]
        public void TheCartShowsRowsAndTotalsAndPlusMinusChangeTheRows()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            var cart = FillCart(phone, riceFirst: false);
            Assert.Contains("Row [CateogryList] Butter Biscuits 200g | 2001 | ৳ 120.00 | 2\n", cart);
            Assert.Contains("Row [CateogryList] Miniket Rice 5kg | 1001 | ৳ 450.00 | 1\n", cart);
            foreach (var total in new[] { "Subtotal] ৳ 570", "Vat] ৳ 6.00", "Deliveryfee] ৳ 60", "Discount] ৳ 0", "Totalfee] ৳ 636.00" })
                Assert.Contains(total, cart);

            // The first Minusbtn is the biscuits' row. With it gone the total is the rice's 450 +
            // 60 delivery = 510.
            phone.Until("tap Minusbtn", "Totalfee] ৳ 510");  // the biscuits' row: 2 - 2 is below the minimum
            Assert.DoesNotContain("Butter Biscuits", phone.WaitGone("Butter Biscuits"));

            // Rice at two is 2 × 450 = 900, and 900 + 60 delivery gives the 960 total waited for
            // next.
            phone.Until("tap Plusbtn", "৳ 900.00 | 2");
            phone.Wait("Totalfee] ৳ 960");
            // At three the tier price applies: 3 × 430 = 1290.
            phone.Until("tap Plusbtn", "Miniket Rice 5kg | 1001 | ৳ 1290.00 | 3");  // the tier price
            Assert.Contains("Deliveryfee] ৳ 0", phone.Wait("Totalfee] ৳ 1290"));  // free from 1000

            // Four and five rice stay at the tier price: 4 × 430 = 1720 and 5 × 430 = 2150.
            phone.Until("tap Plusbtn", "৳ 1720.00 | 4");
            phone.Until("tap Plusbtn", "৳ 2150.00 | 5");
            // A sixth rice is refused with a snackbar, because 5 is the rice's maximum.
            phone.Until("tap Plusbtn", "SNACKBAR: The maximum you may purchase is 5. [Exit]");
            // The snackbar's Exit action opens the wish list.
            Assert.Contains("== Wish List (WishList)", phone.Send("tap Exit"));

            // With the shop out of reach the cart still opens (its failed fetches are logged), and a coupon's Apply comes back.
            using var offline = new PhoneSession(new Dictionary<string, string>(shop.Settings) { ["CALMETO_API"] = "http://127.0.0.1:1/rest/" });
            // Until retries the tap until the cart page appears, even though every shop call from
            // this session fails.
            Assert.Contains("(CartPage)", offline.Until("tap ShoppingBag", "(CartPage)"));
            Assert.Contains("(CartPage)", offline.Send("show"));
            offline.Send("tap Have a Discount Code?");
            offline.Send("type CouponCode GROCAPP");
            // Apply is expected back once the failed coupon call returns, leaving no Remove
            // button.
            Assert.Contains("Button [btnCoupons] Apply", offline.Until("tap Apply", "Button [btnCoupons] Apply"));
        }

        [Fact]
        public void PlaceOrderRefusesAnEmptyCartAndAnOrderBelowTheMinimumElseOpensConfirmOrder()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            // The cart is still empty here, so Place Order can only raise the empty-basket alert.
            phone.Send("tap ShoppingBag");
            phone.Send("tap Place Order");
            Assert.Contains("ALERT: Alert | Please add some item in your basket. | OK", phone.Wait("ALERT:"));
            phone.Send("answer OK");
            phone.Send("back");

            phone.Send("tap Butter Biscuits 200g");
            phone.Until("tap Plusbtn", "Product add successfully.");
            phone.Until("tap ShoppingBag", "Subtotal] ৳ 120");
            phone.Send("tap Place Order");
            // A 120 subtotal is under the 300 minimum, so checkout is refused.
            Assert.Contains("ALERT: Alert | You have to order more than TK.300 to proceed checkout. | OK", phone.Wait("ALERT:"));
            phone.Send("answer OK");

            phone.Until("tap Plusbtn", "Subtotal] ৳ 240");
            // 240 is still below 300, so a third biscuit (360) is added before Place Order opens
            // Confirm Order.
            phone.Until("tap Plusbtn", "Subtotal] ৳ 360");
            phone.Send("tap Place Order");
            Assert.Contains("== Confirm Order (ConfirmOrderPage)", phone.Wait("== Confirm Order"));
        }

        [Fact]
        public void AnAppCouponTakesItsDiscountOffUntilRemovedAndAnUnknownCodeIsNotFound()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            // One rice in the cart gives 450 + 60 = 510, which is over GROCAPP's 500 threshold.
            phone.Until("tap plus.png", "Product add successfully.");
            phone.Until("tap ShoppingBag", "Totalfee] ৳ 510");
            phone.Send("tap Have a Discount Code?");
            phone.Send("type CouponCode GROCAPP");  // GROCAPP_MOB: 50 off from 500
            phone.Send("tap Apply");
            // 510 - 50 = 460.
            var cart = phone.Wait("Totalfee] ৳ 460");
            Assert.Contains("Discount] ৳ 50", cart);
            Assert.Contains("Button [btnCouponsRemove] Remove", cart);
            // With two rice: 900 + 60 - 100 = 860.
            Assert.Contains("Discount] ৳ 100", phone.Until("tap Plusbtn", "Totalfee] ৳ 860"));  // by_fixed: 50 off each of two
            // Minus goes back to one rice and 50 off, which gives 460 again.
            phone.Until("tap Minusbtn", "Totalfee] ৳ 460");

            phone.Send("tap Remove");
            // Removing the coupon restores the undiscounted 510, and Apply replaces Remove.
            cart = phone.Wait("Totalfee] ৳ 510");
            Assert.Contains("Discount] ৳ 0", cart);
            Assert.Contains("Button [btnCoupons] Apply", cart);

            // The coupon entry keeps its field open after Remove, so a new code can be typed
            // straight away.
            phone.Send("type CouponCode NOSUCH");
            phone.Send("tap Apply");
            Assert.Contains("ALERT: Alert | Coupon code not found. | OK", phone.Wait("ALERT:"));
        }

        [Fact]
        public void CouponRulesCountTheirCategoryAndQuantityAndRefuseInactiveAndExpiredRules()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            // The cart opens at 636.00: two biscuits, one rice, 6.00 VAT and 60 delivery.
            FillCart(phone, riceFirst: true);
            phone.Send("tap Have a Discount Code?");

            // by_percent on the snacks' category only: 20% of 120
            phone.Send("type CouponCode SNACK20");
            phone.Send("tap Apply");
            // 20% of the biscuits' 120 is 24, and 636 - 24 = 612.
            Assert.Contains("Discount] ৳ 24", phone.Wait("Totalfee] ৳ 612.00"));
            phone.Send("tap Remove");
            phone.Wait("Totalfee] ৳ 636.00");

            // The cart holds three items here (two biscuits and one rice), so QTY5's five-item
            // rule refuses it as not applicable. The paused and expired codes are refused as not
            // valid.
            foreach (var (code, says) in new[] { ("PAUSED15", "not valid"), ("OLD50", "not valid"), ("QTY5", "not applicable") })
            {
                phone.Send("type CouponCode " + code);
                phone.Send("tap Apply");
                Assert.Contains($"ALERT: Alert | Coupon code {says}. | OK", phone.Wait("ALERT:"));
                phone.Send("answer OK");
            }

            // cart_fixed 1000 from 5 items
            phone.Until("tap Plusbtn", "Totalfee] ৳ 1026.00");
            // Three rice at the tier price: 120 + 1290 + 6 = 1416. The cart now holds five items,
            // which QTY5 needs.
            phone.Until("tap Plusbtn", "Totalfee] ৳ 1416.00");
            phone.Send("type CouponCode QTY5");
            phone.Send("tap Apply");
            // 1416 - 1000 = 416.
            Assert.Contains("Discount] ৳ 1000", phone.Wait("Totalfee] ৳ 416.00"));

            // 1000 off six biscuits (438) leaves a total of 0, not below.
            phone.Until("tap Remove", "Totalfee] ৳ 1416.00");
            // Stepping the rice back down: two rice give 1026, and one rice gives 636 with
            // delivery charged again.
            phone.Until("tap Minusbtn", "Totalfee] ৳ 1026.00");
            phone.Until("tap Minusbtn", "Totalfee] ৳ 636.00");
            // Removing the rice leaves 120 + 6 + 60 = 186.
            phone.Until("tap Minusbtn", "Totalfee] ৳ 186.00");
            // Each biscuit plus here moves by two biscuits, adding 126 (120 plus 6 VAT): 186 → 312
            // → 438.
            phone.Until("tap Plusbtn", "Totalfee] ৳ 312.00");
            phone.Until("tap Plusbtn", "Totalfee] ৳ 438.00");
            phone.Send("type CouponCode QTY5");
            // The trailing newline checks the total is exactly 0 rather than a negative amount
            // that starts with 0.
            Assert.Contains("Label [Totalfee] ৳ 0\n", phone.Until("tap Apply", "Totalfee] ৳ 0"));
        }
    }
}
