/*
 * Walks the catalogue as a shopper through a PhoneSession against a ShopServer. It covers the home
 * list and its paging, category and subcategory pages, the product page, search, the wish list and
 * the quantity steppers. The list stepper and the product page read and write the same cart, so a
 * test changes a quantity on one and checks that the other starts from it. Rows counts rendered
 * list lines to check page sizes. The last test also drives SearchViewModel directly, polling
 * because its results arrive asynchronously.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace CalmeTo.Tests
{
    /// <summary>Issue 8: the catalogue's jobs as a shopper does them, through the phone stand-in.</summary>
    public class CatalogueJobTests
    {
        /// <summary>
        /// Counts lines rendered for one named list on a screen. The list name is used as it stands
        /// inside the pattern.
        /// </summary>
        static int Rows(string screen, string list) => Regex.Matches(screen, @"Row \[" + list + @"\]").Count;

        [Fact]
        public void HomeShowsPopularProductsAtTheirActiveSpecialPricesLoadsMoreOnScrollAndItsToolbarOpensSearchAndCart()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            // The first page of the home list is read once Spicy Crackers has appeared.
            var home = phone.Wait("Spicy Crackers 80g | 2004");
            // Soybean Oil shows its regular 190 and its active special 175.
            Assert.Contains("Row [ItemsCollectionView] Soybean Oil 1L | 1003 | ৳ 190.00 | ৳ 175.0\n", home);
            Assert.Contains("Row [ItemsCollectionView] Spicy Crackers 80g | 2004 | ৳ 35.00\n", home);  // its special price ended
            // The first page of the popular list holds 10 rows.
            Assert.Equal(10, Rows(home, "ItemsCollectionView"));

            phone.Send("scroll ItemsCollectionView");
            // Scrolling loads the next page, with two more rows, once Green Tea appears.
            Assert.Equal(12, Rows(phone.Wait("Green Tea 100 Bags"), "ItemsCollectionView"));

            // Adding one rice from the list shows a count of 1 in the cart badge.
            Assert.Contains("ToolbarItem [ShoppingBag] Item 1 (1)", phone.Until("tap plus.png", "(1)"));
            Assert.Contains("(SearchPage)", phone.Send("tap Search"));
            phone.Send("back");
            Assert.Contains("Row [CateogryList] Miniket Rice 5kg | 1001 | ৳ 450.00 | 1", phone.Until("tap ShoppingBag", "Miniket"));
            // Minus on the only rice empties the cart, so the subtotal drops to 0.
            phone.Until("tap Minusbtn", "Subtotal] ৳ 0");
            phone.Send("back");
            Assert.DoesNotContain("Item 1 (1)", phone.WaitGone("Item 1 (1)"));  // an empty cart clears the badge
        }

        [Fact]
        public void ACategoryShowsItsSubcategoriesAndProductsASubcategoryItsOwnAndAnEmptyOneSaysSo()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            phone.Send("menu");
            phone.Until("tap Grocery", "Sugar 1kg");
            var grocery = phone.Wait("Row [AllCatlist] Cooking Essentials");
            // The subcategories must be listed in this order, one after the other.
            Assert.Contains("Row [AllCatlist] Rice & Lentils\nRow [AllCatlist] Cooking Essentials\n", grocery);
            Assert.Equal(5, Rows(grocery, "ItemsCollectionView"));

            var sub = phone.Until("tap Rice & Lentils", "Red Lentils 1kg");
            Assert.Contains("== Rice & Lentils (SubCategoryPage)", sub);
            // A subcategory page lists no further subcategories, only its own two products.
            Assert.Equal(0, Rows(sub, "AllCatlist"));
            Assert.Equal(2, Rows(sub, "ItemsCollectionView"));
            Assert.Contains("(ItemDetailPage)", phone.Until("tap Miniket Rice 5kg", "(ItemDetailPage)"));
            phone.Send("back");
            // Opening the same product a second time must still reach its detail page.
            Assert.Contains("(ItemDetailPage)", phone.Until("tap Miniket Rice 5kg", "(ItemDetailPage)"));  // the same product again

            phone.Send("menu");
            phone.Until("tap Beverage", "Green Tea");
            // An empty subcategory shows its empty message instead of rows.
            Assert.Contains("No data found!", phone.Until("tap Soft Drinks", "No data found!"));
        }

        [Fact]
        public void OnTheProductPagePlusAddsTheMinimumThenOneAtTheSpecialPriceAndMinusDeletesBelowTheMinimumAsTheCartDoes()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            phone.Until("tap Butter Biscuits 200g", "(ItemDetailPage)");
            // The first plus on a product with minimum 2 adds both at once.
            Assert.Contains("Label [StrQuantityCount] 2\n", phone.Until("tap Plusbtn", "Product add successfully."));
            Assert.Contains("Label [StrQuantityCount] 3\n", phone.Until("tap Plusbtn", "Product add successfully."));
            // Minus from 3 leaves 2, which is still at the minimum, so the line stays.
            Assert.Contains("Label [StrQuantityCount] 2\n", phone.Until("tap Minusbtn", "Item deleted successfully."));
            // A further minus would leave 1, below the minimum, so the line is deleted.
            phone.Until("tap Minusbtn", "Item deleted successfully.");

            phone.Send("back");
            phone.Until("tap Soybean Oil 1L", "(ItemDetailPage)");
            phone.Until("tap Plusbtn", "Product add successfully.");
            phone.Until("tap Plusbtn", "Product add successfully.");
            var cart = phone.Until("tap ShoppingBag", "Soybean");
            // Soybean Oil is charged at its special price: 2 × 175 = 350.
            Assert.Contains("Row [CateogryList] Soybean Oil 1L | 1003 | ৳ 350.00 | 2\n", cart);
            // The biscuits were deleted earlier, so the cart holds only the oil.
            Assert.DoesNotContain("Butter Biscuits", cart);
            // In the cart, plus and minus move the oil one at a time: 3 × 175 = 525, then back to
            // 350.
            phone.Until("tap Plusbtn", "Soybean Oil 1L | 1003 | ৳ 525.00 | 3");
            phone.Until("tap Minusbtn", "Soybean Oil 1L | 1003 | ৳ 350.00 | 2");
        }

        [Fact]
        public void TheListStepperAddsUpToTheMaximumAtTheTierPriceAndTheHeartAddsToTheWishListOnce()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            // Three biscuits (minimum 2) from the product page; in the search list plus makes five, minus three, and a
            // minus that would leave one, below the minimum, deletes the line.
            phone.Until("tap Butter Biscuits 200g", "(ItemDetailPage)");
            phone.Until("tap Plusbtn", "Product add successfully.");
            phone.Until("tap Plusbtn", "StrQuantityCount] 3");
            phone.Send("back");
            phone.Send("tap Search");
            phone.Until("type SearchBarText Bis", "Butter Biscuits 200g");
            // The list's plus adds the minimum of two to the three already held, giving 5 at 60
            // each.
            phone.Until("tap plus.png", "Butter Biscuits 200g | 2001 | ৳ 60.00 | 5");
            phone.Until("tap minus.png", "Butter Biscuits 200g | 2001 | ৳ 60.00 | 3");
            // From 3, minus leaves 2. The next minus would leave 1, so the line is deleted, as the
            // empty cart below confirms.
            phone.Until("tap minus.png", "Item deleted successfully.");
            phone.Send("back");
            Assert.Contains("Subtotal] ৳ 0", phone.Until("tap ShoppingBag", "Subtotal] ৳ 0"));
            phone.Send("back");
            // The list's stepper starts its minus and its plus from what the cart holds, changed on the product page.
            Assert.Contains("Miniket Rice 5kg | 1001 | ৳ 450.00 | 1 |", phone.Until("tap plus.png", "Product add successfully."));
            phone.Until("tap Miniket Rice 5kg", "(ItemDetailPage)");
            for (int i = 1; i <= 2; i++)
                phone.Until("tap Plusbtn", "Product add successfully.");
            phone.Send("back");
            // The product page took the cart to three, so the list's minus starts there and shows
            // 2. The cart confirms 900.
            Assert.Contains("Miniket Rice 5kg | 1001 | ৳ 450.00 | 2 |", phone.Until("tap minus.png", "Item deleted successfully."));
            phone.Until("tap ShoppingBag", "Row [CateogryList] Miniket Rice 5kg | 1001 | ৳ 900.00 | 2\n");
            phone.Send("back");
            phone.Until("tap Miniket Rice 5kg", "(ItemDetailPage)");
            for (int i = 1; i <= 2; i++)
                phone.Until("tap Plusbtn", "Product add successfully.");
            phone.Send("back");
            // Two more on the product page make four, and the list's plus starts from that to
            // reach the maximum of 5.
            Assert.Contains("Miniket Rice 5kg | 1001 | ৳ 450.00 | 5 |", phone.Until("tap plus.png", "Product add successfully."));
            var refused = phone.Until("tap plus.png", "The maximum you may purchase is 5.");
            // The refused plus leaves the row at 5.
            Assert.Contains("Miniket Rice 5kg | 1001 | ৳ 450.00 | 5 |", refused);
            // Five rice are charged at the tier price: 5 × 430 = 2150.
            Assert.Contains("Row [CateogryList] Miniket Rice 5kg | 1001 | ৳ 2150.00 | 5\n", phone.Until("tap Cart", "Miniket"));
            phone.Send("back");
            Assert.Contains("Miniket Rice 5kg | 1001 | ৳ 450.00 | 4 |", phone.Until("tap minus.png", "Item deleted successfully."));
            // Minus from 5 leaves 4 at the tier price: 4 × 430 = 1720.
            phone.Until("tap ShoppingBag", "Row [CateogryList] Miniket Rice 5kg | 1001 | ৳ 1720.00 | 4\n");
            phone.Send("back");

            Assert.Contains("SNACKBAR: Successfully added to your wish list.", phone.Until("tap wishlist_1.png", "wish list."));
            // A second heart tap on the same product adds nothing and says the product is already
            // in the wish list.
            Assert.Contains("SNACKBAR: Product has in your wish list.", phone.Until("tap wishlist_1.png", "wish list."));

            // On the product page too the maximum is refused; the snackbar's action opens the wish list.
            phone.Until("tap Miniket Rice 5kg", "(ItemDetailPage)");
            // The cart holds four rice, so one plus reaches 5 and the next is refused.
            phone.Until("tap Plusbtn", "Product add successfully.");
            phone.Until("tap Plusbtn", "The maximum you may purchase is 5.");
            phone.Until("tap Exit", "Row [CateogryList] Miniket Rice 5kg | ৳ 450");
        }

        [Fact]
        public void TheWishListShowsSavedProductsWithTheirStockAndDeletesThemUntilItSaysItIsEmpty()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            phone.Until("tap wishlist_1.png", "wish list.");
            phone.Send("tap Search");
            phone.Until("type SearchBarText Sugar", "Sugar 1kg");
            phone.Until("tap wishlist_1.png", "wish list.");
            phone.Send("back");
            phone.Send("menu");

            // Each wish-list row shows the product's price, and an out-of-stock product is marked.
            var wishes = phone.Until("tap Wish List", "Sugar 1kg | ৳ 130 | Out Of Stock");
            // An in-stock product's row carries a plus button, while the out-of-stock Sugar's row
            // does not show one next to it.
            Assert.Contains("Row [CateogryList] Miniket Rice 5kg | ৳ 450\nImageButton [] plus.png\n", wishes);
            Assert.Contains("Row [CateogryList] Sugar 1kg | ৳ 130 | Out Of Stock\n", wishes);
            // The first delete removes the rice, the first row, and Sugar stays.
            phone.Until("tap Delete.png", "delete from your wish list.");
            var left = phone.WaitGone("Miniket");
            Assert.DoesNotContain("Miniket", left);
            Assert.Contains("Sugar 1kg", left);
            Assert.Contains("You haven't added anything to wish list.", phone.Until("tap Delete.png", "You haven't"));

            // Shown empty once, the same wish list shows a product added while it was covered.
            phone.Send("open SearchPage");
            phone.Until("type SearchBarText Sugar", "Sugar 1kg");
            phone.Until("tap wishlist_1.png", "wish list.");
            // Going back to the covered wish list shows the new Sugar row instead of its empty
            // message.
            Assert.DoesNotContain("You haven't", phone.Until("back", "Row [CateogryList] Sugar 1kg"));
        }

        [Fact]
        public void SearchFindsNamesFromThreeLettersAndSkusFromDigitsOpensAResultAndSaysWhenThereIsNone()
        {
            using var shop = new ShopServer();
            using var phone = new PhoneSession(shop.Settings);
            phone.Send("tap Search");
            // A three-letter fragment matches names, and here exactly one product.
            var byName = phone.Until("type SearchBarText Bis", "Butter Biscuits 200g");
            Assert.Equal(1, Rows(byName, "ItemsCollectionView"));
            var bySku = phone.Until("type SearchBarText 200", "2004");
            // A run of digits matches SKUs: four products have 200 in theirs.
            Assert.Equal(4, Rows(bySku, "ItemsCollectionView"));
            // Two characters are too few to search, so the list empties.
            Assert.Equal(0, Rows(phone.Until("type SearchBarText 20", "No result found"), "ItemsCollectionView"));  // shortened
            var none = phone.Until("type SearchBarText xyzq", "No result found");
            Assert.Equal(0, Rows(none, "ItemsCollectionView"));

            phone.Until("type SearchBarText Sugar", "Sugar 1kg");
            // Plus on an out-of-stock product shows a toast and adds nothing.
            Assert.Contains("TOAST: Items is out of stock", phone.Until("tap plus.png", "out of stock"));
            var product = phone.Until("tap Sugar 1kg", "(ItemDetailPage)");
            Assert.Contains("Label [] Out of stock", product);
            // The out-of-stock product page shows a label instead of the plus stepper.
            Assert.DoesNotContain("Plusbtn", product);
            phone.Send("back");
            Assert.Contains("(ItemDetailPage)", phone.Until("tap Sugar 1kg", "(ItemDetailPage)"));

            // The search view model (no page binds it yet): a changed filter's results replace the last ones, with a change raised.
            var search = new ViewModels.SearchViewModel { Filter = "Sugar" };
            // Polls up to 100 times at 100 ms, about 10 s, for the first filter's results.
            for (int i = 0; i < 100 && search.ProductsList.Count == 0; i++) System.Threading.Thread.Sleep(100);
            bool changed = false;
            // The handler is attached after the first load, so only the second filter's change is
            // counted.
            search.PropertyChanged += (_, e) => changed |= e.PropertyName == "ProductsList";
            search.Filter = "Salt";
            for (int i = 0; i < 100 && !search.ProductsList.Exists(p => p.name == "Iodized Salt 1kg"); i++) System.Threading.Thread.Sleep(100);
            // The second results replace the first: only Salt is left, and no Sugar row remains.
            Assert.Equal(new[] { "Iodized Salt 1kg" }, search.ProductsList.ConvertAll(p => p.name));
            Assert.True(changed);
        }
    }
}
