using System.Text.RegularExpressions;
using Xunit;

namespace CalmeTo.Tests
{
    /// <summary>Issue 8: the catalogue's jobs as a shopper does them, through the phone stand-in.</summary>
    public class CatalogueJobTests
    {
        /// <summary>Sends the command and, unless its screen shows the text yet, waits for it (it must come).</summary>
        static string Until(PhoneSession phone, string command, string text)
        {
            var screen = phone.Send(command);
            screen = screen.Contains(text) ? screen : phone.Wait(text);
            Assert.DoesNotContain("not shown: ", screen);
            return screen;
        }

        static int Rows(string screen, string list) => Regex.Matches(screen, @"Row \[" + list + @"\]").Count;

        [Fact]
        public void HomeShowsPopularProductsAtTheirActiveSpecialPricesLoadsMoreOnScrollAndItsToolbarOpensSearchAndCart()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            Assert.Contains("Row [ItemsCollectionView] Soybean Oil 1L | 1003 | ৳ 190.00 | ৳ 175.0\n", phone.Screen);
            Assert.Contains("Row [ItemsCollectionView] Spicy Crackers 80g | 2004 | ৳ 35.00\n", phone.Screen);  // its special price ended
            Assert.Equal(10, Rows(phone.Screen, "ItemsCollectionView"));

            phone.Send("scroll ItemsCollectionView");
            Assert.Equal(12, Rows(phone.Wait("Green Tea 100 Bags"), "ItemsCollectionView"));

            Assert.Contains("ToolbarItem [ShoppingBag] Item 1 (1)", Until(phone, "tap plus.png", "(1)"));
            Assert.Contains("(SearchPage)", phone.Send("tap Search"));
            phone.Send("back");
            Assert.Contains("Row [CateogryList] Miniket Rice 5kg | 1001 | ৳ 450.00 | 1", Until(phone, "tap ShoppingBag", "Miniket"));
        }

        [Fact]
        public void ACategoryShowsItsSubcategoriesAndProductsASubcategoryItsOwnAndAnEmptyOneSaysSo()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            phone.Send("menu");
            var grocery = Until(phone, "tap Grocery", "Sugar 1kg");
            Assert.Contains("Row [AllCatlist] Rice & Lentils\nRow [AllCatlist] Cooking Essentials\n", grocery);
            Assert.Equal(5, Rows(grocery, "ItemsCollectionView"));

            var sub = Until(phone, "tap Rice & Lentils", "Red Lentils 1kg");
            Assert.Contains("== Rice & Lentils (SubCategoryPage)", sub);
            Assert.Equal(0, Rows(sub, "AllCatlist"));
            Assert.Equal(2, Rows(sub, "ItemsCollectionView"));
            Assert.Contains("(ItemDetailPage)", Until(phone, "tap Miniket Rice 5kg", "(ItemDetailPage)"));
            phone.Send("back");
            Assert.Contains("(ItemDetailPage)", Until(phone, "tap Miniket Rice 5kg", "(ItemDetailPage)"));  // the same product again

