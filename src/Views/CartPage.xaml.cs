/*
 * Backs a shopping basket page. It lists the locally stored cart rows, changes their quantities
 * with plus and minus buttons, and works out the subtotal, delivery fee, VAT, coupon discount and
 * total. A quantity change fetches the product by SKU from the API and picks a price from the
 * special, tier or regular price. It then writes the row back to the local cart database, after
 * which GetJSON reloads the list and GetSubTotal recomputes the totals. Totals and fetched
 * settings go into the app-wide Application.Current.Properties dictionary, so placing an order and
 * reopening the page read what an earlier pass stored. OnAppearing needs the tax rate fetched
 * before the totals are computed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CalmeTo.CustomControls;
using CalmeTo.Data;
using CalmeTo.Models;
using CalmeTo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Plugin.Settings;
using ImageCircle.Forms.Plugin.Abstractions;
using CalmeTo;
using CalmeTo.ViewModels;
using Plugin.Settings.Abstractions;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CartPage : ContentPage
    {
        /// <summary>
        /// Local store of cart rows; the list, the quantity handlers and the totals all read from
        /// and write to it.
        /// </summary>
        private CartDatabase _cartDatabase = new CartDatabase();
        /// <summary>
        /// API client for product, stock, shipping, tax-rule, tax-rate and minimum-order data.
        /// </summary>
        private DataServiceAPI _apiCategory = new DataServiceAPI();
        private AddressDatabase _addressDatabase = new AddressDatabase();
        private LoginDatabase _localLogin = new LoginDatabase();
        /// <summary>
        /// Scratch fields: the plus and minus handlers copy the matched cart row into them before
        /// building its replacement, so they hold the values of the last row touched.
        /// </summary>
        public string pname;
        public string imgurl;
        public decimal price;
        /// <summary>
        /// Overwritten by the quantity handlers with a row's stored netPrice, and at the end of
        /// GetSubTotal with the grand total.
        /// </summary>
        public decimal netprice;
        public decimal subprice;
        public string sku;
        public decimal qty;
        public int newid;
        /// <summary>
        /// Number of cart rows, not units, as counted by the last GetSubTotal that found any rows.
        /// </summary>
        public int totalItems;
        public decimal totalQty;

        /// <summary>
        /// Whole-number coupon discount taken from the stored Discount_amount and subtracted when
        /// the total is worked out; 0 when no coupon is stored.
        /// </summary>
        public int disamount;
        public decimal existPriceInCoupon;
        public decimal PriceForDisCoupon;

        public int cusmoter_id, group_id;
        public string email, region_code, region;
        public int region_id;
        public string postcode = "4000", country_id, street, phone, city, firstname, lastname, store_id;
        public int address_id;
        public int itemid;
        public string Coupon_Code = "";
        public string CartPrice, CartName, CartSku, CartItemId, CartQty, salesname = "";
        public int ruleid, couponid;
        public DateTime? coupon_expiration;
        public bool Is_active;
        public int Discount_amount;
        /// <summary>
        /// base_tax_amount holds the VAT rate as a fraction, e.g. a fetched rate of "15" becomes
        /// 0.15. It stays 0 until GetTaxOfProduct finds a rate.
        /// </summary>
        public decimal price_incl_tax, base_tax_amount;

  public string ACCconType = "", ACCoperator = "", ACCattribute = "", ACCvalue = "", action_attribute_Value = "", action_attribute_Qty = "";

        public CartPage()
        {
            InitializeComponent();
            // The XAML's DataTemplate is empty: each cart row is built by LoadCartItemTemplate.
            CateogryList.ItemTemplate = new DataTemplate(LoadCartItemTemplate);

            // The coupon entry takes 60 percent of App.screenWidth, leaving the rest of the row
            // for the apply and remove buttons.
            CouponCode.WidthRequest = App.screenWidth * 60 / 100;
        }

        /// <summary>
        /// Runs every time the page is shown, so the list, tax rate, minimum order and totals are
        /// refreshed after returning from other pages.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            Preferences.Set("PageType", "1");
            Preferences.Set("PageFrom", "child");
            // GetJSON is async void and not awaited, so the list loads alongside the tax fetch
            // below.
            GetJSON();
            
            // Awaited before GetSubTotal so base_tax_amount already holds the fetched rate when
            // VAT is worked out. A failed fetch (no network) is only logged.
            try
            {
                await GetTaxOfProduct();
            }
            catch (Exception x)
            {
                Console.WriteLine("---------- Cart Error: --------" + x.Message.ToString());
            }

            // Neither call is awaited. GetMinimumOrder and GetSubTotal run concurrently, and the
            // stored MinimumOrder may not be set yet when this method goes on.
            GetMinimumOrder();
            GetSubTotal();

            var screenHeight = App.screenHeight;

            var itemList = await _cartDatabase.GetItemsAsync();
            int remain;
            remain = (itemList.Count == 1 ? 100 : (itemList.Count == 3 ? 70 : 50));
            Console.Write("Cart list " + remain.ToString());
            // A coupon stored on an earlier visit is shown again with the apply button swapped for
            // remove. Only the part before the first underscore is shown, so a stored
            // "SAVEAPP_MOB" appears as "SAVEAPP". The entry is locked so the code can't be edited
            // while it is applied.
            if(Application.Current.Properties.ContainsKey("CouponCode"))
            {
                CouponCode.Text = Application.Current.Properties["CouponCode"].ToString().Split('_')[0];
                CouponCode.IsEnabled = false;
                btnCoupons.IsVisible = false;
                btnCouponsRemove.IsVisible = true;
            }
        }
        /// <summary>
        /// Adds up Quantity over all cart rows into qty and shows that sum as a badge on the second
        /// toolbar item (index 1), red with white text. With an empty cart the badge is left as it
        /// was.
        /// </summary>
        private async void GetTotalCart()
        {
            var itemList = await _cartDatabase.GetItemsAsync();
            if (itemList.Count > 0)
            {
                qty = 0;
                foreach (var item in itemList)
                {
                    qty = qty + item.Quantity;
                }
                if (!string.IsNullOrEmpty(qty.ToString()))
                {
                    DependencyService.Get<IToolbarItemBadgeService>().
                        SetBadge(this, ToolbarItems.ElementAt(1), $"{qty}", Color.Red, Color.White);
                }
            }
        }

        void CateogryList_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
        }

        /// <summary>
        /// Lowers the quantity of the row whose SKU is the button's CommandParameter by the
        /// product's MinSaleQty, reprices it, and saves or deletes the row, then reloads the list
        /// and totals. Any failure shows a short alert with the exception message.
        /// </summary>
        private async void Minusbtn_Clicked(object sender, EventArgs e)
        {
            try{
                var button = (ImageButton)sender;
                var skustr = button.CommandParameter.ToString();

                // Product data is fetched fresh so the price, tiers and MinSaleQty follow the
                // server, not the values saved in the cart row.
                var uacc = await _apiCategory.GetItemBySkuAsync(skustr);
                // While a special price is active it is the product's price below.
                if (!string.IsNullOrEmpty(uacc.HasSpecialPrice)) uacc.price = Convert.ToDecimal(uacc.specialPrice);

                string t_qty = "", t_value = "";

                // Only the last entry in tier_prices is kept in t_qty and t_value; the price below
                // takes the tier with the highest quantity the new quantity reaches.
                if (uacc.tier_prices.Count > 0)
                {
                    for (int j = 0; j < uacc.tier_prices.Count; j++)
                    {
                        t_qty = (uacc.tier_prices[j].qty.ToString() != "") ? uacc.tier_prices[j].qty.ToString() : "";
                        t_value = (uacc.tier_prices[j].value.ToString() != "") ? uacc.tier_prices[j].value.ToString() : "";
                        if(uacc.tier_prices[j].extension_attributes.percentage_value.ToString() != "")
                        {
                            uacc.tier_prices[j].extension_attributes.percentage_value.ToString();
                        }
                        if(uacc.tier_prices[j].extension_attributes.website_id.ToString() != "")
                        {
                            uacc.tier_prices[j].extension_attributes.website_id.ToString();
                        }
                    }
                }

                // Joins the product's category ids into one string, e.g. links to 3 and 7 build
                // "3, 7, ", and the trim below removes the trailing ", " to give "3, 7".
                string cat_id = "";
                if (uacc.extension_attributes.CategoryLinks.Count > 0)
                {
                    for (int c = 0; c < uacc.extension_attributes.CategoryLinks.Count; c++)
                    {
                        cat_id += uacc.extension_attributes.CategoryLinks[c].CategoryId.ToString() + ", ";
                    }
                }
                if (cat_id.Length > 0)
                {
                    cat_id = cat_id.Remove(cat_id.Length - 2);
                }


                // If no row matches the SKU nothing is saved, but the list and totals are still
                // refreshed below.
                var items = await _cartDatabase.GetItemsSkuAsync(skustr);
                if (items.Count > 0)
                {

                    // A missing tier means tierQty is 0, which later selects the regular price instead
                    // of the tier price.
                    var tierQty = ((t_qty != "") ? Convert.ToDecimal(t_qty) : 0);
                    var tierValue = ((t_value != "") ? Convert.ToDecimal(t_value) : 0);
                    // If several rows share the SKU, the last one's values are the ones kept.
                    foreach (var item in items)
                    {
                        newid = item.CartID;
                        itemid = Convert.ToInt32(uacc.id);
                        pname = item.Name;
                        sku = item.Sku;
                        qty = item.Quantity;
                        price = item.Price;
                        imgurl = item.Imageurl;
                        netprice = item.netPrice;
                    }
                    if (qty > 1)
                    {
                        // Example: quantity 5 and MinSaleQty 1 give newQty 4. With tiers at 3 for
                        // 90 and 5 for 80, only the 3-tier is reached, so the price is 90 and
                        // netPrice is 360.
                        var newQty = qty - Convert.ToDecimal(uacc.extension_attributes.stock_item.MinSaleQty);

                        if (tierQty != 0)
                        {
                            if (uacc.tier_prices.Any(t => newQty >= t.qty))
                            {
                                // Of the tiers whose qty the new quantity reaches, the one with
                                // the largest qty sets the price.
                                price = uacc.tier_prices.Where(t => newQty >= t.qty).OrderBy(t => t.qty).Last().value;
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


                        var netprice = (price * newQty);
                        // Reusing CartID makes SaveItemAsync replace the existing row instead of
                        // adding a new one; a quantity below MinSaleQty deletes it.
                        Cart cart = new Cart()
                        {
                            CartID = newid,
                            Item_ID = uacc.id.ToString(),
                            Name = pname,
                            Sku = sku,
                            CategoryIds = cat_id,
                            Price = Convert.ToDecimal(price),
                            netPrice = netprice,
                            Quantity = newQty,
                            Imageurl = imgurl,
                            IsTaxClass = ((uacc.taxclassid != "0") || uacc.taxclassid != "") ? uacc.taxclassid.ToString() : "0",
                            Done = false
                        };
                        if (newQty >= Convert.ToDecimal(uacc.extension_attributes.stock_item.MinSaleQty))
                            await _cartDatabase.SaveItemAsync(cart);
                        else
                            await _cartDatabase.DeleteItemAsync(cart);
                    }
                    else
                    {
                        // For a quantity of 1 or less, a tier the current quantity already reaches
                        // sets the price and leaves qty unchanged. Otherwise qty drops by
                        // MinSaleQty, e.g. 1 - 1 = 0, and the check below deletes the row.
                        if (tierQty != 0)
                        {
                            if (uacc.tier_prices.Any(t => qty >= t.qty))
                            {
                                price = uacc.tier_prices.Where(t => qty >= t.qty).OrderBy(t => t.qty).Last().value;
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

                        var netprice = (price * qty);
                        Cart cart = new Cart()
                        {
                            CartID = newid,
                            Item_ID = uacc.id.ToString(),
                            Name = pname,
                            Sku = sku,
                            CategoryIds = cat_id,
                            Price = Convert.ToDecimal(price),
                            Quantity = qty,
                            netPrice = netprice,
                            Imageurl = imgurl,
                            IsTaxClass = ((uacc.taxclassid != "0") || uacc.taxclassid != "") ? uacc.taxclassid.ToString() : "0",
                            Done = false
                        };

                        // The comparison is made in double; the row stays only while qty is at
                        // least MinSaleQty.
                        if(Convert.ToDouble(qty) >= Convert.ToDouble(uacc.extension_attributes.stock_item.MinSaleQty))
                        {
                            await _cartDatabase.SaveItemAsync(cart);
                        }
                        else
                        {
                            await _cartDatabase.DeleteItemAsync(cart);
                        }
                    }
                }

                // Both are async void and not awaited, so the handler returns before the list and
                // totals are redrawn.
                GetJSON();
                GetSubTotal();
                

            }
            catch(Exception x){
                DependencyService.Get<IMessage>().ShortAlert("Something wrong happened. " + x.Message.ToString());
            }
        }

        /// <summary>
        /// Raises the quantity of the row with the button's SKU by MinSaleQty, up to the stock's
        /// MaxSaleQty. If the SKU is not in the cart yet, a new row with quantity 1 is added
        /// instead. Failures are only written to the console.
        /// </summary>
        private async void Plusbtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                var button = (ImageButton)sender;
                var skustr = button.CommandParameter.ToString();

                var uacc = await _apiCategory.GetItemBySkuAsync(skustr);
                // While a special price is active it is the product's price below.
                if (!string.IsNullOrEmpty(uacc.HasSpecialPrice)) uacc.price = Convert.ToDecimal(uacc.specialPrice);

                string t_qty = "", t_value = "";

                if (uacc.tier_prices.Count > 0)
                {
                    for (int j = 0; j < uacc.tier_prices.Count; j++)
                    {
                        t_qty = (uacc.tier_prices[j].qty.ToString() != "") ? uacc.tier_prices[j].qty.ToString() : "";
                        t_value = (uacc.tier_prices[j].value.ToString() != "") ? uacc.tier_prices[j].value.ToString() : "";
                        if (uacc.tier_prices[j].extension_attributes.percentage_value.ToString() != "")
                        {
                            uacc.tier_prices[j].extension_attributes.percentage_value.ToString();
                        }
                        if (uacc.tier_prices[j].extension_attributes.website_id.ToString() != "")
                        {
                            uacc.tier_prices[j].extension_attributes.website_id.ToString();
                        }
                    }
                }

                string cat_id = "";
                if (uacc.extension_attributes.CategoryLinks.Count > 0)
                {
                    for (int c = 0; c < uacc.extension_attributes.CategoryLinks.Count; c++)
                    {
                        cat_id += uacc.extension_attributes.CategoryLinks[c].CategoryId.ToString()  + ", ";
                    }
                }
                if (cat_id.Length > 0)
                {
                    cat_id = cat_id.Remove(cat_id.Length - 2);
                }

                // Stock is fetched in a separate call; its MaxSaleQty caps how far the plus button
                // can go.
                var stockStatus = await _apiCategory.GetItemStockAsync(skustr);
                double maxqty = stockStatus.MaxSaleQty;

                var items = await _cartDatabase.GetItemsSkuAsync(skustr);
                if (items.Count > 0)
                {
                    foreach (var item in items)
                    {
                        newid = item.CartID;
                        qty = item.Quantity;
                        price = item.Price;
                        netprice = item.netPrice;
                    }

                    // The cap is checked against the quantity before the step is added. With qty
                    // 9, MaxSaleQty 10 and MinSaleQty 2 the check passes and the row is saved with
                    // 11.
                    if (Convert.ToDouble(qty) < maxqty)
                    {
                        var tierQty = ((t_qty != "") ? Convert.ToDecimal(t_qty) : 0);
                        var tierValue = ((t_value != "") ? Convert.ToDecimal(t_value) : 0);

                        // Example: quantity 4 and MinSaleQty 1 give newQty 5. A tier at 5 for 80
                        // then sets the price to 80 and netPrice to 400.
                        var newQty = qty + Convert.ToDecimal(uacc.extension_attributes.stock_item.MinSaleQty);

                        if (tierQty != 0)
                        {
                            if (uacc.tier_prices.Any(t => newQty >= t.qty))
                            {
                                price = uacc.tier_prices.Where(t => newQty >= t.qty).OrderBy(t => t.qty).Last().value;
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


                        var netprice = (price * newQty);
                        // Name, SKU and image come from the fetched product, not from the stored
                        // row, so they are refreshed on each increase.
                        Cart cart = new Cart()
                        {
                            CartID = newid,
                            Item_ID = uacc.id,
                            Name = uacc.name,
                            Sku = uacc.sku,
                            CategoryIds = cat_id,
                            Price = Convert.ToDecimal(price),
                            Quantity = newQty,
                            netPrice = netprice,
                            Imageurl = uacc.fullImage,
                            IsTaxClass = ((uacc.taxclassid != "0") || uacc.taxclassid != "") ? uacc.taxclassid.ToString() : "0",
                            Done = true
                        };
                        await _cartDatabase.SaveItemAsync(cart);
                    }
                    else{
                        // Shown for 2000 ms with an "Exit" action that calls SnackbarAction; the
                        // cart row is left unchanged.
                        DependencyService.Get<ISnackbar>().ShowSnackbar("The maximum you may purchase is " + maxqty.ToString() + ".",
                                                                        2000, "Exit", (obj) =>
                                                                        {
                                                                            SnackbarAction();
                                                                        }
                                                                        );
                    }
                }
                else
                { 
                    // The new row stores Quantity 1, so its netprice is the price of one.
                    var netprice = Convert.ToDecimal(uacc.price);
                    // Left without a CartID, unlike the update paths above. No tier is applied
                    // here, so the price is the special or regular price.
                    Cart cart = new Cart()
                    {
                        Item_ID = uacc.id,
                        Name = uacc.name,
                        Sku = uacc.sku,
                        CategoryIds = cat_id,
                        Price = Convert.ToDecimal(uacc.price),
                        Quantity = 1,
                        Imageurl = uacc.fullImage,
                        netPrice = netprice,
                        IsTaxClass = ((uacc.taxclassid != "0") || uacc.taxclassid != "") ? uacc.taxclassid.ToString() : "0",
                        Done = true
                    };
                    await _cartDatabase.SaveItemAsync(cart);
                }

                GetJSON();
                GetSubTotal();

            }
            catch (Exception x)
            {
                Console.WriteLine("//------------ Error ---: " + x.Message.ToString());
            }
        }

        /// <summary>
        /// Recomputes every total from the stored cart rows. It reads each row's netPrice as the
        /// line total and adds VAT to rows whose IsTaxClass is "2" at the rate in base_tax_amount.
        /// The delivery fee comes from the free-shipping and flat-rate settings, and any stored
        /// coupon discount is applied. The labels are updated and the values are stored in
        /// Application.Current.Properties. Passing reapplyCoupon as false skips starting
        /// SetDiscountByCouponCode again.
        /// </summary>
        public async void GetSubTotal(bool reapplyCoupon = true)
        {
            try {
                bool hasCart = false;

                decimal tprice = 0, taxprice = 0, tempvat=0;
                var TotalList = await _cartDatabase.GetItemsAsync();
                if (TotalList.Count > 0)
                {
                    hasCart = true;
                    totalItems = TotalList.Count;
                    foreach (var item_list in TotalList)
                    {
                        // VAT example: a taxed row with netPrice 200 at a rate of 0.15 adds 30 to
                        // taxprice; rows of other tax classes add nothing.
                        tempvat = item_list.netPrice;
                        tprice = tprice + (item_list.netPrice);
                        totalQty = totalQty + item_list.Quantity;
                        if (item_list.IsTaxClass == "2")
                            taxprice = taxprice + (tempvat * base_tax_amount);
                        else
                            taxprice = taxprice + 0;
                    }
                }
                
                // If several free-shipping entries are returned, the last one's IsEnabled and
                // minimum amount are used; the flat rate below works the same way.
                var shippingFree = await _apiCategory.GetFreeShippingAsync();
                string IsEnableShipping = "";
                int MinimumOrderAmt = 0;
                if (shippingFree.Count > 0)
                {
                    foreach (var item in shippingFree)
                    {
                        IsEnableShipping = item.IsEnabled;
                        MinimumOrderAmt = Convert.ToInt32(item.MinimumOrderAmount);
                    }
                }
                var shippingRate = await _apiCategory.GetFlatRateAsync();
                string IsEnableFlatShip = "";
                int FlatRate = 0;
                if (shippingRate.Count > 0)
                {
                    foreach (var item in shippingRate)
                    {
                        IsEnableFlatShip = item.IsEnabled;
                        
                        string FlatRateType = item.FlatRateType;
                        FlatRate = Convert.ToInt32(item.FlatRate);
                        
                        string FlatRateHandling = item.HandlingFeeType;
                        
                    }
                }
                int deliveryCharge = 0;
                if(hasCart == true)
                {
                    if (IsEnableShipping == "Yes")
                    {
                        // Example with free shipping enabled and a minimum of 500: a subtotal of
                        // 600 gives a fee of 0, and a subtotal of 400 with the flat rate enabled
                        // at 60 gives 60. With both disabled the fee is 0.
                        deliveryCharge = (tprice >= Convert.ToDecimal(MinimumOrderAmt)) ? 00 : ((IsEnableFlatShip == "Yes") ? Convert.ToInt32(FlatRate) : 00);
                    }
                    else
                    {
                        deliveryCharge = (IsEnableFlatShip == "Yes") ? Convert.ToInt32(FlatRate) : 00;
                    }
                }
                else
                {
                    deliveryCharge = 0;
                }
                // Amounts are shown with the taka sign and decimal's default formatting, so 150.50
                // stays "150.50".
                Subtotal.Text = "৳ " + tprice.ToString();
                Deliveryfee.Text = "৳ " + deliveryCharge.ToString();
                Vat.Text = "৳ " + taxprice.ToString();

                // Fee, VAT, subtotal and total are kept in the app-wide Properties dictionary, not
                // on the page, so other code can read them after this page closes.
                if (Application.Current.Properties.ContainsKey("Deliveryfee"))
                {
                    Application.Current.Properties.Remove("Deliveryfee");
                    Application.Current.Properties["Deliveryfee"] = deliveryCharge;
                }
                else
                {
                    Application.Current.Properties["Deliveryfee"] = deliveryCharge;
                }
                if (Application.Current.Properties.ContainsKey("Vat"))
                {
                    Application.Current.Properties.Remove("Vat");
                    Application.Current.Properties["Vat"] = taxprice;
                }
                else
                {
                    Application.Current.Properties["Vat"] = taxprice;
                }
                decimal DiscountPrice = 0;
                if (Application.Current.Properties.ContainsKey("CouponCode"))
                {
                    if (Application.Current.Properties.ContainsKey("Discount_amount"))
                    {
                        string CoupnCode = Application.Current.Properties["CouponCode"].ToString();
                        // The coupon is re-applied against the current basket. That call is not
                        // awaited, so disamount below may still hold the previously stored amount
                        // until it ends by refreshing the totals.
                        if (reapplyCoupon)
                            _ = SetDiscountByCouponCode(CoupnCode);
                        // The stored discount is read with Convert.ToInt32 on its string form:
                        // "30" gives 30, while a value such as "30.5" throws and ends up in the
                        // catch below.
                        disamount = Convert.ToInt32(Application.Current.Properties["Discount_amount"].ToString());
                        Discount.Text = "৳ " + disamount.ToString();
                    }

                }
                else
                {
                    if (Application.Current.Properties.ContainsKey("Discount_amount"))
                    {

                        disamount = 0;
                        Discount.Text = "৳ " + 0.ToString();
                        // With no coupon a leftover discount is not taken off: the total is the
                        // subtotal, fee and VAT, and the stale discount is then removed.
                        DiscountPrice = tprice + deliveryCharge + taxprice;
                        Application.Current.Properties.Remove("Discount_amount");
                    }
                    else
                    {
                        disamount = 0;
                        Discount.Text = "৳ " + 0.ToString();
                    }
                }
                               

                // Minimun_amount holds the subtotal before fee, VAT and discount;
                // btnPlaceOrder_Clicked checks the minimum order against it.
                if (Application.Current.Properties.ContainsKey("Minimun_amount"))
                {
                    Application.Current.Properties.Remove("Minimun_amount");
                    Application.Current.Properties["Minimun_amount"] = tprice;
                }
                else
                {
                    Application.Current.Properties["Minimun_amount"] = tprice;
                }
                // Example: a subtotal of 500, fee of 50, VAT of 25 and discount of 30 give a total
                // of 545; a discount larger than the sum gives 0. A non-zero DiscountPrice replaces
                // this sum.
                var total = (DiscountPrice != 0) ? DiscountPrice : Math.Max(0, tprice + deliveryCharge + taxprice - disamount);

                Totalfee.Text = "৳ " + total.ToString();
                BottomTotal.Text = "৳ " + total.ToString();

                if (Application.Current.Properties.ContainsKey("total_amount"))
                {
                    Application.Current.Properties.Remove("total_amount");
                    Application.Current.Properties["total_amount"] = total;
                }
                else
                {
                    Application.Current.Properties["total_amount"] = total;
                }
                // Keeps the subtotal and grand total on the page after the labels are set.
                subprice = tprice;
                netprice = total;
            } 
            catch (Exception x) { 
                // A failure here, such as a shipping fetch with no network, is only logged. Labels
                // written before it keep their new values and the rest keep their old ones.
                Console.WriteLine("---------- Cart Error: --------" + x.Message.ToString());
            }
        }

        /// <summary>
        /// Finds a customer tax class id from the tax rules, fetches that class's rate and stores
        /// it as a fraction in base_tax_amount, e.g. "15" gives 0.15. The raw rate string goes
        /// under "Rate". With no rules or an empty rate, it returns whatever base_tax_amount
        /// already held, which is 0 on first use.
        /// </summary>
        public async Task<decimal> GetTaxOfProduct()
        {
            string customer_tax_class_ids = "", code = "", rate = "";
            var tx_rule = await _apiCategory.GetTaxRulestemAsync();
            if (tx_rule.Count > 0)
            {
                foreach (var item in tx_rule)
                {
                    // Each id overwrites the previous one, so the last id of the last rule is the
                    // one looked up.
                    foreach (var item2 in item.CustomerTaxClassIds)
                    {
                        customer_tax_class_ids = item2;
                    }
                }
            }

            if (customer_tax_class_ids != "")
            {
                var tax_rt = await _apiCategory.GetTaxRatesAsync(customer_tax_class_ids);
                code = tax_rt.Code;
                rate = tax_rt.Rate;
            }

            if(rate != "")
            {
                base_tax_amount = decimal.Divide(Convert.ToDecimal(rate), 100);
                if (Application.Current.Properties.ContainsKey("Rate"))
                {
                    Application.Current.Properties.Remove("Rate");
                    Application.Current.Properties["Rate"] = rate;
                }
                else
                {
                    Application.Current.Properties["Rate"] = rate;
                }
            }
            return base_tax_amount;
        }

        /// <summary>
        /// Replacing ItemsSource with a fresh list from the database makes the list build every row
        /// again, so rows deleted or changed by the buttons show at once.
        /// </summary>
        public async void GetJSON()
        {
            var itemList = await _cartDatabase.GetItemsAsync();
            CateogryList.ItemsSource = itemList;
        }

        /// <summary>
        /// Fetches the minimum order amount and stores it under "MinimumOrder" for the place-order
        /// check. When several entries come back, the last one's amount is used.
        /// </summary>
        public async void GetMinimumOrder()
        {
            // A failed fetch (no network) is only logged and keeps any stored MinimumOrder.
            List<MinimumOrderAmt> mmOrder;
            try
            {
                mmOrder = await _apiCategory.GetMinimumOrderAsync();
            }
            catch (Exception x)
            {
                Console.WriteLine("---------- Cart Error: --------" + x.Message.ToString());
                return;
            }
            int mm_amt = 0;
            if (mmOrder.Count > 0)
            {
                foreach (var item in mmOrder)
                {
                    string IsEnabled = item.IsEnabled;
                    int OrderAmount = Convert.ToInt32(item.MinimumOrderAmount);
                    mm_amt = OrderAmount;
                }
            }
            // A minimum of 0, or an empty reply, leaves any previously stored MinimumOrder in
            // place.
            if(mm_amt != 0)
            {
                if (Application.Current.Properties.ContainsKey("MinimumOrder"))
                {
                    Application.Current.Properties.Remove("MinimumOrder");
                    Application.Current.Properties["MinimumOrder"] = mm_amt;
                }
                else
                {
                    Application.Current.Properties["MinimumOrder"] = mm_amt;
                }
            }
            
        }

    /// <summary>
    /// Checks the basket before checkout. The button is disabled and reads "Loading" during the
    /// check and is restored on every path, including failures.
    /// </summary>
    async void btnPlaceOrder_Clicked(object sender, EventArgs e)
    {
        try
        {
            btnPlaceOrder.IsEnabled = false;
            btnPlaceOrder.Text = "Loading";
            
            decimal minimum_order = 0;
            int OrderAmount = 0;
            if (Application.Current.Properties.ContainsKey("MinimumOrder"))
            {
                // If no minimum was ever stored, OrderAmount stays 0 and any non-zero subtotal
                // passes the check below.
                OrderAmount = Convert.ToInt32(Application.Current.Properties["MinimumOrder"].ToString());
            }
            var TotalList = await _cartDatabase.GetItemsAsync();

            if(TotalList.Count > 0){
            
                if (Application.Current.Properties.ContainsKey("Minimun_amount"))
                {
                    minimum_order = Convert.ToDecimal(Application.Current.Properties["Minimun_amount"].ToString());
                }
                // A stored subtotal of 0, or none at all, with rows present, restores the button
                // without navigating or alerting.
                if(minimum_order != 0)
                {
                    // Example: with MinimumOrder 500, a subtotal of 450 shows "more than TK.500",
                    // while exactly 500 proceeds because the test is >=. The subtotal excludes
                    // fee, VAT and discount.
                    if (minimum_order >= Convert.ToDecimal(OrderAmount))
                    {
                        btnPlaceOrder.IsEnabled = true;
                        btnPlaceOrder.Text = "Place Order";
                        // ConfirmOrderPage opens modally inside its own NavigationPage, so it gets
                        // a navigation bar of its own.
                        await Navigation.PushModalAsync(new NavigationPage(new ConfirmOrderPage()));
                    }
                    else
                    {
                        btnPlaceOrder.IsEnabled = true;
                        btnPlaceOrder.Text = "Place Order";
                        await DisplayAlert("Alert", "You have to order more than TK." + OrderAmount + " to proceed checkout.", "OK");
                    }
                }
                else
                {
                    btnPlaceOrder.IsEnabled = true;
                    btnPlaceOrder.Text = "Place Order";
                }
            }
            else{
                btnPlaceOrder.IsEnabled = true;
                btnPlaceOrder.Text = "Place Order";
                await DisplayAlert("Alert", "Please add some item in your basket.", "OK");
            }
            
        }catch(Exception x){
            btnPlaceOrder.IsEnabled = true;
            btnPlaceOrder.Text = "Place Order";
            Console.WriteLine("//------------ Error ---: " + x.Message.ToString());
        }
    }   

    /// <summary>
    /// Applies the typed coupon code. It locks the entry and apply button and shows the spinner,
    /// then passes the code, with a suffix for codes ending in "app", to SetDiscountByCouponCode.
    /// </summary>
    async void btnCoupons_Clicked(object sender, EventArgs e)
    {
            try{

                    if (!string.IsNullOrEmpty(CouponCode.Text))
                    {

                        btnCoupons.IsEnabled = false;
                    btnCoupons.IsVisible = false;
                    CouponCode.IsEnabled = false;
                        activityin.IsEnabled = true;
                        activityin.IsVisible = true;
                        activityin.IsRunning = true;

                        var CpCode = CouponCode.Text;

                        var CouponCd = CouponCode.Text;
                        string InputText = CouponCd;
                        // Example: "SAVEAPP" ends in "APP", which lowercases to "app", so
                        // "SAVEAPP_MOB" is sent. A code of three characters or fewer is compared
                        // whole, so "app" becomes "app_MOB". OnAppearing later shows the part
                        // before the underscore.
                        string getLast3Char = InputText.Length > 3 ? InputText.Substring(InputText.Length - 3, 3) : InputText;
                        if (getLast3Char.ToLower() == "app")
                        {
                            CouponCd = CouponCd + "_MOB";
                        }
                        
                        // Awaited, so a failure anywhere in it (no network) reaches the catch
                        // below, which clears the stored coupon and unlocks the input.
                        await SetDiscountByCouponCode(CouponCd);
                    }
                    else{

                        // An empty entry is not sent; the controls are restored and an alert is
                        // shown.
                        btnCoupons.IsEnabled = true;
                        btnCoupons.IsVisible = true;
                        CouponCode.IsEnabled = true;
                        activityin.IsEnabled = false;
                        activityin.IsVisible = false;
                        activityin.IsRunning = false;
                        await DisplayAlert("Alert", "Coupon code not found.", "OK");

                    }
                    
            }
            catch(Exception x){
            // Clears any stored coupon and discount so GetSubTotal stops applying them. The
            // Discount label is reset only when a stored discount was removed.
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

                Console.WriteLine("//----- Coupons Error: " + x.Message.ToString());

            }
    }
}

}
