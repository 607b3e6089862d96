/*
 * Starts the app in a PhoneSession against a fresh ShopServer and checks what it does first.
 * Online, it opens home with its popular list and no alert, and the drawer lists the shop's
 * categories. Started with the network off, it shows the connection page until the network is
 * turned back on. A push vibrates and shows a notification until it is dismissed.
 */
using Xunit;

namespace CalmeTo.Tests
{
    /// <summary>Issue 7: the app started on the phone stand-in against the shop stand-in.</summary>
    public class AppStartTests
    {
        [Fact]
        public void OnlineTheDrawerListsTheShopsCategoriesAndHomeShowsPopularProductsWithNoUpdatePrompt()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            // Wait blocks until the first popular product is drawn, so the home assertions run on
            // a loaded screen.
            var home = phone.Wait("Miniket Rice 5kg");
            Assert.Contains("== Popular (LandingPage)", home);
            Assert.DoesNotContain("ALERT:", home);

            var menu = phone.Send("menu");
            // Each entry must be a whole drawer row: the trailing newline stops a longer label
            // from matching a shorter one.
            foreach (var entry in new[] { "Home", "Wish List", "Grocery", "Snacks", "Beverage", "Delivery Location", "Terms & Conditions", "Contact Us" })
                Assert.Contains("Row [navigationDrawerList] " + entry + "\n", menu);
        }

        [Fact]
        public void StartedOfflineTheConnectionPageShowsUntilTheNetworkComesBack()
        {
            using var shop = new ShopServer();
            // Extra arguments after the settings start the app with its network switched off.
            using var phone = new PhoneSession(shop.Settings, "--network", "off");
            Assert.Contains("Connection Lost!", phone.Screen);

            Assert.Contains("== Popular (LandingPage)", phone.Send("network on"));
            // Turning the network off again brings the connection page back over home.
            Assert.Contains("Connection Lost!", phone.Send("network off"));
        }

        [Fact]
        public void APushVibratesTheDeviceAndDismissingItStopsTheVibration()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            var pushed = phone.Send("push hello");
            Assert.Contains("VIBRATE 2000 ms", pushed);
            Assert.Contains("NOTIFICATION: hello", pushed);

            // Answering the notification's Dismiss button both stops the vibration and removes the
            // notification.
            var dismissed = phone.Send("answer Dismiss");
            Assert.Contains("VIBRATE stop", dismissed);
            Assert.DoesNotContain("NOTIFICATION: hello", dismissed);
        }
    }
}