            phone.Send("menu");
            Until(phone, "tap Beverage", "Green Tea");
            Assert.Contains("No data found!", Until(phone, "tap Soft Drinks", "No data found!"));
        }

        [Fact]
        public void OnTheProductPagePlusAddsTheMinimumThenOneAtTheSpecialPriceAndMinusDeletesBelowTheMinimum()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            Until(phone, "tap Butter Biscuits 200g", "(ItemDetailPage)");
            Assert.Contains("Label [StrQuantityCount] 2\n", Until(phone, "tap Plusbtn", "Product add successfully."));
            Assert.Contains("Label [StrQuantityCount] 3\n", Until(phone, "tap Plusbtn", "Product add successfully."));
            Assert.Contains("Label [StrQuantityCount] 2\n", Until(phone, "tap Minusbtn", "Item deleted successfully."));
            Until(phone, "tap Minusbtn", "Item deleted successfully.");

            phone.Send("back");
            Until(phone, "tap Soybean Oil 1L", "(ItemDetailPage)");
            Until(phone, "tap Plusbtn", "Product add successfully.");
            Until(phone, "tap Plusbtn", "Product add successfully.");
            var cart = Until(phone, "tap ShoppingBag", "Soybean");
            Assert.Contains("Row [CateogryList] Soybean Oil 1L | 1003 | ৳ 350.00 | 2\n", cart);
            Assert.DoesNotContain("Butter Biscuits", cart);
        }

        [Fact]
        public void TheListStepperAddsUpToTheMaximumAtTheTierPriceAndTheHeartAddsToTheWishListOnce()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            for (int i = 1; i <= 5; i++)
                Assert.Contains("Miniket Rice 5kg | 1001 | ৳ 450.00 | " + i + " |", Until(phone, "tap plus.png", "Product add successfully."));
            var refused = Until(phone, "tap plus.png", "The maximum you may purchase is 5.");
            Assert.Contains("Miniket Rice 5kg | 1001 | ৳ 450.00 | 5 |", refused);
            Assert.Contains("Row [CateogryList] Miniket Rice 5kg | 1001 | ৳ 2150.00 | 5\n", Until(phone, "tap Cart", "Miniket"));
            phone.Send("back");

            Assert.Contains("SNACKBAR: Successfully added to your wish list.", Until(phone, "tap wishlist_1.png", "wish list."));
            Assert.Contains("SNACKBAR: Product has in your wish list.", Until(phone, "tap wishlist_1.png", "wish list."));

            // On the product page too the maximum is refused; the snackbar's action opens the wish list.
            Until(phone, "tap Miniket Rice 5kg", "(ItemDetailPage)");
            Until(phone, "tap Plusbtn", "The maximum you may purchase is 5.");
            Assert.Contains("Row [CateogryList] Miniket Rice 5kg | ৳ 450", Until(phone, "tap Exit", "(WishList)"));
        }

        [Fact]
        public void TheWishListShowsSavedProductsWithTheirStockAndDeletesThemUntilItSaysItIsEmpty()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            Until(phone, "tap wishlist_1.png", "wish list.");
            phone.Send("tap Search");
            Until(phone, "type SearchBarText Sugar", "Sugar 1kg");
            Until(phone, "tap wishlist_1.png", "wish list.");
            phone.Send("back");
            phone.Send("menu");

            var wishes = Until(phone, "tap Wish List", "(WishList)");
            Assert.Contains("Row [CateogryList] Miniket Rice 5kg | ৳ 450\nImageButton [] plus.png\n", wishes);
            Assert.Contains("Row [CateogryList] Sugar 1kg | ৳ 130 | Out Of Stock\n", wishes);
            var left = Until(phone, "tap Delete.png", "delete from your wish list.");
            Assert.DoesNotContain("Miniket", left);
            Assert.Contains("Sugar 1kg", left);
            Assert.Contains("You haven't added anything to wish list.", Until(phone, "tap Delete.png", "You haven't"));
        }

        [Fact]
        public void SearchFindsNamesFromThreeLettersAndSkusFromDigitsOpensAResultAndSaysWhenThereIsNone()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            phone.Send("tap Search");
            var byName = Until(phone, "type SearchBarText Bis", "Butter Biscuits 200g");
            Assert.Equal(1, Rows(byName, "ItemsCollectionView"));
            var bySku = Until(phone, "type SearchBarText 200", "2004");
            Assert.Equal(4, Rows(bySku, "ItemsCollectionView"));
            var none = Until(phone, "type SearchBarText xyzq", "No result found");
            Assert.Equal(0, Rows(none, "ItemsCollectionView"));

            Until(phone, "type SearchBarText Sugar", "Sugar 1kg");
            Assert.Contains("TOAST: Items is out of stock", Until(phone, "tap plus.png", "out of stock"));
            var product = Until(phone, "tap Sugar 1kg", "(ItemDetailPage)");
            Assert.Contains("Label [] Out of stock", product);
            Assert.DoesNotContain("Plusbtn", product);
            phone.Send("back");
            Assert.Contains("(ItemDetailPage)", Until(phone, "tap Sugar 1kg", "(ItemDetailPage)"));
        }
    }
}
