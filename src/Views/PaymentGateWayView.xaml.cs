/*
 * Builds a payment request from checkout details kept in Application.Current.Properties, using the
 * field defaults for any missing key, and hands it to SSLCommerzService.InitiateTransaction, whose
 * result is loaded into webView. A Navigating handler watches for the success, fail and cancel
 * redirect addresses. When one is reached, it stops the WebView from loading that address and
 * pushes a modal PaymentSuccessView with matching text. On success it first fetches the platform
 * cookie store into the static _cookieStore and then calls RunMeWhenWebViewIsDoneNavigating, which
 * only reads that field, so the store must be assigned before the call. The back button asks for
 * confirmation before pushing the cancel view.
 */
using Splat;
using System.Linq;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System;
using CalmeTo.Data;
using CalmeTo.Helpers;
using CalmeTo.Models;
using CalmeTo.NetworkResources;
using System.Collections.Specialized;
using CalmeTo.Services;
using static CalmeTo.ViewModels.ProductsViewModel;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System.Net.Http;
using Plugin.Connectivity;
using Newtonsoft.Json;
using CalmeTo.CustomControls;
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentGateWayView : ContentPage
    {
        /// <summary>
        /// Static, so it is shared by every instance and by the static methods.
        /// RunMeWhenWebViewIsDoneNavigating does nothing while it is null.
        /// </summary>
        static IPlatformCookieStore _cookieStore;
        /// <summary>
        /// Holds the first cookie named "status" found on the last check, or null when none
        /// matched.
        /// </summary>
        static Cookie _oauthCookie;
        AddressDatabase _addressDatabase = new AddressDatabase();
        public int cusmoter_id;
        public int group_id = 1;
        public string country_id;
        /// <summary>
        /// These defaults are sent unless the constructor finds a matching key in
        /// Application.Current.Properties. street, phone, firstname, lastname, city, region and
        /// email can be replaced, but postcode is not, so the request always carries "4000".
        /// </summary>
        public string email = "invoice@shop.example";
        public string region_code = "BD-CHI";
        public string region = "Chittagong";
        public int region_id = 577;
        public string street = "Chittagong";
        public string phone = "1233456789"; 
        public string postcode = "4000"; 
        public string city = "ctg";
        public int address_id;
        public string firstname = "Store";
        public string lastname = "Test";
        public string store_id = "6";

        public PaymentGateWayView()
        {
            InitializeComponent();
            // Both start as fixed strings and change only if the "total_amount" or
            // "order_increment_id" property exists.
            String total_amount = "12345";
            String tran_id = "609907666";
            String randomString = new Random().Next(0, 999999).ToString("D6");

            // Each key is checked on its own, so callers may store any subset, and every stored
            // object is turned into text with ToString.
            if (Application.Current.Properties.ContainsKey("total_amount"))
            {
                total_amount = Application.Current.Properties["total_amount"].ToString();
            }
            if (Application.Current.Properties.ContainsKey("order_increment_id"))
            {
                tran_id = Application.Current.Properties["order_increment_id"].ToString();
            }
            if (Application.Current.Properties.ContainsKey("street"))
            {
                street = Application.Current.Properties["street"].ToString();
            }
            if (Application.Current.Properties.ContainsKey("phone"))
            {
                phone = Application.Current.Properties["phone"].ToString();
            }
            if (Application.Current.Properties.ContainsKey("firstname"))
            {
                firstname = Application.Current.Properties["firstname"].ToString();
            }
            if (Application.Current.Properties.ContainsKey("lastname"))
            {
                lastname = Application.Current.Properties["lastname"].ToString();
            }
            if (Application.Current.Properties.ContainsKey("city"))
            {
                city = Application.Current.Properties["city"].ToString();
            }
            if (Application.Current.Properties.ContainsKey("region"))
            {
                region = Application.Current.Properties["region"].ToString();
            }
            if (Application.Current.Properties.ContainsKey("email"))
            {
                email = Application.Current.Properties["email"].ToString();
            }

            // NameValueCollection keeps insertion order, and each Add appends a value under its
            // key.
            NameValueCollection objPostParameters = new NameValueCollection();

            objPostParameters.Add("total_amount", total_amount?.ToString());
            objPostParameters.Add("tran_id", tran_id?.ToString());
            objPostParameters.Add("success_url", "https://shop.example/SSLRedirectLink/Success.php");
            objPostParameters.Add("fail_url", "https://shop.example/SSLRedirectLink/Failed.php");
            objPostParameters.Add("cancel_url", "https://shop.example/SSLRedirectLink/Cancel.php");
            objPostParameters.Add("version", "3.00");

            // With the defaults this gives "Store Test". A null part is treated as empty, so a
            // missing first name would give " Test".
            string username = firstname?.ToString() + " " + lastname?.ToString();
            

            // Customer Information
            objPostParameters.Add("cus_name", username?.ToString());
            objPostParameters.Add("cus_email", email?.ToString());
            // The same street text fills both address lines for the customer and, further down,
            // for shipping.
            objPostParameters.Add("cus_add1", street?.ToString());
            objPostParameters.Add("cus_add2", street?.ToString());
            objPostParameters.Add("cus_city", city?.ToString());
            objPostParameters.Add("cus_state", region?.ToString());
            objPostParameters.Add("cus_postcode", postcode?.ToString());
            objPostParameters.Add("cus_country", "Bangladesh");
            objPostParameters.Add("cus_phone", phone?.ToString());
            objPostParameters.Add("cus_fax", "");

            // Shipment Information
            objPostParameters.Add("ship_name", username?.ToString());
            objPostParameters.Add("ship_add1", street?.ToString());
            objPostParameters.Add("ship_add2", street?.ToString());
            objPostParameters.Add("ship_city", city?.ToString());
            objPostParameters.Add("ship_state", region?.ToString());
            objPostParameters.Add("ship_postcode", postcode?.ToString());
            objPostParameters.Add("ship_country", "Bangladesh");
            // The four value_ fields always carry the same fixed text, whatever the order.
            objPostParameters.Add("value_a", "ref00");
            objPostParameters.Add("value_b", "ref00");
            objPostParameters.Add("value_c", "ref00");
            objPostParameters.Add("value_d", "ref00");

            // If creating the service or starting the transaction throws, the navigation handlers
            // below are never attached and only the snackbar and console message follow.
            try
            {
                var sslc = new SSLCommerzService("YOUR_STORE_ID", "YOUR_STORE_PASSWORD", true);
                var objResponse = sslc.InitiateTransaction(objPostParameters, false);

                // The value returned by InitiateTransaction becomes the page the WebView loads.
                webView.Source = objResponse;

                // The progress bar is shown at the start of every navigation. Redirects are
                // matched by prefix, so query strings added by the gateway still match.
                webView.Navigating += (s, e) =>
                {
                    progress.IsVisible = true;

                    if (e.Url.StartsWith("https://shop.example/SSLRedirectLink/Success.php"))
                    {
                        // The cookie store is resolved through Splat's Locator right before the
                        // cookie check, because that check reads only the static field.
                        _cookieStore = Locator.Current.GetService<IPlatformCookieStore>();
                        System.Console.WriteLine("\r\n === Authorized run in Webview === \r\n");
                        RunMeWhenWebViewIsDoneNavigating();
                        // Cancelling keeps the WebView from loading the redirect page itself; the
                        // modal result page is shown in its place.
                        e.Cancel = true;
                        // The push is not awaited (CS4014 is disabled above), so the handler
                        // returns at once.
                        Navigation.PushModalAsync(new NavigationPage(new PaymentSuccessView("Payment Success")));
                    }
                    else if (e.Url.StartsWith("https://shop.example/SSLRedirectLink/Failed.php"))
                    {
                        System.Console.WriteLine("\r\n === Webview : Success === \r\n");
                        e.Cancel = true;
                        Navigation.PushModalAsync(new NavigationPage(new PaymentSuccessView("Payment Failed")));
                    }
                    else if (e.Url.StartsWith("https://shop.example/SSLRedirectLink/Cancel.php"))
                    {
                        System.Console.WriteLine("\r\n === Webview : Success === \r\n");
                        e.Cancel = true;
                        Navigation.PushModalAsync(new NavigationPage(new PaymentSuccessView("Payment Cancel")));
                    }
                };

                webView.Navigated += (s, e) =>
                {
                    // Hides the progress bar once a page has finished loading.
                    progress.IsVisible = false;
                };
            }
            catch (Exception ex)
            {
                DependencyService.Get<ISnackbar>()
                    .ShowSnackbarShort("Something's wrong happened. Please try again.");

                System.Console.WriteLine("\r\n === SSL Webview Error: === " + ex.Message.ToString());
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Records "1" as PageType and "child" as PageFrom in Xamarin.Essentials Preferences
            // each time the page appears.
            Preferences.Set("PageType", "1");
            Preferences.Set("PageFrom", "child");

            // Animates the bar linearly to 0.9 over 900 ms, so it nears but never reaches full
            // before Navigated hides it.
            await progress.ProgressTo(0.9, 900, Easing.Linear);
        }

        public async void GetCustomerInfo()
        {
        }

        /// <summary>
        /// Logs every finished navigation and checks prefixes other than the constructor's handler.
        /// On the first match it runs the cookie check and creates a PaymentSuccessView without
        /// pushing it; on the second it only logs.
        /// </summary>
        public static void NewEventHandler(object sender, WebNavigatedEventArgs e)
        {
            System.Console.WriteLine("[Forms WebView] {0}", e.Url.ToString());

            if (e.Url.StartsWith("https://paymenttest.example/success.aspx"))
            {
                _cookieStore = Locator.Current.GetService<IPlatformCookieStore>();
                System.Console.WriteLine("\r\n === Authorized run in Webview === \r\n");
                RunMeWhenWebViewIsDoneNavigating();
                var loginpage = new PaymentSuccessView();
            }
            else if(e.Url.StartsWith("http://crm-app.vendor.example/Success.aspx"))
            {
                System.Console.WriteLine("\r\n === Webview : Success === \r\n");
            }
        }

        public static void RunMeWhenWebViewIsDoneNavigating()
        {
            // Without a resolved store nothing is logged or read, and _oauthCookie keeps its
            // previous value.
            if (_cookieStore != null)
            {

                _cookieStore.DumpAllCookiesToLog();
                // All cookies are written to the log first. Then FirstOrDefault picks the first
                // cookie named "status", or null if there is none.
                _oauthCookie = _cookieStore.CurrentCookies.FirstOrDefault(cc => cc.Name == "status");

                if (_oauthCookie != null)
                {
                    System.Console.WriteLine("\r\n === Run Me When Webview === \r\n");
                }
                else
                {
                    System.Console.WriteLine("\r\n === Can't get any cookies. === \r\n");
                }
            }
        }

        /// <summary>
        /// Starts true and turns false once the user confirms cancelling, so later back taps on
        /// this page do nothing.
        /// </summary>
        bool _canClose = true;
        void ImgBack_Clicked(object sender, EventArgs e)
        {
            if (_canClose)
            {
                ShowExitDialog();
            }
        }

        async void ShowExitDialog()
        {
            // DisplayAlert returns true for "Yes"; answering "No" leaves _canClose true, so the
            // prompt can be shown again.
            if (await DisplayAlert("Alert!", "Do you really want to cancel your order payments?", "Yes", "No"))
            {
                _canClose = false;
                System.Console.WriteLine("//====== cancel");
                await Navigation.PushModalAsync(new NavigationPage(new PaymentSuccessView("Payment Cancel")));
            }
        }
    }
}
