/*
 * A checkout confirmation page that restores saved choices from Application.Current.Properties
 * each time it appears and fills the delivery address from the local address database. GetJSON
 * fills the address and controls the change-address button, and it is not awaited, so OnAppearing
 * may finish restoring the checkbox and payment method before the address query returns.
 * GetSubTotal reads the local cart, gets free-shipping and flat-rate settings from the API
 * service, and works out the delivery fee, VAT and grand total. It writes these to the labels and
 * stores DeliveryChr and subprice back into the shared properties. Any exception in it is written
 * to the console and reported to App Center Crashes.
 */
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using CalmeTo.Data;
using CalmeTo.Models;
using CalmeTo.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalmeTo.ViewModels;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmOrderPage : ContentPage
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
        public decimal disamount;
        public decimal grandTotal;
        public int deliveryChr;
        public int cusmoter_id;
        public string email;
        public string country_id;
        public string street;
        public string phone;
        public string city;
        public string firstname;
        public string lastname;
        public int address_id;
        public string CartPrice;
        public string CartName;
        public string CartSku;
        public string CartItemId;
        public string CartQty;
        public string SmsPhoneNumber;
        public decimal price_incl_tax;
        public decimal base_tax_amount;
        /// <summary>
        /// Each read builds a new Command, and the string parameter it receives is passed to
        /// OpenBrowser as the URL.
        /// </summary>
        public System.Windows.Input.ICommand TapCommand => new Xamarin.Forms.Command<string>(OpenBrowser);
        CartDatabase _cartDatabase = new CartDatabase();
        DataServiceAPI _apiCategory = new DataServiceAPI();
        AddressDatabase _addressDatabase = new AddressDatabase();
        public string _frompage = "";
        /// <summary>
        /// These customer group, region, postcode and store values are fixed defaults, and nothing
        /// on this page changes them.
        /// </summary>
        public int group_id = 1;
        public string region_code = "BD-CHI";
        public string region = "Chittagong";
        public int region_id = 577;
        public string postcode = "4000";
        public string store_id = "6";
        public string Has_address = "";
        public string mailbody = "";
        public string mailaddress = "";
        public string paymentMethod = "";
        public string shippingMethod = "";
        public string billingInfo = "";
        LoginDatabase _localLogin = new LoginDatabase();
        public ConfirmOrderPage()
        {
            InitializeComponent();
            this.BindingContext = this;
            // This assignment replaces the one above, so XAML bindings resolve against a
            // CartTotalViewModel rather than this page's fields.
            BindingContext = new CartTotalViewModel();
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            Preferences.Set("PageType", "1");
            Preferences.Set("PageFrom", "child");
            GetJSON();
            // Only whether the key exists matters here; the stored value is never read.
            if (Application.Current.Properties.ContainsKey("ChkAgreed"))
            {
                chkAgreed.IsChecked = true;
            }
            else
            {
                chkAgreed.IsChecked = false;
            }
 
            if (Application.Current.Properties.ContainsKey("SelectedPaymentMethod"))
            {
                // The stored value goes through ToString before it is assigned, so the selection
                // is kept as text.
                RbnPaymentMethod.SelectedItem = Application.Current.Properties["SelectedPaymentMethod"].ToString();
            }
            if (Application.Current.Properties.ContainsKey("from_page"))
            {
                _frompage = Application.Current.Properties["from_page"].ToString();
            }
        }
        async void OpenBrowser(string url)
        {
            await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
        }

        async void btnChangeAddress_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new ProfilePage());
        }

        /// <summary>
        /// The address database is read only when the IsAuthenticate key exists and converts to
        /// true. In every other case the change-address button is hidden.
        /// </summary>
        public async void GetJSON()
        {
            if (Application.Current.Properties.ContainsKey("IsAuthenticate"))
            {
                if (System.Convert.ToBoolean(Application.Current.Properties["IsAuthenticate"]))
                {
                    var localLogin = await _addressDatabase.GetItemsAsync();
                    if (localLogin.Count > 0)
                    {
                        // Each row overwrites the previous one, so with two saved addresses the
                        // second row's street, city and phone are the ones used.
                        foreach (var items in localLogin)
                        {
                            Has_address = items.Street.ToString();
                            AddressLabel.Text = items.Street.ToString() + ", " + items.City;
                            SmsPhoneNumber = items.Phone.ToString();

                        }
                    }
                    // The button appears only when a non-empty street was found; an empty table
                    // leaves Has_address at its previous value.
                    if (!string.IsNullOrEmpty(Has_address))
                    {
                       btnChangeAddress.IsVisible = true;
                    }
                    else
                    {
                        btnChangeAddress.IsVisible = false;
                      }
                      
                 }
                else
                {
                    btnChangeAddress.IsVisible = false;
                   
                }
            }
            else
            {
                btnChangeAddress.IsVisible = false;
              }
        }

        /// <summary>
        /// Amounts are kept as decimals and shown with the taka sign. The delivery fee and subtotal
        /// are also saved to the application properties for later pages.
        /// </summary>
        public async void GetSubTotal()
        {
            try
            {
                bool hasCart = false;
                decimal tprice = 0;
                decimal taxprice = 0;
                decimal itemprice;
                var cartProducts = await _cartDatabase.GetItemsAsync();
                if (cartProducts.Count > 0)
                {
                    hasCart = true;
                    // This counts cart rows, not units; the units are added to totalQty instead.
                    this.totalItems = cartProducts.Count;
                    foreach (var pp in cartProducts)
                    {

                        itemprice = pp.CartPrice;
                        // CartPrice is added as stored, with no multiplication by Quantity; rows
                        // of 100 and 250 give a tprice of 350.
                        tprice = tprice + pp.CartPrice;
                        totalQty = totalQty + pp.Quantity;
                        // Only items whose tax class is "2" are taxed, at item price times
                        // base_tax_amount. A price of 200 with a rate of 0.05 adds 10.
                        if (pp.IsTaxClass == "2")
                        {
                            taxprice = taxprice + (itemprice * base_tax_amount);
                        }
                        else
                        {
                            taxprice = taxprice + 0;
                        }
                    }

                }


                if (Application.Current.Properties.ContainsKey("Discount_amount"))
                {
                    // The stored discount is parsed as a whole number. A string such as "12.5"
                    // throws here, and the catch block below skips the rest of the totals.
                    disamount = System.Convert.ToInt32(Application.Current.Properties["Discount_amount"].ToString());
                    Discount.Text = "৳ " + disamount.ToString();
                }
                else
                {
                    Discount.Text = "৳ " + 0.ToString();
                }

                var getfree = await _apiCategory.GetFreeShippingAsync();
                string IsEnableShipping = "";
                int MinimumOrderAmt = 0;
                if (getfree.Count > 0)
                {
                    // If the service returns several rows, the last row's settings are the ones
                    // used.
                    foreach (var items in getfree)
                    {
                        IsEnableShipping = items.IsEnabled;
                        MinimumOrderAmt = System.Convert.ToInt32(items.MinimumOrderAmount);
                    }
                }


                var getflat = await _apiCategory.GetFlatRateAsync();
                string isflat = "";
                int flatchr = 0;
                if (getflat.Count > 0)
                {
                    foreach (var items in getflat)
                    {
                        isflat = items.IsEnabled;
                        flatchr = System.Convert.ToInt32(items.FlatRate);
                    }
                }


                if (hasCart)
                {
                    if (IsEnableShipping == "Yes")
                    {
                        // With a minimum of 1000, a subtotal of 1200 ships free. A subtotal of 800
                        // pays the flat rate (say 60) if flat rate is enabled, and 0 otherwise.
                        deliveryChr = tprice >= Convert.ToDecimal(MinimumOrderAmt) ? 0 : isflat == "Yes" ? System.Convert.ToInt32(flatchr) : 0;
                    }
                    else
                    {
                        // When free shipping is off, the flat rate applies whenever it is enabled,
                        // whatever the subtotal.
                        deliveryChr = isflat == "Yes" ? System.Convert.ToInt32(flatchr) : 0;
                    }
                }
                else
                {
                    // An empty cart is charged no delivery, even if a flat rate is enabled.
                    deliveryChr = 0;
                }
                if (Application.Current.Properties.ContainsKey("DeliveryChr"))
                {
                    // The value is saved so other pages can read the delivery fee worked out here.
                    Application.Current.Properties.Remove("DeliveryChr");
                    Application.Current.Properties["DeliveryChr"] = deliveryChr;
                }
                else
                {
                    Application.Current.Properties["DeliveryChr"] = deliveryChr;
                }


                this.Subtotal.Text = "৳ " + tprice.ToString();
                this.Deliveryfee.Text = "৳ " + deliveryChr.ToString();
                this.Vat.Text = "৳ " + taxprice.ToString();

                // For example, a subtotal of 350, delivery of 60, VAT of 10 and discount of 50
                // give 370.
                var gtotal = tprice + deliveryChr + taxprice - disamount;
                this.Totalfee.Text = "৳ " + gtotal.ToString();

                // The decimal is added to the string directly, so it uses the default ToString
                // format, the same as Totalfee.
                this.BottomTotal.Text = "৳ " + gtotal;

                subprice = tprice;
                netprice = gtotal;
                // The stored subprice is the plain cart sum, before delivery, VAT and discount.
                if (Application.Current.Properties.ContainsKey("subprice"))
                {
                    Application.Current.Properties.Remove("subprice");
                    Application.Current.Properties["subprice"] = subprice;
                }
                else
                {
                    Application.Current.Properties["subprice"] = subprice;
                }

            }
            catch (Exception ex)
            {
                // Labels filled before the failure keep their new values, and the rest keep
                // whatever they showed before.
                Console.WriteLine("---------- Confirm Order Error: --------" + ex.Message.ToString());
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
            }

        }
    }
}
