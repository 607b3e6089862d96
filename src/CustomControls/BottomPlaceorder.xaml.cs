/*
 * Shows the cart's grand total in a bottom bar. GetSubTotal reads the saved cart items and fetches
 * the free-shipping and flat-rate settings from the API. It then works out the delivery charge,
 * the tax and any coupon discount, and writes the result to the TotalPrice label and to
 * application properties. It runs again whenever a CustomStepper sends the ShowCartPrice message,
 * so quantity changes refresh the total. The public fields subprice and netprice keep the last
 * subtotal and total.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalmeTo.Data;
using CalmeTo.Services;
using CalmeTo.Models;
namespace CalmeTo.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomPlaceorder : ContentView
    {
        public string pname;
        public string imgurl;
        public decimal price;
        public decimal netprice;
        public decimal subprice;
        public string sku;
        public decimal qty;
        public int newid;
        public int totalItems;
        public decimal totalQty;
        DataServiceAPI _apiCategory = new DataServiceAPI();
        CartDatabase _cartDatabase = new CartDatabase();
        public int disamount;
        public decimal price_incl_tax;
        /// <summary>
        /// Multiplied by each tax-class "2" item's net price in GetSubTotal, so it works as a rate:
        /// 0.05 on a net price of 200 adds 10 tax.
        /// </summary>
        public decimal base_tax_amount;

        public BottomPlaceorder()
        {
            InitializeComponent();

            // Code for showing item price in the cart page.
            MessagingCenter.Subscribe<CustomStepper, string>(this, "ShowCartPrice", async (obj, item) =>
            {
                // The message payload is not used; every message triggers a full recount from the
                // cart database.
                GetSubTotal();
            });

        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
        }


        // Code for showing item subtotal in the cart page.
        async public void GetSubTotal()
        {
            try
            {


                decimal tprice = 0;
                decimal taxprice = 0;

                decimal item_price;

                // Each item's netPrice is added as it is, and Quantity does not multiply it here;
                // Quantity only adds to totalQty.
                var items = await _cartDatabase.GetItemsAsync();
                if (items.Count > 0)
                {
                    totalItems = items.Count;
                    foreach (var item in items)
                    {
                        item_price = item.netPrice;
                        tprice += item.netPrice;
                        totalQty += item.Quantity;

                        if (item.IsTaxClass == "2")
                        {
                            taxprice += item_price * base_tax_amount;
                        }
                        else
                        {
                            taxprice += 0;
                        }


                    }


                }


                var shippingFree = await _apiCategory.GetFreeShippingAsync();
                string IsEnableShipping = "";
                int MinimumOrderAmt = 0;
                if (shippingFree.Count > 0)
                {
                    // If the API returns several entries, the settings of the last one are kept.
                    foreach (var freeShipping in shippingFree)
                    {
                        IsEnableShipping = freeShipping.IsEnabled;
                        MinimumOrderAmt = Convert.ToInt32(freeShipping.MinimumOrderAmount);
                    }
                }


                var shippingRate = await _apiCategory.GetFlatRateAsync();
                string IsEnableFlatShip = "";
                int FlatRate = 0;
                if (shippingRate.Count > 0)
                {
                    // As with free shipping, the last flat-rate entry sets FlatRate.
                    foreach (var flatRate in shippingRate)
                    {
                        IsEnableFlatShip = flatRate.IsEnabled;
                        string FlatRateType = flatRate.FlatRateType;
                         FlatRate = Convert.ToInt32(flatRate.FlatRate);
                        string HandlingFeeType = flatRate.HandlingFeeType;
                    }
                }




                int deliveryCharge = 0;
                // With free shipping enabled, the flat rate is charged only below the minimum
                // order: with a minimum of 1000 and a rate of 60, a subtotal of 800 gives 60 and a
                // subtotal of 1200 gives 0. With free shipping off, the flat rate applies whenever
                // it is enabled.
                if (IsEnableShipping == "Yes")
                {
                    deliveryCharge = tprice < Convert.ToDecimal(MinimumOrderAmt) ? (IsEnableFlatShip == "Yes" ? Convert.ToInt32(FlatRate) : 0) : 0;
                }
                else
                {
                    deliveryCharge = IsEnableFlatShip=="Yes" ? Convert.ToInt32(FlatRate) : 0;
                }

                decimal discountprice = 0;
                // A stored coupon takes its discount from Discount_amount; disamount is a field,
                // so without that key it keeps its value from the earlier call.
                if (Application.Current.Properties.ContainsKey("CouponCode"))
                {
                     if (Application.Current.Properties.ContainsKey("Discount_amount"))
                     {
                        disamount = Convert.ToInt32(Application.Current.Properties["Discount_amount"].ToString());
                     }


                }
                else
                {
                    // With no coupon no discount is taken off, not one kept from an earlier call.
                    disamount = 0;
                // Without a coupon, a stored Discount_amount is read once and then removed, and
                // discountprice is set to the undiscounted sum, which then becomes the total.
                if (Application.Current.Properties.ContainsKey("Discount_amount"))
                    {
                        disamount = Convert.ToInt32(Application.Current.Properties["Discount_amount"].ToString());
                       
                    discountprice = tprice + deliveryCharge + taxprice;
                        Application.Current.Properties.Remove("Discount_amount");
                    }

                }

                // Stores the subtotal, before shipping, tax and discount, under the Minimun_amount
                // key.
                if (Application.Current.Properties.ContainsKey("Minimun_amount"))
                {
                    Application.Current.Properties.Remove("Minimun_amount");
                    Application.Current.Properties["Minimun_amount"] = tprice;
                }
                else
                {
                    Application.Current.Properties["Minimun_amount"] = tprice;
                }


                // With no one-off discount, a subtotal of 800, shipping of 60, tax of 40 and a
                // discount of 100 give 800; a discount larger than the sum gives 0.
                decimal price2 = discountprice != 0 ? discountprice : Math.Max(0, (tprice + deliveryCharge + taxprice) - disamount);
                    TotalPrice.Text = "৳ " + price2.ToString();

                    // Stores the final total under total_amount, replacing any earlier value.
                    if (Application.Current.Properties.ContainsKey("total_amount"))
                    {
                        Application.Current.Properties.Remove("total_amount");
                        Application.Current.Properties["total_amount"] = price2;
                    }
                    else
                    {
                        Application.Current.Properties["total_amount"] = price2;
                    }

                // These keep the latest subtotal and total for other code that holds this view.
                subprice = tprice;
                netprice = price2;
            }
                catch (Exception ex)
                {
                    // Failures in the database, the API calls or the conversions all end up here;
                    // a failure before the label is set leaves its earlier text.
                    Console.WriteLine("---------- Cart Error: --------" + ex.Message.ToString());
                }

        }
    }
}
