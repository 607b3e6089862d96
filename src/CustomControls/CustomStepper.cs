/*
 * A horizontal quantity stepper for one product, found by its sku, that keeps the local cart in
 * step with each button press. Each press first reads the product from the API and the sku's cart
 * quantity through GetDefaultValue. It then moves Stepper and Text by the product's MinSaleQty,
 * within _Minimum and _Maxmum. After a stock check and a MaxSaleQty check, the plus handler adds a
 * cart row or raises the existing one and refreshes the toolbar badge. The minus handler lowers
 * the row or deletes it. Both pick the unit price from the tier prices and set the row's netPrice
 * to unit price times quantity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CalmeTo.Data;
using CalmeTo.Models;
using CalmeTo.Services;
using CalmeTo.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class CustomStepper : StackLayout
    {
        /// <summary>
        /// Working copies of the sku's cart row. The click handlers fill them from the last row
        /// GetItemsSkuAsync returns and then build the saved or deleted row from them. The plus
        /// handler refreshes only newid, qty, price and netprice, and only the minus handler sets
        /// itemid.
        /// </summary>
        public string pname;
        public string imgurl;
        public decimal price;
        public decimal netprice;
        public string skustring;
        public decimal qty;
        public int newid;
        public int itemid;
        public string catsid;

        ImageButton PlusBtn;
        ImageButton MinusBtn;
        Label label;
        Label labelsku;
        /// <summary>
        /// Stepperlabel is bound to Stepper but never added to Children, so only label shows the
        /// count on screen.
        /// </summary>
        Label Stepperlabel;

        /// <summary>
        /// Text is the count shown by the visible label. Each step writes it from Stepper's value,
        /// and both handlers read it back to decide whether the cart row stays. It starts as "0"
        /// and binds two-way by default.
        /// </summary>
        public static readonly BindableProperty TextProperty =
                                             BindableProperty.Create("Text", typeof(string), typeof(CustomStepper), "0", BindingMode.TwoWay);

        /// <summary>
        /// Stepper is the working quantity: each press resets it to the cart's stored quantity and
        /// then moves it by MinSaleQty.
        /// </summary>
        public static readonly BindableProperty StepperProperty =
                                             BindableProperty.Create("Stepper", typeof(double), typeof(CustomStepper), default(double), BindingMode.TwoWay);

        /// <summary>
        /// The sku that both handlers and GetDefaultValue use to reach the API and the cart; the
        /// getter calls ToString on the stored value.
        /// </summary>
        public static readonly BindableProperty skuProperty =
                                             BindableProperty.Create("sku", typeof(string), typeof(CustomStepper), string.Empty, BindingMode.TwoWay);

        /// <summary>
        /// _Minimum and _Maxmum decide whether a press may move Stepper: minus steps only above
        /// _Minimum and plus only below _Maxmum. Both default to 0, so with _Maxmum left at 0 and a
        /// non-negative cart quantity, plus leaves Stepper as it is.
        /// </summary>
        public static readonly BindableProperty _MinimumProperty =
                                             BindableProperty.Create("_Minimum", typeof(int), typeof(CustomStepper), default(int), BindingMode.TwoWay);

        public static readonly BindableProperty _MaxmumProperty =
                                             BindableProperty.Create("_Maxmum", typeof(int), typeof(CustomStepper), default(int), BindingMode.TwoWay);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public double Stepper
        {
            get { return (double)GetValue(StepperProperty); }
            set { SetValue(StepperProperty, value); }
        }

        public string sku
        {
            get { return (GetValue(skuProperty)).ToString(); }
            set { SetValue(skuProperty, value); }
        }

        public int _Minimum
        {
            get { return (int)GetValue(_MinimumProperty); }
            set { SetValue(_MinimumProperty, value); }
        }

        public int _Maxmum
        {
            get { return (int)GetValue(_MaxmumProperty); }
            set { SetValue(_MaxmumProperty, value); }
        }

        /// <summary>
        /// Each control creates its own API client and cart database instance, and all of its
        /// handlers reach the cart through _cartDatabase.
        /// </summary>
        readonly DataServiceAPI _apiCategory = new DataServiceAPI();

        readonly CartDatabase _cartDatabase = new CartDatabase();

        /// <summary>
        /// Builds the children in the order hidden sku label, minus button, count label, plus
        /// button. The minus button and count label stay hidden until a plus press gets through.
        /// CommandParameter takes _Maxmum's value at this point, before any binding can set it.
        /// </summary>
        public CustomStepper()
        {

            PlusBtn = new ImageButton { Source = "plus.png", WidthRequest = 30, HeightRequest = 30, BackgroundColor = Color.Transparent, Padding = 0, CommandParameter = _Maxmum };
            MinusBtn = new ImageButton { Source = "minus.png", WidthRequest = 30, HeightRequest = 30, BackgroundColor = Color.Transparent, Padding = 0, IsVisible = false };

            Orientation = StackOrientation.Horizontal;
            PlusBtn.Clicked += PlusBtn_Clicked;
            MinusBtn.Clicked += MinusBtn_Clicked;
            Stepperlabel = new Label { FontSize = 15, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, WidthRequest = 20, IsVisible = false };
            // The labels bind to this control's own properties, so setting Stepper, Text or sku in
            // code updates them.
            Stepperlabel.SetBinding(Label.TextProperty, new Binding("Stepper", BindingMode.TwoWay, null, null, null, source: this));

            label = new Label { FontSize = 15, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, WidthRequest = 30, IsVisible = false };
            label.SetBinding(Label.TextProperty, new Binding("Text", BindingMode.TwoWay, null, null, null, source: this));

            labelsku = new Label { FontSize = 15, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, WidthRequest = 20, IsVisible = false };
            labelsku.SetBinding(Label.TextProperty, new Binding("sku", BindingMode.TwoWay, null, null, null, source: this));

            Children.Add(labelsku);
            Children.Add(MinusBtn);
            Children.Add(label);
            Children.Add(PlusBtn);
        }

        /// <summary>
        /// Lowers the sku's cart row by one sale step, or removes the row once the count reaches 0.
        /// Any exception in the press, such as a failed API or database call, is caught and written
        /// to the console, so the user sees no message for it.
        /// </summary>
        async void MinusBtn_Clicked(object sender, EventArgs e)
        {
            try
            {

                string skustr = sku;

                ProductCart productCart = await _apiCategory.GetItemBySkuAsync(skustr);
                // While a special price is active it is the product's price below.
                if (!string.IsNullOrEmpty(productCart.HasSpecialPrice)) productCart.price = Convert.ToDecimal(productCart.specialPrice);

                string t_qty = "";
                string t_value = "";

                // Each pass overwrites t_qty and t_value, so they hold the last tier; the price
                // below takes the tier with the highest quantity the new quantity reaches.
                // Percentage and website id are read but not used.
                if (productCart.tier_prices.Count > 0)
                {
                    for (int p = 0; p < productCart.tier_prices.Count; p++)
                    {
                        t_qty = productCart.tier_prices[p].qty.ToString() != "" ? productCart.tier_prices[p].qty.ToString() : "";
                        t_value = productCart.tier_prices[p].value.ToString() != "" ? productCart.tier_prices[p].value.ToString() : "";

                        var getPercentage = productCart.tier_prices[p].extension_attributes.percentage_value.ToString() != "" ? productCart.tier_prices[p].extension_attributes.percentage_value.ToString() : "";
                        var getWebsiteId = productCart.tier_prices[p].extension_attributes.website_id.ToString() != "" ? productCart.tier_prices[p].extension_attributes.website_id.ToString() : "";
                    }
                }

                // The stepper starts from the cart's stored quantity for the sku, as the plus does.
                Stepper = Convert.ToDouble(await GetDefaultValue());
                // At or below _Minimum neither Stepper nor Text changes, so the test below sees
                // the Text left by the last press.
                if (Stepper > _Minimum)
                {
                    // The step size is MinSaleQty, not one. For example, with MinSaleQty 2, a
                    // stepper at 6 becomes 4; one that would end below MinSaleQty (3 or 2) becomes
                    // 0, so the line is deleted below.
                    Stepper -= productCart.extension_attributes.stock_item.MinSaleQty;
                    if (Stepper < productCart.extension_attributes.stock_item.MinSaleQty) Stepper = 0;
                    var textstr = System.Convert.ToDouble(Stepper);
                    Text = System.Convert.ToString(textstr);
                }

                // Convert.ToInt32 parses Text, so a fractional count such as "2.5" throws a
                // FormatException and ends the press in the outer catch.
                if (System.Convert.ToInt32(Text) > 0)
                {
                    try
                    {
                        // tier_qty is the last tier's quantity and below only gates the tier
                        // lookup; tier_value is not read again. With no tiers both are 0 and the
                        // product price is used.
                        decimal tier_qty = t_qty != "" ? System.Convert.ToDecimal(t_qty) : 0;
                        decimal tier_value = t_value != "" ? System.Convert.ToDecimal(t_value) : 0;

                        List<Cart> dataqry = await _cartDatabase.GetItemsSkuAsync(skustr);

                        if (dataqry.Count > 0)
                        {


                            // With several rows for the sku, the fields end up holding the last
                            // one.
                            foreach (var items in dataqry)
                            {
                                this.newid = items.CartID;
                                this.itemid = System.Convert.ToInt32(productCart.id);
                                this.pname = items.Name;
                                this.sku = items.Sku;
                                this.qty = items.Quantity;
                                this.price = items.Price;
                                this.imgurl = items.Imageurl;
                                this.netprice = items.netPrice;
                                this.catsid = items.CategoryIds;
                            }

                            // Rows above quantity 1 are lowered by MinSaleQty and priced for the
                            // new quantity. For example, take quantity 5, MinSaleQty 2 and tiers
                            // at 3 for 9.00 and 10 for 8.00. Then nqty is 3, only the tier at 3
                            // applies, and the row is saved at price 9.00 with netPrice 27.00.
                            if (qty > 1)
                            {

                                decimal nqty = qty - Convert.ToDecimal(productCart.extension_attributes.stock_item.MinSaleQty);

                                if (tier_qty != 0)
                                {
                                    if (productCart.tier_prices.Any(t => nqty >= t.qty))
                                    {
                                        this.price = productCart.tier_prices.Where(t => nqty >= t.qty).OrderBy(t => t.qty).Last().value;
                                    }
                                    else
                                    {
                                        this.price = Convert.ToDecimal(productCart.price);
                                    }
                                }
                                else
                                {
                                    this.price = Convert.ToDecimal(productCart.price);
                                }

                                decimal nFinalPrice = this.price * nqty;

                                Cart objcart = new Cart
                                {
                                    CartID = this.newid,
                                    Item_ID = productCart.id.ToString(),
                                    Name = this.pname,
                                    Sku = this.sku,
                                    Price = System.Convert.ToDecimal(price),
                                    Quantity = nqty,
                                    Imageurl = this.imgurl,
                                    netPrice = nFinalPrice,
                                    IsTaxClass = (productCart.taxclassid != "0" && productCart.taxclassid != "") ? productCart.taxclassid.ToString() : "0",
                                    Done = false,
                                    CategoryIds = catsid,
                                };

                                await _cartDatabase.SaveItemAsync(objcart);

                            }
                            else
                            {

                                // For a quantity of 1 or less, a matching tier sets the price but
                                // leaves qty unchanged; only without a match is qty lowered by
                                // MinSaleQty. The row is kept if qty still reaches MinSaleQty and
                                // deleted otherwise. For example, with qty 1, MinSaleQty 1 and no
                                // tiers, qty becomes 0 and the row is deleted.
                                if (tier_qty != 0)
                                {
                                    if (productCart.tier_prices.Any(t => qty >= t.qty))
                                    {
                                        this.price = productCart.tier_prices.Where(t => qty >= t.qty).OrderBy(t => t.qty).Last().value;
                                    }
                                    else
                                    {
                                        this.price = Convert.ToDecimal(productCart.price);
                                        qty = qty - Convert.ToDecimal(productCart.extension_attributes.stock_item.MinSaleQty);
                                    }
                                }
                                else
                                {
                                    this.price = Convert.ToDecimal(productCart.price);
                                    qty = qty - Convert.ToDecimal(productCart.extension_attributes.stock_item.MinSaleQty);
                                }

                                decimal nFinalPrice = Convert.ToDecimal(this.price) * qty;

                                var objcart = new Cart
                                {
                                    CartID = this.newid,
                                    Item_ID = productCart.id.ToString(),
                                    Name = this.pname,
                                    Sku = this.sku,
                                    Price = Convert.ToDecimal(price),
                                    Quantity = qty,
                                    Imageurl = this.imgurl,
                                    netPrice = nFinalPrice,
                                    IsTaxClass = (productCart.taxclassid != "0" && productCart.taxclassid != "") ? productCart.taxclassid.ToString() : "0",
                                    Done = false,
                                    CategoryIds = catsid,

                                };

                                if (System.Convert.ToDouble(qty) >= System.Convert.ToDouble(productCart.extension_attributes.stock_item.MinSaleQty))
                                {
                                    await _cartDatabase.SaveItemAsync(objcart);
                                }
                                else
                                {
                                    await _cartDatabase.DeleteItemAsync(objcart);
                                }
                            }
                            // Both platforms show the same short snackbar text, whether the row
                            // was lowered or removed.
                            if (Device.RuntimePlatform == "Android")
                            {
                                DependencyService.Get<ISnackbar>().ShowSnackbarShort("Item deleted successfully.");
                            }
                            else
                            {
                                DependencyService.Get<ISnackbar>().ShowSnackbarShort("Item deleted successfully.");
                            }
                        }
                        else
                        {
                            // No cart row exists for the sku, so only this snackbar appears and
                            // the cart is left unchanged.
                            DependencyService.Get<ISnackbar>().ShowSnackbarShort("This item has not you shopping bag.");
                        }
                    }
                    catch (Exception excart)
                    {
                        Console.WriteLine("//------------ Cart delete Error: ---: " + excart.Message.ToString());
                    }
                }
                else
                {
                    // A count of 0 or less hides the minus button and count label. It then deletes
                    // a row built from the last stored row, with netPrice recomputed as the stored
                    // price times the stored quantity. The delete message appears only when a row
                    // was found.
                    MinusBtn.IsVisible = false;
                    label.IsVisible = false;
                    List<Cart> dataqry = await _cartDatabase.GetItemsSkuAsync(skustr);
                    if (dataqry.Count > 0)
                    {
                        foreach (var items in dataqry)
                        {
                            this.newid = items.CartID;
                            this.itemid = System.Convert.ToInt32(productCart.id);
                            this.pname = items.Name;
                            this.sku = items.Sku;
                            this.qty = items.Quantity;
                            this.price = items.Price;
                            this.imgurl = items.Imageurl;
                            this.netprice = items.netPrice;
                            this.catsid = items.CategoryIds;
                        }
                        decimal nFinalPrice = this.price * this.qty;

                        Cart objcart = new Cart
                        {
                            CartID = this.newid,
                            Item_ID = productCart.id.ToString(),
                            Name = this.pname,
                            Sku = this.sku,
                            Price = Convert.ToDecimal(price),
                            Quantity = qty,
                            Imageurl = this.imgurl,
                            netPrice = nFinalPrice,
                            IsTaxClass = (productCart.taxclassid != "0" && productCart.taxclassid != "") ? productCart.taxclassid.ToString() : "0",
                            Done = false,
                            CategoryIds = catsid,
                        };

                        await _cartDatabase.DeleteItemAsync(objcart);
                        if (Device.RuntimePlatform == "Android")
                        {
                            DependencyService.Get<ISnackbar>().ShowSnackbarShort("Item deleted successfully.");
                        }
                        else
                        {
                            DependencyService.Get<ISnackbar>().ShowSnackbarShort("Item deleted successfully.");
                        }
                    }

                }
            }
            catch (Exception exminus)
            {
                Console.WriteLine("//------------ Cart Minus Error: ---: " + exminus.Message.ToString());
            }
        }

        /// <summary>
        /// Opens the cart page on this control's Navigation; the Android snackbars in the plus
        /// handler use it as their Cart action.
        /// </summary>
        private async void SnackbarAction()
        {
            await Navigation.PushAsync(new CartPage());
        }

        /// <summary>
        /// Adds one sale step of the sku to the cart, but only when CommonFunctions.GetItemsStock
        /// returns true for the sku; otherwise it shows an out-of-stock alert. Exceptions in the
        /// press are caught and written to the console.
        /// </summary>
        async void PlusBtn_Clicked(object sender, EventArgs e)
        {
            try
            {
                string skustr = sku;

                if (CommonFunctions.GetItemsStock(skustr))
                {

                    ProductCart productCart = await _apiCategory.GetItemBySkuAsync(skustr);
                    // While a special price is active it is the product's price below.
                    if (!string.IsNullOrEmpty(productCart.HasSpecialPrice)) productCart.price = Convert.ToDecimal(productCart.specialPrice);

                    string t_qty = "";
                    string t_value = "";

                    if (productCart.tier_prices.Count > 0)
                    {
                        for (int p = 0; p < productCart.tier_prices.Count; p++)
                        {
                            t_qty = productCart.tier_prices[p].qty.ToString() != "" ? productCart.tier_prices[p].qty.ToString() : "";
                            t_value = productCart.tier_prices[p].value.ToString() != "" ? productCart.tier_prices[p].value.ToString() : "";

                            var getPercentage = productCart.tier_prices[p].extension_attributes.percentage_value.ToString() != "" ? productCart.tier_prices[p].extension_attributes.percentage_value.ToString() : "";
                            var getWebsiteId = productCart.tier_prices[p].extension_attributes.website_id.ToString() != "" ? productCart.tier_prices[p].extension_attributes.website_id.ToString() : "";
                        }
                    }

                    // Joins the product's category ids with ", " and trims the trailing separator:
                    // links 4 and 7 give "4, 7, " and then "4, 7". With no links cat_id stays
                    // empty.
                    string cat_id = "";
                    if (productCart.extension_attributes.CategoryLinks.Count > 0)
                    {
                        for (int cats = 0; cats < productCart.extension_attributes.CategoryLinks.Count; cats++)
                        {
                            cat_id += productCart.extension_attributes.CategoryLinks[cats].CategoryId.ToString() + ", ";
                        }
                    }

                    if (cat_id.Length > 0)
                    {
                        cat_id = cat_id.Remove(cat_id.Length - 2);
                    }

                    // The stepper starts from the cart's stored quantity for the sku, which may have
                    // changed on another page; the label is hidden until the plus button is used.
                    double cartqty = Convert.ToDouble(await GetDefaultValue());
                    Stepper = cartqty;
                    if (Stepper < _Maxmum)
                    {
                        Stepper += productCart.extension_attributes.stock_item.MinSaleQty;
                        var textstr = System.Convert.ToDouble(Stepper);
                        Text = System.Convert.ToString(textstr);
                    }

                    // Convert.ToDecimal parses Text; a count of 0 or less ends the press with no
                    // cart change.
                    if (Convert.ToDecimal(Text) > 0)
                    {

                        // stockqty comes from a second API call and supplies MaxSaleQty. For
                        // example, with 4 in the cart, MinSaleQty 2 and MaxSaleQty 6, the check 4
                        // + 2 = 6 passes; with 5 in the cart it fails.
                        var stockqty = (await _apiCategory.GetItemStockAsync(skustr));

                        // The quantity the cart would hold (its row's quantity plus one sale step)
                        // is compared with MaxSaleQty; going over the limit shows the snackbar and
                        // steps Stepper and Text back.
                        if (cartqty + productCart.extension_attributes.stock_item.MinSaleQty <= stockqty.MaxSaleQty)
                        {
                            // The count controls become visible only after a plus press passes the
                            // limit check.
                            MinusBtn.IsVisible = true;
                            label.IsVisible = true;
                            try
                            {
                                List<Cart> dataqry = await _cartDatabase.GetItemsSkuAsync(skustr);

                                if (dataqry.Count > 0)
                                {

                                    foreach (var items in dataqry)
                                    {
                                        this.newid = items.CartID;
                                        this.qty = Convert.ToDecimal(items.Quantity);
                                        this.price = items.Price;
                                        this.netprice = Convert.ToDecimal(items.netPrice);
                                    }

                                    // As in the minus handler, tier_qty only gates the tier lookup
                                    // and tier_value is not read again.
                                    decimal tier_qty = t_qty != "" ? System.Convert.ToDecimal(t_qty) : 0;
                                    decimal tier_value = t_value != "" ? System.Convert.ToDecimal(t_value) : 0;
                                    // The new quantity is the stored cart quantity plus one sale
                                    // step, not the stepper value.
                                    decimal nqty = this.qty + Convert.ToDecimal(productCart.extension_attributes.stock_item.MinSaleQty);

                                    // For example, take stored quantity 2, MinSaleQty 2 and tiers
                                    // at 3 for 9.00 and 5 for 8.00. Then nqty is 4, the tier at 3
                                    // is the highest one reached, and the row becomes quantity 4
                                    // at 9.00 with netPrice 36.00.
                                    if (tier_qty != 0)
                                    {
                                        if (productCart.tier_prices.Any(t => nqty >= t.qty))
                                        {
                                            this.price = productCart.tier_prices.Where(t => nqty >= t.qty).OrderBy(t => t.qty).Last().value;
                                        }
                                        else
                                        {
                                            this.price = Convert.ToDecimal(productCart.price);
                                        }
                                    }
                                    else
                                    {
                                        this.price = Convert.ToDecimal(productCart.price);
                                    }

                                    decimal nFinalPrice = this.price * nqty;

                                    // The updated row keeps its CartID but takes name, sku, image
                                    // and category ids fresh from the API product, and Done
                                    // becomes true.
                                    Cart objcart = new Cart
                                    {
                                        CartID = this.newid,
                                        Item_ID = productCart.id,
                                        Name = productCart.name,
                                        Sku = productCart.sku,
                                        CategoryIds = cat_id,
                                        Price = Convert.ToDecimal(price),
                                        netPrice = nFinalPrice,
                                        Quantity = nqty,
                                        Imageurl = productCart.fullImage,
                                        IsTaxClass = (productCart.taxclassid != "0" && productCart.taxclassid != "") ? productCart.taxclassid.ToString() : "0",
                                        Done = true,
                                    };
                                    _cartDatabase.SaveItemAsync(objcart);
                                    if (Device.RuntimePlatform == "Android")
                                    {
                                        DependencyService.Get<ISnackbar>().ShowSnackbar(productCart.name + " Product add successfully.",
                                        2000, "Cart", (obj) =>
                                        {
                                            SnackbarAction();
                                        });
                                    }
                                    else
                                    {
                                        DependencyService.Get<ISnackbar>().ShowSnackbarShort(productCart.name + " Product add successfully.");
                                    }
                                    // Returning here skips the badge update below; raising an
                                    // existing row leaves the cart's row count unchanged.
                                    return;
                                }
                                else
                                {
                                    var newqty = Convert.ToDecimal(productCart.price) * this.qty;
                                    // A new row gets no CartID and starts at one sale step. For
                                    // example, with price 4.50 and MinSaleQty 2 it holds quantity
                                    // 2 and netPrice 9.00.
                                    var objcart = new Cart
                                    {
                                        Item_ID = productCart.id,
                                        Name = productCart.name,
                                        Sku = productCart.sku,
                                        Price = (!string.IsNullOrEmpty(productCart.HasSpecialPrice)) ? Convert.ToDecimal(productCart.specialPrice) : Convert.ToDecimal(productCart.price),
                                        netPrice = (!string.IsNullOrEmpty(productCart.HasSpecialPrice)) ? Convert.ToDecimal(productCart.specialPrice) * Convert.ToDecimal(productCart.extension_attributes.stock_item.MinSaleQty) : Convert.ToDecimal(productCart.price) * Convert.ToDecimal(productCart.extension_attributes.stock_item.MinSaleQty),
                                        Quantity = Convert.ToDecimal(productCart.extension_attributes.stock_item.MinSaleQty),
                                        Imageurl = (productCart.fullImage != "") ? productCart.fullImage : "",
                                        IsTaxClass = (productCart.taxclassid != "0" && productCart.taxclassid != "") ? productCart.taxclassid.ToString() : "0",
                                        Done = true,
                                        CategoryIds = cat_id,
                                    };
                                    await _cartDatabase.SaveItemAsync(objcart);

                                    // On Android the snackbar offers a Cart action that opens
                                    // CartPage through SnackbarAction; other platforms get a plain
                                    // short snackbar.
                                    if (Device.RuntimePlatform == "Android")
                                    {
                                        DependencyService.Get<ISnackbar>().ShowSnackbar(productCart.name + " Product add successfully.",
                                        2000, "Cart", (obj) =>
                                        {
                                            SnackbarAction();
                                        });
                                    }
                                    else
                                    {
                                        DependencyService.Get<ISnackbar>().ShowSnackbarShort(productCart.name + " Product add successfully.");
                                    }
                                }
                                // The badge shows the cart's row count, the new row included.
                                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, 1, string.Format("{0}", (await _cartDatabase.GetItemsAsync()).Count), Color.Red, Color.White);
                            }
                            catch (Exception excart)
                            {
                                Console.WriteLine("//------------ Cart add Error: ---: " + excart.Message.ToString());
                            }
                        }
                        else
                        {
                            Text = System.Convert.ToString(Stepper -= productCart.extension_attributes.stock_item.MinSaleQty);
                            DependencyService.Get<ISnackbar>().ShowSnackbar("The maximum you may purchase is " + stockqty.MaxSaleQty.ToString() + ".",
                                                2000, "Cart", (obj) =>
                                                {
                                                    SnackbarAction();
                                                });
                        }
                    }
                }
                else
                {
                    DependencyService.Get<IMessage>().LongAlert("Items is out of stock");
                }
            }
            catch (Exception explus)
            {
                Console.WriteLine("//------------ Cart Plus Error: ---: " + explus.Message.ToString());
            }

        }

        /// <summary>
        /// Returns the sku's stored cart quantity, taken from the last matching row, or 0 when the
        /// cart has no row for it. Both handlers call it first, so each press starts from the cart
        /// and not from the control's last Stepper value.
        /// </summary>
        private async Task<decimal> GetDefaultValue()
        {
            decimal oqty = 0;
            string skustr = sku;
            List<Cart> dataqry = await _cartDatabase.GetItemsSkuAsync(skustr);

            if (dataqry.Count > 0)
            {
                foreach (var items in dataqry)
                {
                    oqty = items.Quantity;
                }
            }

            return oqty;
        }
    }
}
