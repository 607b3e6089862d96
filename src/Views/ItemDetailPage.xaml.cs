/*
 * Shows one product's details and lets the user raise or lower that product's quantity in the
 * local cart, with a toolbar badge showing how many cart rows exist. Both quantity buttons read a
 * SKU from the tapped button's CommandParameter and check stock with CommonFunctions. They then
 * fetch the product from the remote API, pick a unit price from the special price and tier prices,
 * and write or delete the matching row in the local cart database. The public fields are shared
 * scratch state: the cart-row loops fill them and later steps read them, so they keep values from
 * whichever handler ran last. The badge is refreshed only from OnAppearing, not after each button
 * press.
 */
using System;
using System.ComponentModel;
using System.Linq;
using CalmeTo.CustomControls;
using CalmeTo.Data;
using CalmeTo.Models;
using CalmeTo.Services;
using CalmeTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ItemDetailPage : ContentPage
    {
        /// <summary>
        /// Set only by the constructor that takes a product; the parameterless constructor leaves
        /// it null.
        /// </summary>
        ItemDetailViewModel viewModel;

        #region Constructors

        /// <summary>
        /// Wraps the given product in a view model and makes it the page's binding context, so the
        /// XAML bindings read from it.
        /// </summary>
        public ItemDetailPage(Products products)
        {
            InitializeComponent();
            viewModel = new ItemDetailViewModel(products);
            BindingContext = viewModel;
        }

        /// <summary>
        /// Only loads the XAML. No binding context is set here, so bindings have no source unless
        /// one is assigned elsewhere.
        /// </summary>
        public ItemDetailPage()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Each page instance has its own API client and its own cart database object, shared by
        /// all handlers below.
        /// </summary>
        DataServiceAPI _apiCategory = new DataServiceAPI();
        CartDatabase _cartDatabase = new CartDatabase();
        /// <summary>
        /// Filled from the stored cart row in the minus handler and reused when that row is
        /// rewritten; with several rows for one SKU, the last row's values are kept.
        /// </summary>
        public string pname, imgurl;
        public decimal price,netprice;
        public string sku;
        /// <summary>
        /// Shared between GetTotalCart, where it ends as the cart row count, and the button
        /// handlers, where it is the stored row's quantity. Its value is whatever the last of these
        /// left.
        /// </summary>
        public decimal qty;
        public int newid;
        public string catsid;

        /// <summary>
        /// Runs each time the page is shown again, for example after coming back from the cart
        /// page, so the badge reflects changes made there. GetTotalCart is async void and is not
        /// awaited.
        /// </summary>
        protected override async void OnAppearing()
        {            
            base.OnAppearing();            
            GetTotalCart();            
        }

        /// <summary>
        /// The badge always goes on the second toolbar item declared in the XAML. ElementAt(1)
        /// throws if fewer than two items are declared.
        /// </summary>
        private async void GetTotalCart()
        {
            var allanpro = await _cartDatabase.GetItemsAsync();            
           
            if (allanpro.Count > 0)
            {
                // After the loop qty equals the number of cart rows; for 3 rows the badge shows 3.
                for (int i = 1; i <= allanpro.Count; i++)
                {
                    qty = i;
                }

                if (!string.IsNullOrEmpty(qty.ToString()))
                {
                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems.ElementAt(1), string.Format("{0}", qty.ToString()), Color.Red, Color.White);                    
                }
            }
            else
            {
                // With no cart rows the badge is given no text, which clears any count shown
                // before.
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems.ElementAt(1), "", Color.Red, Color.White);
            }
        }

        private void Search_Clicked(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The sender must be an ImageButton whose CommandParameter holds the SKU. A failed cast or
        /// a null parameter throws, and the catch shows the error alert.
        /// </summary>
        private async void Minusbtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                var adrbtn = (ImageButton)sender;
                var skustr = adrbtn.CommandParameter.ToString();

                // Stock is checked before any network call. If the item is out of stock, the cart
                // is not touched.
                var stockItem = CommonFunctions.GetItemsStock(skustr);
                if (stockItem == true)
                {
                    var uacc = await _apiCategory.GetItemBySkuAsync(skustr);
                    // While a special price is active it is the product's price below.
                    if (!string.IsNullOrEmpty(uacc.HasSpecialPrice)) uacc.price = Convert.ToDecimal(uacc.specialPrice);

                    string tiervalue, tierqty;
                    tierqty = "";
                    tiervalue = "";
                    if (uacc.tier_prices.Count > 0)
                    {
                        // Each pass overwrites tierqty and tiervalue; the price below is the lowest
                        // value among the tiers whose threshold the new quantity meets.
                        for (int tr = 0; tr < uacc.tier_prices.Count; tr++)
                        {
                            tierqty = uacc.tier_prices[tr].qty.ToString() != "" ? uacc.tier_prices[tr].qty.ToString() : "";
                            tiervalue = uacc.tier_prices[tr].value.ToString() != "" ? uacc.tier_prices[tr].value.ToString() : "";

                            if (uacc.tier_prices[tr].extension_attributes.percentage_value.ToString() != "")
                            {
                                uacc.tier_prices[tr].extension_attributes.percentage_value.ToString();
                            }

                            if (uacc.tier_prices[tr].extension_attributes.website_id.ToString() != "")
                            {
                                uacc.tier_prices[tr].extension_attributes.website_id.ToString();
                            }
                        }
                    }

                    // The two strings hold only the last tier's values. tier_qty is nonzero only
                    // if that last tier has a nonzero threshold, and only then is tier pricing
                    // used below. With no tiers, both strings stay empty and become 0.
                    decimal tier_qty = tierqty != "" ? Convert.ToDecimal(tierqty) : 0;
                    decimal tier_value = tiervalue != "" ? Convert.ToDecimal(tiervalue) : 0;
                    // All cart rows for this SKU; the loop keeps the values of the last one.
                    var allanpro = await _cartDatabase.GetItemsSkuAsync(skustr);
                    if (allanpro.Count > 0)
                    {
                        foreach (var item2 in allanpro)
                        {
                            newid = item2.CartID;
                            pname = item2.Name;
                            sku = item2.Sku;
                            qty = item2.Quantity;
                            price = item2.Price;
                            imgurl = item2.Imageurl;
                            netprice = item2.netPrice;
                            catsid = item2.CategoryIds;
                        }

                        // Above the minimum sale quantity, the quantity drops by exactly one and the
                        // row is kept. At the minimum or below, the minimum is taken off instead,
                        // and the row may be removed.
                        if (qty > Convert.ToDecimal(uacc.extension_attributes.stock_item.MinSaleQty))
                        {
                            // Example: stored quantity 5 and minimum 1 give qt = 4. With tiers
                            // {qty 3 → 9, qty 10 → 7}, only the first tier qualifies, so price is
                            // 9 and the net amount is 36.
                            decimal qt = (qty - 1);
                            StrQuantityCount.Text = qt.ToString();

                            if (tier_qty != 0)
                            {
                                // The Any check is needed because Min on an empty sequence throws
                                // InvalidOperationException.
                                if (uacc.tier_prices.Any(t => qt >= t.qty))
                                {
                                    price = uacc.tier_prices.Where(t => qt >= t.qty).Min(t => t.value);
                                }
                                else
                                {
                                    price = Convert.ToDecimal(uacc.price);
                                }
                            }
                            else
                            {
                                price = Convert.ToDecimal(uacc.price);
                            }

                            decimal netAmountRe = price * qt;

                            // The row's CartID is carried over, so the saved record refers to the
                            // same cart row. Name, image and categories come from the stored row,
                            // not from the API.
                            var NewCatItem = new Cart
                            {
                                CartID = newid,
                                Item_ID = uacc.id.ToString(),
                                Name = pname,
                                Sku = sku,
                                Price = Convert.ToDecimal(price),
                                Quantity = qt,
                                Imageurl = imgurl,
                                netPrice = netAmountRe,
                                IsTaxClass = uacc.taxclassid != "0" || uacc.taxclassid != "" ? uacc.taxclassid.ToString() : "0",
                                Done = false,
                                CategoryIds = catsid
                            };

                            await _cartDatabase.SaveItemAsync(NewCatItem);
                        }
                        else
                        {
                            // Example without tiers: quantity 1 and minimum 1 give quantity 0,
                            // which is below the minimum, so the row is deleted. If a tier matches
                            // the current quantity, qty is not reduced and the row is saved again
                            // with the same quantity.
                            if (tier_qty != 0)
                            {
                                if (uacc.tier_prices.Any(t => qty >= t.qty))
                                {
                                    price = uacc.tier_prices.Where(t => qty >= t.qty).Min(t => t.value);
                                }
                                else
                                {
                                    price = Convert.ToDecimal(uacc.price);
                                    qty = qty - Convert.ToDecimal(uacc.extension_attributes.stock_item.MinSaleQty);
                                }
                            }
                            else
                            {
                                price = Convert.ToDecimal(uacc.price);
                                qty = qty - Convert.ToDecimal(uacc.extension_attributes.stock_item.MinSaleQty);
                            }

                            decimal netAmountRe = price * qty;

                            var NewCatItem = new Cart
                            {
                                CartID = newid,
                                Item_ID = uacc.id.ToString(),
                                Name = pname,
                                Sku = sku,
                                Price = Convert.ToDecimal(price),
                                Quantity = qty,
                                Imageurl = imgurl,
                                netPrice = netAmountRe,
                                IsTaxClass = uacc.taxclassid != "0" || uacc.taxclassid != "" ? uacc.taxclassid.ToString() : "0",
                                Done = false,
                                CategoryIds = catsid
                            };
                            // Both values are compared as doubles. A quantity still at or above
                            // the minimum is saved; anything lower deletes the row.
                            if (Convert.ToDouble(qty) >= Convert.ToDouble(uacc.extension_attributes.stock_item.MinSaleQty))
                            {
                                await _cartDatabase.SaveItemAsync(NewCatItem);
                            }
                            else
                            {
                                await _cartDatabase.DeleteItemAsync(NewCatItem);
                            }
                        }

                        // This alert is shown after both branches, including when the row is kept
                        // with a lower quantity.
                        DependencyService.Get<IMessage>().LongAlert("Item deleted successfully.");
                    }
                    else
                    {
                        // No cart row exists for this SKU, so nothing is saved or deleted.
                        DependencyService.Get<IMessage>().LongAlert("This item has not you shopping bag.");
                    }
                }
                else
                {
                    DependencyService.Get<IMessage>().LongAlert("Items is out of stock");
                }
            }
            catch (Exception exp)
            {
                // Any exception from the cast, the API calls, a decimal conversion or the database
                // ends here as a short alert.
                DependencyService.Get<IMessage>().LongAlert("Error: " + exp.Message.ToString());
            }
        }

        /// <summary>
        /// Uses the same sender, stock check and pricing as the minus handler. It also enforces the
        /// maximum sale quantity and creates the cart row when none exists.
        /// </summary>
        private async void Plusbtn_Clicked(object sender, EventArgs e)
        {

            try
            {
                var adrbtn = (ImageButton)sender;
                var skustr = adrbtn.CommandParameter.ToString();

                var stockItem = CommonFunctions.GetItemsStock(skustr);
                if (stockItem == true)
                {
                    var uacc = await _apiCategory.GetItemBySkuAsync(skustr);
                    // While a special price is active it is the product's price below.
                    if (!string.IsNullOrEmpty(uacc.HasSpecialPrice)) uacc.price = Convert.ToDecimal(uacc.specialPrice);

                    string tiervalue, tierqty;
                    tierqty = "";
                    tiervalue = "";
                    if (uacc.tier_prices.Count > 0)
                    {
                        for (int tr = 0; tr < uacc.tier_prices.Count; tr++)
                        {
                            tierqty = uacc.tier_prices[tr].qty.ToString() != "" ? uacc.tier_prices[tr].qty.ToString() : "";
                            tiervalue = uacc.tier_prices[tr].value.ToString() != "" ? uacc.tier_prices[tr].value.ToString() : "";

                            if (uacc.tier_prices[tr].extension_attributes.percentage_value.ToString() != "")
                            {
                                uacc.tier_prices[tr].extension_attributes.percentage_value.ToString();
                            }

                            if (uacc.tier_prices[tr].extension_attributes.website_id.ToString() != "")
                            {
                                uacc.tier_prices[tr].extension_attributes.website_id.ToString();
                            }
                        }
                    }

                    // Joins the product's category ids with commas. For example, links 3 and 7
                    // give "3,7," and the trim below leaves "3,7". With no links it stays empty.
                    var cat_id = string.Empty;
                    if (uacc.extension_attributes.CategoryLinks.Count > 0)
                    {
                        for (int ca = 0; ca < uacc.extension_attributes.CategoryLinks.Count; ca++)
                        {
                            cat_id = cat_id + uacc.extension_attributes.CategoryLinks[ca].CategoryId.ToString() + ",";
                        }
                    }
                    if (cat_id.Length > 0)
                    {
                        cat_id = cat_id.Remove(cat_id.Length - 1);
                    }

                    decimal tier_qty = tierqty != "" ? Convert.ToDecimal(tierqty) : 0;
                    decimal tier_value = tiervalue != "" ? Convert.ToDecimal(tiervalue) : 0;                   

                    // A second API call fetches the stock record, which supplies the maximum sale
                    // quantity checked below.
                    var stockItems = await _apiCategory.GetItemStockAsync(skustr);
                    var maxqty = stockItems.MaxSaleQty;

                    var allanpro = await _cartDatabase.GetItemsSkuAsync(skustr);

                    if (allanpro.Count > 0)
                    {
                        // Only the id, quantity and prices are taken from the stored row; with
                        // several rows, the last one wins.
                        foreach (var item2 in allanpro)
                        {
                            newid = item2.CartID;
                            qty = item2.Quantity;
                            price = item2.Price;
                            netprice = item2.netPrice;
                        }

                        // Example: with a maximum of 10, a stored quantity of 9 becomes 10 and is
                        // saved. A stored quantity of 10 shows the snackbar instead, and nothing
                        // changes.
                        if (Convert.ToDouble(qty) < (maxqty))
                        {
                            var qt = qty + 1;
                            StrQuantityCount.Text = qt.ToString();

                            if (tier_qty != 0)
                            {
                                if (uacc.tier_prices.Any(t => qt >= t.qty))
                                {
                                    price = uacc.tier_prices.Where(t => qt >= t.qty).Min(t => t.value);
                                }
                                else
                                {
                                    price = Convert.ToDecimal(uacc.price);
                                }
                            }
                            else
                            {
                                price = Convert.ToDecimal(uacc.price);
                            }

                            decimal netAmountRe = price * qt;

                            // Unlike the minus handler, name, SKU and image are taken from the API
                            // product, and Done is set to true.
                            var NewCatItem = new Cart
                            {
                                CartID = newid,
                                Item_ID = uacc.id,
                                Name = uacc.name,
                                Sku = uacc.sku,
                                Price = Convert.ToDecimal(price),
                                netPrice = netAmountRe,
                                Quantity = qt,
                                Imageurl = uacc.fullImage,
                                IsTaxClass = uacc.taxclassid != "0" || uacc.taxclassid != "" ? uacc.taxclassid.ToString() : "0",
                                Done = true,
                                CategoryIds = cat_id
                            };

                            // The save is started without await, so the alert below appears
                            // without waiting for it to finish.
                            _cartDatabase.SaveItemAsync(NewCatItem);
                            DependencyService.Get<IMessage>().LongAlert(uacc.name + " Product add successfully.");
                        }
                        else
                        {
                            // The snackbar is given a duration of 2000 and an "Exit" action, which
                            // opens the wish list through SnackbarAction.
                            DependencyService.Get<ISnackbar>().ShowSnackbar(
                          "The maximum you may purchase is " + maxqty.ToString() + ".", 2000, "Exit",
                          new Action<object>((obj) => { SnackbarAction(); }));
                        }

                    }
                    else
                    {
                        decimal netAmountRe = Convert.ToDecimal(uacc.price) * qty;

                        // The first add stores the minimum sale quantity. For example, a price of
                        // 12 and a minimum of 2 give a net price of 24. The price was already
                        // replaced by the special price at the top when one is set, so both
                        // branches of each conditional yield the same amount.
                        var NewCatItem = new Cart
                        {
                            Item_ID = uacc.id,
                            Name = uacc.name,
                            Sku = uacc.sku,
                            Price = !string.IsNullOrEmpty(uacc.HasSpecialPrice) ? Convert.ToDecimal(uacc.specialPrice) : Convert.ToDecimal(uacc.price),
                            netPrice = !string.IsNullOrEmpty(uacc.HasSpecialPrice) ? Convert.ToDecimal(uacc.specialPrice) * Convert.ToDecimal(uacc.extension_attributes.stock_item.MinSaleQty) : Convert.ToDecimal(uacc.price) * Convert.ToDecimal(uacc.extension_attributes.stock_item.MinSaleQty),
                            Quantity = Convert.ToDecimal(uacc.extension_attributes.stock_item.MinSaleQty),
                            Imageurl = uacc.fullImage != "" ? uacc.fullImage : "",
                            IsTaxClass = uacc.taxclassid != "0" || uacc.taxclassid != "" ? uacc.taxclassid.ToString() : "0",
                            Done = true,
                            CategoryIds = cat_id
                        };
                        _cartDatabase.SaveItemAsync(NewCatItem);
                        // The quantity label shows the minimum sale quantity just stored.
                        StrQuantityCount.Text = NewCatItem.Quantity.ToString();
                        DependencyService.Get<IMessage>().LongAlert(uacc.name + " Product add successfully.");
                    }
                }
                else
                {
                    DependencyService.Get<IMessage>().LongAlert("Items is out of stock");
                }
            }
            catch (Exception exp)
            {
                DependencyService.Get<IMessage>().LongAlert("Error: " + exp.Message.ToString());
                Console.WriteLine("//------------ Error ---: " + exp.Message.ToString());
            }
        }

        /// <summary>
        /// Opens the cart page on top of this one. When the user comes back, OnAppearing recounts
        /// the badge.
        /// </summary>
        private void ShoppingBag_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new CartPage());
        }

        /// <summary>
        /// Called from the snackbar action when the maximum quantity is reached; it opens the wish
        /// list page.
        /// </summary>
        private async void SnackbarAction()
        {
            await Navigation.PushAsync(new WishList());
        }
    }
}
