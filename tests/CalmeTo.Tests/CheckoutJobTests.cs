/*
 * Runs checkout end to end through a PhoneSession against a ShopServer, then reads what the app
 * sent back from the shop's test endpoints. Those endpoints list orders, texts and mails.
 * ToConfirmOrder brings a signed-in phone to the confirm page with one rice (510 total). Order
 * picks one order by its increment id, and CanceledStatus polls for a cancel the app may still be
 * sending. The tests cover cash on delivery, refusals before an order is placed, online payment
 * that fails, succeeds or is cancelled, and the paged My Orders list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CalmeTo.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CalmeTo.Tests
{
    /// <summary>Issue 10: checkout, online payment and my orders, run through the phone against the shop stand-in.</summary>
    public class CheckoutJobTests
    {
        /// <summary>Signed in, the rice (450) in the cart with the coupon if one is given, on the confirm page (address and totals shown) with the method picked and the terms ticked.</summary>
        static string ToConfirmOrder(PhoneSession phone, string method, string coupon = null)
        {
            // Placing an order needs a signed-in customer, whose saved address the confirm page
            // shows.
            phone.SignInByEmail();
            phone.Until("tap plus.png", "Product add successfully.");
            // One rice gives 450 + 60 delivery = 510.
            phone.Until("tap ShoppingBag", "Totalfee] ৳ 510");
            if (coupon != null)
            {
                phone.Send("tap Have a Discount Code?");
                phone.Send("type CouponCode " + coupon);
                // The coupon counts as applied once the Remove button replaces Apply.
                phone.Until("tap Apply", "Button [btnCouponsRemove] Remove");
            }
            phone.Until("tap Place Order", "Payment Mode");
            phone.Wait("Label [AddressLabel] House 12");
            // The screen is returned once the totals are drawn, before the method is picked and
            // the terms are ticked.
            var confirm = phone.Wait("Label [Deliveryfee] ৳ 60");
            phone.Send("pick RbnPaymentMethod " + method);
            phone.Send("check chkAgreed");
            return confirm;
        }

        static JObject Order(ShopServer shop, string incrementId) =>
            JArray.Parse(shop.Get("/_test/orders")).Cast<JObject>().Single(o => (string)o["increment_id"] == incrementId);

        /// <summary>The order's status once canceled (the app's cancel call may still be on its way), else after 30 s.</summary>
        static string CanceledStatus(ShopServer shop, string incrementId)
        {
            string status;
            // The status is read every 100 ms until it is canceled or 30 s pass. After a timeout,
            // the last status read is returned and the caller's assertion fails on it.
            for (var end = DateTime.UtcNow.AddSeconds(30); (status = (string)Order(shop, incrementId)["status"]) != "canceled" && DateTime.UtcNow < end;) Thread.Sleep(100);
            return status;
        }

        [Fact]
        public void CashOnDeliveryPostsTheOrderWithItsCouponTextsAndMailsTheShopperEmptiesTheCartAndGoesHome()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            // 10% of 510 is 51, and 510 - 51 = 459.
            var confirm = ToConfirmOrder(phone, "Cash On Delivery", "SAVE10");  // 10% of 510
            Assert.Contains("Label [Discount] ৳ 51", confirm);
            Assert.Contains("Label [Totalfee] ৳ 459", confirm);
            Assert.Contains("Label [AddressLabel] House 12, Road 5, Dhanmondi, Dhaka", confirm);
            // The terms link opens in the browser rather than in the app.
            Assert.Contains("BROWSER https://larkspur-market.example/terms-and-conditions", phone.Send("tap Terms & Conditions"));

            phone.Send("tap Place Order");
            Assert.Contains("Label [OrderNumber] 000000001", phone.Wait("Continue Shopping"));
            var order = Order(shop, "000000001");
            Assert.Equal("cashondelivery", (string)order["payment"]["method"]);
            // The posted grand total carries the coupon: 459, not 510.
            Assert.Equal(459m, (decimal)order["grand_total"]);
            Assert.Equal(60m, (decimal)order["shipping_amount"]);
            Assert.Equal(1, (int)order["total_item_count"]);
            Assert.Equal(1m, (decimal)order["total_qty_ordered"]);
            Assert.Equal("1001", (string)order["items"].Single()["sku"]);
            Assert.Equal(450m, (decimal)order["items"].Single()["base_row_total_incl_tax"]);  // untaxed: its price
            // The billing street holds only the first part of the label's address.
            Assert.Equal("House 12, Road 5, Dhanmondi", (string)order["billing_address"]["street"].Single());
            // Exactly one SMS is expected, carrying the new order's id.
            var sms = (JObject)JArray.Parse(shop.Get("/_test/sms")).Single();
            Assert.Equal("8801711000000", (string)sms["msisdn"]);
            Assert.Contains("OrderID is:000000001.", (string)sms["sms"]);
            var mail = (JObject)JArray.Parse(shop.Get("/_test/mails")).Single();
            Assert.Contains("rahim@example.com", mail["to"].Select(t => (string)t));
            Assert.Contains("#000000001", (string)mail["body"]);

            phone.Send("tap Continue Shopping");
            phone.Wait("Popular Items");
            var cart = phone.Until("tap ShoppingBag", "Label [Subtotal] ৳ 0");
            Assert.DoesNotContain("Row [CateogryList]", cart);
            // The emptied cart also drops the coupon, so the total is 0 and not a negative
            // discount.
            Assert.Contains("Label [Totalfee] ৳ 0", cart);  // the order's discount is gone with it
        }

        [Fact]
        public void WithoutAMethodOrTheTermsOrSigningInNoOrderIsPlacedAndAfterSigningInByEmailThePlacedOrderLeavesNoReturnToCheckout()
        {
            using var shop = new ShopServer();
            // the SMS gateway answers 404: the order is placed all the same
            using var phone = new PhoneSession(new Dictionary<string, string>(shop.Settings) { ["CALMETO_SMS"] = shop.Settings["CALMETO_SMS"] + "-gone" });
            phone.Until("tap plus.png", "Product add successfully.");
            phone.Until("tap ShoppingBag", "Totalfee] ৳ 510");
            phone.Until("tap Place Order", "Payment Mode");
            // Send returns the screen with the alert already shown, because no payment method is
            // picked.
            Assert.Contains("ALERT: Alert | Please choose your payment method. | OK", phone.Send("tap Place Order"));
            phone.Send("answer OK");
            phone.Send("pick RbnPaymentMethod Cash On Delivery");
            Assert.Contains("ALERT: Alert | Please read Terms & Conditions and check the box. | OK", phone.Send("tap Place Order"));
            phone.Send("answer OK");
            phone.Send("check chkAgreed");
            phone.Send("tap Place Order");
            // Without a signed-in customer the app sends the shopper to mobile login, and the shop
            // records no order.
            Assert.Contains("(MobileLogin)", phone.Wait("Mobile Login"));
            Assert.Equal("[]", shop.Get("/_test/orders"));

            phone.Until("tap btnOtherLogin", "Login to Basket");
            phone.LogInByEmail("rahim@example.com", "Rahim1234");
            // After email login the cart still holds the rice from before.
            phone.Until("tap ShoppingBag", "Totalfee] ৳ 510");
            phone.Until("tap Place Order", "Label [AddressLabel] House 12");
            // The method and the ticked terms are kept, so the first Place Order reaches the
            // confirm page and the second places the order.
            phone.Until("tap Place Order", "Continue Shopping");
            Assert.Single(JArray.Parse(shop.Get("/_test/orders")));
            // The SMS call failed, so no text was recorded, but the order above exists.
            Assert.Equal("[]", shop.Get("/_test/sms"));
            phone.Until("tap Continue Shopping", "Popular Items");
            phone.Send("menu");
            phone.AddAddressFromProfile("FirstName Rahim", "LastName Uddin", "MobileNumber 01711000000", "Password Rahim1234", "Address House 1, Road 1");
        }

        [Fact]
        public void AnUnpaidOnlinePaymentShowsTheFailureAndCancelsTheOrder()
        {
            using var shop = new ShopServer();
            // Saves an address whose street contains an apostrophe before the phone starts. The
            // order's billing street must keep that apostrophe.
            new DataServiceAPI().PutCustomersAsync("{'customer': {'addresses': [{'street': [\"House 12, Kazi's Lane\"], 'city': 'Dhaka', 'postcode': '1205', 'telephone': '01711000000', "
                + "'firstname': 'Rahim', 'lastname': 'Uddin', 'region': {'region_code': 'BD-13', 'region': 'Dhaka', 'region_id': 577}, 'region_id': 577, 'default_shipping': true, 'default_billing': true}]}}", 1).Wait();
            using var phone = new PhoneSession(shop.Settings);
            ToConfirmOrder(phone, "SSLCommerz Payment Gateway");
            phone.Until("tap Place Order", "Label [OrderNumber] 000000001");  // the order's page shows before the gateway opens
            // No success was requested from the shop, so the gateway reports the payment as
            // failed.
            Assert.Contains("Label [lblStatus] Payment failed.", phone.Wait("Payment Status"));
            var order = Order(shop, "000000001");
            Assert.Equal("Pay via SSLCommerz", (string)order["payment"]["method"]);
            Assert.Equal("House 12, Kazi's Lane", (string)order["billing_address"]["street"].Single());
            // The failure makes the app cancel the order, which may arrive after the status page.
            Assert.Equal("canceled", CanceledStatus(shop, "000000001"));
        }

        [Fact]
        public void APaidOnlinePaymentIsRecordedAndBackOnTheGatewayPageCancelsTheOrderWhenConfirmed()
        {
            using var shop = new ShopServer();
            // Posted before the session starts, so the gateway reports the next payment as done.
            shop.Post("/_test/payment/succeed-next");
            using var phone = new PhoneSession(shop.Settings);
            ToConfirmOrder(phone, "SSLCommerz Payment Gateway");
            phone.Send("tap Place Order");
            Assert.Contains("Label [lblStatus] Online payment successfully done.", phone.Wait("Payment Status"));
            // A paid order stays pending and is not canceled.
            Assert.Equal("pending", (string)Order(shop, "000000001")["status"]);

            Assert.Contains("(PaymentGateWayView)", phone.Send("back"));
            // Leaving the gateway page first asks for confirmation.
            Assert.Contains("ALERT: Alert! | Do you really want to cancel your order payments? | Yes, No", phone.Send("tap ImgBack"));
            phone.Send("answer Yes");
            Assert.Contains("Label [lblStatus] Your online payment has been cancel.", phone.Wait("has been cancel"));
            Assert.Equal("canceled", CanceledStatus(shop, "000000001"));
        }

        [Fact]
        public void MyOrdersListsNewestFirstLoadsTheNextPageOnScrollOpensADetailAndCancels()
        {
            using var shop = new ShopServer();
            var api = new DataServiceAPI();
            for (int i = 1; i <= 20; i++)
                api.PostCustomersOrderAsync("{'entity': {'customer_email': 'rahim@example.com', 'grand_total': " + (100 + i)
                    + ", 'items': [{'sku': '1005', 'name': 'Sugar 1kg', 'base_price': 130, 'qty_ordered': " + i + "}]}}").Wait();
            using var phone = new PhoneSession(shop.Settings);
            phone.SignInByEmail();
            phone.Send("menu");
            phone.Send("tap Orders");
            var rows = phone.Wait("OrderID").Split('\n').Where(l => l.StartsWith("Row [CateogryList]")).ToList();
            Assert.Equal(10, rows.Count);
            // The newest order is listed first, and a page holds ten orders.
            Assert.StartsWith("Row [CateogryList] OrderID: #000000020 | Status: pending", rows[0]);
            phone.Send("scroll CateogryList");
            rows = phone.Wait("OrderID: #000000001 |").Split('\n').Where(l => l.StartsWith("Row [CateogryList]")).ToList();
            Assert.Equal(20, rows.Count);
            // The second page adds ten rows, and none of them repeats a first-page row.
            Assert.Equal(20, rows.Distinct().Count());
            phone.Send("scroll CateogryList");  // a third page, empty
            // An empty third page shows no empty message over the rows already listed.
            Assert.DoesNotContain("No data found!", phone.WaitGone("Loading..."));

            phone.Send("tap OrderID: #000000002");
            var detail = phone.Wait("Quantity");
            Assert.Contains("Label [OrderID] 000000002", detail);
            Assert.Contains("Label [] ৳ 102", detail);
            // Order 2 has a grand total of 102 and a quantity of 2, matching the values posted
            // above.
            Assert.Contains("Row [CateogryList] Sugar 1kg | ৳ 130.00 | Quantity: 2.00", detail);
            phone.Send("tap ImgBack");

            // The first Cancel button belongs to the top row, order 20.
            phone.Send("tap Cancel");
            var list = phone.Wait("Status: canceled");
            Assert.StartsWith("Row [CateogryList] OrderID: #000000020 | Status: canceled", list.Split('\n').First(l => l.StartsWith("Row [")));
            // After the cancel, the canceled order shows no Cancel button, and the list counts
            // nine.
            Assert.Equal(9, list.Split('\n').Count(l => l == "Button [Cancel] Cancel"));
            Assert.Equal("canceled", (string)Order(shop, "000000020")["status"]);
        }
    }
}
