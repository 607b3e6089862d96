/*
 * Drives the app's account features end to end by scripting a phone with text commands such as
 * "tap", "type", "pick", "answer", "back" and "menu". Most tests start a ShopServer and a
 * PhoneSession built from its Settings, both disposed at the end of the test by using. Each
 * command gives back the screen as text, which the tests search for labels, rows, alerts, toasts
 * and page names in parentheses; Until and Wait are handed a text the screen is expected to show
 * before the script goes on. What the shop recorded is read back through its /_test/sms and
 * /_test/orders paths, and DataServiceAPI checks customers and passwords at the shop itself. One
 * test uses AddressDatabase directly on a new data folder instead.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CalmeTo.Data;
using CalmeTo.Models;
using CalmeTo.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CalmeTo.Tests
{
    /// <summary>Issue 11: sign-in, profile, logout and address jobs through the phone.</summary>
    public class AccountJobTests
    {
        /// <summary>
        /// Signs in the fixed number 01711222333 and returns the drawer screen: once the Verify
        /// page shows, the PIN is cut from the first "PIN is &lt;digits&gt;" in the shop's recorded
        /// SMS list. The drawer is expected to label the shopper as 8801711222333.
        /// </summary>
        static string SignInByMobile(ShopServer shop, PhoneSession phone)
        {
            phone.Send("menu");
            phone.Send("tap LoginBtn");
            phone.Send("type MobileNumber 01711222333");
            phone.Send("tap BtnLoginSubmit");
            phone.Wait("Verify");
            phone.Send("type OTPCode " + Regex.Match(shop.Get("/_test/sms"), @"PIN is (\d+)").Groups[1].Value);
            return phone.Until("tap BtnVerify", "Label [UserName] 8801711222333");
        }

        [Fact]
        public void MobileLoginSendsTheCodeBySmsAndOnlyThatCodeSignsTheNumberIn()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            phone.Send("menu");
            phone.Send("tap LoginBtn");
            phone.Send("type MobileNumber 0171122");
            // A seven-digit number, 0171122, gets the alert instead of a code.
            Assert.Contains("ALERT: Alert | Please enter your mobile number.", phone.Send("tap BtnLoginSubmit"));
            phone.Send("answer Ok");
            phone.Send("type MobileNumber 01711222333");
            phone.Until("tap BtnLoginSubmit", "Sent to 8801711222333");
            // Single fails if the refused number, or any second submit, also produced an SMS.
            var sms = JArray.Parse(shop.Get("/_test/sms")).Single();
            Assert.Equal("8801711222333", (string)sms["msisdn"]);

            phone.Send("type OTPCode 0000");
            Assert.Contains("ALERT: Alert | The code is not correct.", phone.Send("tap BtnVerify"));
            phone.Send("answer Ok");
            // Here the PIN must be exactly four digits right before a hyphen, stricter than the
            // helper's "PIN is (\d+)", so a change in the message's format breaks this step.
            phone.Send("type OTPCode " + Regex.Match((string)sms["sms"], @"PIN is (\d{4})-").Groups[1].Value);
            var drawer = phone.Until("tap BtnVerify", "Label [UserName] 8801711222333");
            foreach (var line in new[] { "Label [UserName] 8801711222333", "Button [OrdersBtn] Orders", "Button [ProfileBtn] Profiles", "Button [LogOutBtn] Logout" })
                Assert.Contains(line, drawer);
        }

        [Fact]
        public void EmailLoginRefusesAWrongPasswordThenSavesTheCustomersAddressAndShowsTheirName()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            phone.OpenEmailLogin();
            phone.Send("type Username rahim@example.com");
            phone.Send("type Password Wrong1234");
            Assert.Contains("TOAST: Error:The account sign-in was incorrect", phone.Until("tap BtnLoginSubmit", "sign-in was incorrect"));

            phone.Send("type Password Rahim1234");
            phone.Until("tap BtnLoginSubmit", "Popular Items");
            phone.Until("menu", "Label [UserName] Rahim");
            phone.Send("tap ProfileBtn");
            phone.Wait("Dhanmondi");
            // Assert.Single over the regex matches fails if the saved address shows twice in the
            // list, not only if it is missing.
            Assert.Single(Regex.Matches(phone.Until("tap btnAddressChange", "Row [ItemsListView] House 12"), @"Row \[ItemsListView\] House 12, Road 5, Dhanmondi"));
        }

        [Fact]
        public async Task AddressesAreFoundByTheirCustomer()
        {
            // A folder named by a new GUID keeps runs apart; on Linux, .NET resolves
            // LocalApplicationData from XDG_DATA_HOME. The variable is set for the whole test
            // process and is not restored afterwards.
            var folder = Path.Combine(Path.GetTempPath(), "calmeto-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            var db = new AddressDatabase();
            await Task.Delay(500);

            await db.SaveItemAsync(new CustomerAddresss { CustomerID = 7, Street = "Road 1" });
            await db.SaveItemAsync(new CustomerAddresss { CustomerID = 9, Street = "Road 2" });
            // With rows for customers 7 and 9, asking for 9 must give exactly one address, Road 2,
            // so the other customer's row is filtered out.
            Assert.Equal("Road 2", Assert.Single(await db.GetItemsByCustomerIDAsync(9)).Street);
        }

        [Fact]
        public void GoogleSignInThroughTheStandInLeavesTheShopperSignedOut()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            phone.OpenEmailLogin();
            var screen = phone.Send("tap btnGoogleForLoginTwo");
            Assert.Contains("(OtherLogin)", screen);
            Assert.Contains("SNACKBAR: Authentication error: not signed in", screen);

            phone.Send("back");
            phone.Send("back");
            // After two backs the drawer still offers Log in: the failed sign-in left the shopper
            // a guest.
            Assert.Contains("Button [LoginBtn] Log in", phone.Send("menu"));
        }

        [Fact]
        public async Task ChangePasswordRefusesAWrongOldOneAndTheNextLoginTakesTheNewOne()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            phone.OpenEmailLogin();
            phone.Send("tap btnForgetPassword");
            phone.Wait("Rescue Me");
            phone.Send("type Email nobody@example.com");
            phone.Send("type OldPassword Wrong1234");
            phone.Send("type NewPassword Karim5678");
            // The first try has both an unknown email and a wrong old password, and the alert
            // names the email, so the account lookup is reported ahead of the password check.
            phone.Until("tap BtnRescueSubmit", "ALERT: Alert | No account has this email.");
            phone.Send("answer OK");  // the page stays for a correction
            phone.Send("type Email rahim@");
            phone.Until("tap BtnRescueSubmit", "ALERT: Alert | Email not valid.");
            phone.Send("answer OK");
            phone.Send("type Email rahim@example.com");
            phone.Until("tap BtnRescueSubmit", "TOAST: Error:The password doesn't match this account.");  // the page stays
            Assert.NotEmpty(await new DataServiceAPI().LoginAsync("rahim@example.com", "Rahim1234"));  // unchanged at the shop
            phone.Send("type OldPassword Rahim1234");
            // With the right old password the change goes through and the app moves on to
            // OtherLogin.
            phone.Until("tap BtnRescueSubmit", "(OtherLogin)");

            // Karim5678 was typed before the failed tries; the page kept it, so it is the password
            // the change saved.
            phone.LogInByEmail("rahim@example.com", "Karim5678");
            phone.Until("menu", "Label [UserName] Rahim");
        }

        [Fact]
        public void ProfileShowsTheShopperAndLogoutSignsOutOnlyOnYes()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            phone.SignInByEmail();
            phone.Send("menu");
            phone.Send("tap ProfileBtn");
            var profile = phone.Wait("Dhanmondi");
            foreach (var line in new[] { "Label [] Rahim Uddin", "Label [] 01711000000", "Label [] rahim@example.com", "Label [] House 12, Road 5, Dhanmondi Dhaka" })
                Assert.Contains(line, profile);
            Assert.Contains("(MyOrdersPage)", phone.Send("tap btnOrder"));
            phone.Send("back");

            phone.Until("tap btnLOGOUT", "ALERT:");
            // Answering No brings no further alert, and the shopper stays signed in, as the drawer
            // check below shows.
            Assert.DoesNotContain("ALERT", phone.Send("answer No"));
            phone.Send("tap ImgBack");
            phone.Until("tap LogOutBtn", "ALERT:");
            phone.Send("answer No");
            phone.Send("tap ProfileBtn");
            phone.Send("tap btnAddressChange");
            phone.Until("tap btnPlaceOrder", "Popular Items");  // the cart is empty: a new MainPage shows the sign-in as stored
            // Logout is still offered after both No answers, so neither of them cleared the stored
            // sign-in.
            Assert.Contains("Button [LogOutBtn] Logout", phone.Send("menu"));

            phone.Send("tap ProfileBtn");
            phone.Until("tap btnLOGOUT", "ALERT:");
            // Yes returns to the main page, and the drawer then shows Guest and Log in instead of
            // the shopper's name and Logout.
            phone.Until("answer Yes", "Popular Items");
            var drawer = phone.Until("menu", "Label [UserName] Guest");
            Assert.Contains("Label [UserName] Guest", drawer);
            Assert.Contains("Button [LoginBtn] Log in", drawer);
        }

        [Fact]
        public async Task AddAddressRefusesBadFieldsThenSavesAtTheShopAndGoesBackToCheckoutOrToTheProfile()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            phone.Until("tap plus.png", "Product add successfully.");
            SignInByMobile(shop, phone);
            phone.Send("tap ProfileBtn");
            phone.Send("tap btnAddressChange");
            phone.Until("tap btnPlaceOrder", "Payment Mode");
            phone.Send("pick RbnPaymentMethod Cash On Delivery");
            phone.Send("check chkAgreed");
            // For this mobile-signed shopper, Place Order leads to AddAddress once a payment mode
            // is picked and the terms box is checked.
            phone.Until("tap Place Order", "(AddAddress)");
            phone.Until("tap ImgBack", "(CartPage)");  // closing it leads to the cart
            phone.Send("back");
            phone.Until("tap Place Order", "(AddAddress)");
            Assert.Contains("ALERT: Alert | Please filled up all field.", phone.Send("tap BtnSubmit"));
            phone.Send("answer OK");
            foreach (var command in new[] { "FirstName Karim", "LastName Ahmed", "Email karim.example.com", "Password Karim1234", "Address Road 3, Banani", "City Dhaka" })
                phone.Send("type " + command);
            // The same alert shows with every text field filled but no gender picked; only once a
            // gender is set is the email format checked.
            Assert.Contains("ALERT: Alert | Please filled up all field.", phone.Send("tap BtnSubmit"));  // no gender yet
            phone.Send("answer OK");
            phone.Send("pick GenderPicker Male");
            Assert.Contains("ALERT: Alert | Email not valid.", phone.Send("tap BtnSubmit"));
            phone.Send("answer OK");
            phone.Send("type Email karim@example.com");
            // The Address and City texts are joined by a space, so "Road 3, Banani" and "Dhaka"
            // become "Road 3, Banani Dhaka" at the shop, and the confirm label adds ", Dhaka"
            // after that.
            Assert.Contains("(ConfirmOrderPage)", phone.Until("tap BtnSubmit", "Label [AddressLabel] Road 3, Banani Dhaka, Dhaka"));
            // Exactly one customer with this email shows the form created the account at the shop,
            // with a single address.
            var karim = Assert.Single(await new DataServiceAPI().GetCustomerByEmailAsync("karim@example.com"));
            Assert.Equal("Road 3, Banani Dhaka", Assert.Single(karim.addresses).street.Single());
            phone.Until("tap Place Order", "Continue Shopping");
            Assert.Equal("CTG", (string)JArray.Parse(shop.Get("/_test/orders")).Single()["billing_address"]["region"]);  // the region's name
            phone.Until("tap Continue Shopping", "Popular Items");
            phone.Send("menu");
            phone.Send("tap ProfileBtn");
            phone.Send("tap btnAddressChange");
            Assert.Contains("Entry [Password] (Password)", phone.Until("tap Edit", "(EditAddress)"));  // the password is not kept on the phone
            phone.Send("back");
            phone.Send("back");
            phone.Send("back");
            phone.Send("menu");
            phone.Until("tap LogOutBtn", "ALERT:");
            phone.Until("answer Yes", "Popular Items");
            phone.OpenEmailLogin();  // the new customer signs in by e-mail
            // Karim1234, the password typed in the address form, is the one the new account signs
            // in with.
            phone.LogInByEmail("karim@example.com", "Karim1234");
            phone.Until("menu", "Label [UserName] Karim");
            phone.AddAddressFromProfile("FirstName Karim", "LastName Ahmed", "MobileNumber 01711222333", "Password Karim1234", "Address Road 4, Uttara");
        }

        [Fact]
        public async Task AddressListEditsAtTheShopAndPlacesTheOrder()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            phone.Until("tap plus.png", "Product add successfully.");
            phone.SignInByEmail();
            phone.Send("menu");
            phone.Send("tap ProfileBtn");
            phone.Wait("Dhanmondi");
            phone.Until("tap btnAddressChange", "Row [ItemsListView] House 12");
            Assert.Contains("(EditAddress)", phone.Send("tap Edit"));
            phone.Send("type Address House 7, Road 9, Gulshan");
            phone.Until("tap BtnSubmit", "Row [ItemsListView] House 7, Road 9, Gulshan");
            phone.Until("back", "Label [] House 7, Road 9, Gulshan Dhaka");  // the profile shows the edit
            phone.Until("tap btnAddressChange", "Row [ItemsListView] House 7");
            var rahim = Assert.Single(await new DataServiceAPI().GetCustomerByEmailAsync("rahim@example.com"));
            // Single confirms the edit replaced the shopper's one address at the shop rather than
            // adding a second.
            Assert.Equal("House 7, Road 9, Gulshan", Assert.Single(rahim.addresses).street.Single());

            // Backing out of AddAddress without saving leaves the edited address as the one in
            // use.
            Assert.Contains("(AddAddress)", phone.Send("tap btnChangeAddress"));
            phone.Send("back");
            // As in the checkout above, the label is the stored street followed by ", Dhaka".
            Assert.Contains("(ConfirmOrderPage)", phone.Until("tap btnPlaceOrder", "Label [AddressLabel] House 7, Road 9, Gulshan, Dhaka"));
        }
    }
}
