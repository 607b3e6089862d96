/*
 * Drives the app through a PhoneSession against a ShopServer created in each test and disposed at
 * its end. The tests check what the drawer leads to: the header before and after e-mail login, the
 * pages its entries open, the exit prompt, the web pages, dialling and the pay-online page. They
 * also check screens reachable only through the phone's open command. Screens are compared as
 * text, one control per line, in the form kind, bracketed name, content.
 */
using Xunit;

namespace CalmeTo.Tests
{
    /// <summary>Issue 12: the drawer's header and entries, the information pages, and the screens nothing opens.</summary>
    public class DrawerJobTests
    {
        [Fact]
        public void TheHeaderShowsGuestAndLogInThenTheSignedInShoppersName()
        {
            // A fresh server per test keeps logins and orders from other tests out. Its Settings
            // become the phone process's environment.
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            var guest = phone.Send("menu");
            // The newline inside the expected text pins the order: the login button comes straight
            // after the guest label.
            Assert.Contains("Label [UserName] Guest\nButton [LoginBtn] Log in\n", guest);
            Assert.DoesNotContain("LogOutBtn", guest);

            phone.Send("tap Log in");
            phone.Send("tap Other Login Options");
            phone.Wait("Password");
            phone.Send("type Username rahim@example.com");
            phone.Send("type Password Rahim1234");
            // Login completes asynchronously, so Until waits up to 30 s for home if the first
            // screen printed lacks it.
            phone.Until("tap Login to Basket", "Popular Items");
            // The drawer can show the old header briefly, so the test waits for the signed-in name
            // before asserting.
            var signedIn = phone.Until("menu", "Label [UserName] Rahim");
            Assert.Contains("Label [UserName] Rahim\nButton [OrdersBtn] Orders\nButton [ProfileBtn] Profiles\n", signedIn);
            Assert.Contains("Button [LogOutBtn] Logout", signedIn);
            Assert.DoesNotContain("Log in", signedIn);
        }

        [Fact]
        public void HomeWishListAndEachCategoryOpenTheirPagesACategoryWithoutChildrenTheSearchAndBackAtTheirRootAsksBeforeClosing()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            phone.Send("menu");
            Assert.Contains("== Wish List (WishList)", phone.Send("tap Wish List"));
            phone.Send("menu");
            Assert.Contains("== Popular (LandingPage)", phone.Send("tap Home"));
            phone.Send("menu");
            // Fresh Produce opens the search page with its search bar. Grocery, below, opens a
            // category page whose rows lead to sub-categories.
            Assert.Contains("== Fresh Produce (SearchPage)\nSearchBar [SearchBarText]", phone.Send("tap Fresh Produce"));
            phone.Send("menu");
            Assert.Contains("== Grocery (CategoryPage)", phone.Send("tap Grocery"));
            // The category rows load after the page appears, so the test waits for the row before
            // tapping it.
            phone.Wait("Row [AllCatlist] Rice & Lentils");
            phone.Until("tap Rice & Lentils", "(SubCategoryPage)");
            phone.Send("menu");
            Assert.Contains("== Grocery (CategoryPage)", phone.Send("tap Grocery"));  // the entry selected last opens again

            // The alert prints title, message and buttons separated by bars. Its title part is
            // empty here.
            Assert.Contains("ALERT:  | Exit the app? | Yes, No", phone.Send("back"));
            Assert.Contains("== Grocery (CategoryPage)", phone.Send("answer No"));  // reading the prompt keeps the page shown
            phone.Send("back");
            // After Yes, the phone prints nothing but APP CLOSED, so the whole screen is compared.
            Assert.Equal("APP CLOSED\n", phone.Send("answer Yes"));
        }

        [Fact]
        public void EachInformationPageOpensTheSitesPageAndItsProgressBarEndsWhenLoaded()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            // Each page's address is CALMETO_SITE with the entry's path appended. Delivery
            // Location uses an empty path, so it shows the site root.
            var site = shop.Settings["CALMETO_SITE"];
            foreach (var (entry, path) in new[] { ("Delivery Location", ""), ("Terms & Conditions", "terms-and-conditions/"),
                ("Return & Refund Policy", "return-refund-policy"), ("Privacy policy", "privacy-policy-cookie-restriction-mode/"),
                ("About Us", "about-us/"), ("Contact Us", "contact/") })
            {
                phone.Send("menu");
                phone.Send("tap " + entry);
                // Once the address shows, no ProgressBar may remain on the screen, meaning it was
                // hidden when loading ended.
                var page = phone.Wait("WebView [webView] " + site + path);
                Assert.DoesNotContain("ProgressBar", page);
                Assert.Contains("(ExternalLinkWebViewPage)\nLabel [Title] " + entry + "\nWebView [webView] " + site + path + "\n", page);
            }
        }

        [Fact]
        public void CallUsDialsTheShopAndPayOnlineOpensTheInvoicePageWithAWayBack()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            phone.Send("menu");
            Assert.Contains("DIAL +8800000000000", phone.Send("tap Call Us"));

            // The entry's label reads Play Online as written here. Its page loads an address built
            // from CALMETO_INVOICE.
            phone.Send("tap Play Online");
            var invoice = phone.Wait("WebView [webView] http");
            Assert.Contains("ImageButton [ImgBack] left_96.png\nLabel [Title] Pay online via SSLCommerz\nWebView [webView] "
                + shop.Settings["CALMETO_INVOICE"] + "invoice-form?refer=", invoice);
            // ImgBack returns to the Menu page.
            Assert.Contains("== Menu (ContentPage)", phone.Send("tap ImgBack"));
        }

        /// <summary>Nothing in the app opens these, so the phone's "open" command pushes each as a developer would.</summary>
        [Fact]
        public void ScreensAndControlsNothingOpensShowWhatTheirCodeLoads()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            // Each opened screen is left with back so that the next open starts from the same
            // place.
            Assert.Contains("==  (ItemsPage)", phone.Send("open ItemsPage"));
            phone.Send("back");
            phone.Send("open ScrollViewPage");
            var firstPage = phone.Wait("Miniket");
            Assert.Contains("Row [collectionView] Miniket Rice 5kg | Tk 450.00", firstPage);
            Assert.DoesNotContain("Green Tea", firstPage);  // a page of ten; its end loads ten more
            // Until scrolls once and then waits, because the next page of products arrives
            // asynchronously.
            Assert.Contains("Row [collectionView] Green Tea 100 Bags | Tk 260.00", phone.Until("scroll collectionView", "Green Tea 100 Bags"));
            phone.Send("back");
            Assert.Contains("== Test Collection (TestCollectionView)", phone.Send("open TestCollectionView"));
            Assert.Contains("Row [ItemsCollectionView] Miniket Rice 5kg | 1001", phone.Wait("Miniket"));
            phone.Send("back");
            Assert.Contains("==  (Page2)\nLabel [] Welcome to Xamarin.Forms!\n", phone.Send("open Page2"));
            phone.Send("back");
            Assert.Contains("== CustomPriceView (ContentPage)\nLabel [] ৳\n", phone.Send("open CustomPriceView"));
            phone.Send("back");
            // Only the heading line is pinned for CustomPriceLabel.
            Assert.StartsWith("== CustomPriceLabel (ContentPage)\n", phone.Send("open CustomPriceLabel"));
        }
    }
}
