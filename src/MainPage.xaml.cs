/*
 * Builds the app's side-drawer shell. The parameterless constructor reads login state from
 * Application.Current.Properties to choose the header name, the picture and which account buttons
 * are visible. It then fills the drawer list with fixed entries, category entries fetched from the
 * API and web-page entries, and opens the landing page as the detail. Picking a drawer entry
 * creates that entry's TargetType with its args inside a fresh NavigationPage. Each time the page
 * appears it checks the store for a newer version. Logging out clears stored addresses, the login
 * record and the auth properties, then installs a new instance of this page, which rereads the
 * now-guest state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Globalization;
using CalmeTo.MenuItems;
using CalmeTo.Views;
using MailKit;
using MimeKit;
using System.Net.Mail;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using MailKit.Net.Smtp;
using CalmeTo.Services;
using Xamarin.Auth;
using Newtonsoft.Json;
using DLToolkit.Forms.Controls;
using CalmeTo.Models;
using Xamarin.Essentials;
using CalmeTo.Data;
using CalmeTo.CustomControls;
using Plugin.Connectivity;

namespace CalmeTo
{
    [DesignTimeVisible(false)]
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// Set by the list constructor, and overwritten in the parameterless constructor by the
        /// category fetch that builds the drawer entries.
        /// </summary>
        public List<ChildrenData> tempdata;
        public List<ChildrenData> Newtempdata;

        /// <summary>
        /// Only stores the list. InitializeComponent is not called and no menu is built on this
        /// path, so the named XAML elements used elsewhere are not created by this constructor.
        /// </summary>
        public MainPage(List<ChildrenData> childrenData)
        {
            tempdata = childrenData;
        }

        /// <summary>
        /// Items source of the drawer list, filled once in the parameterless constructor.
        /// </summary>
        public List<MasterPageItem> menulist { get; set; }
        public List<MasterPageItem> menulistOne{ get; set; }

        public static bool IsUserLoggedIn { get; set; }

        /// <summary>
        /// _addressDatabase below supplies the header name, HasAddress and the address wipe on
        /// logout, and _loginDatabase supplies the record deleted on logout.
        /// </summary>
        CartDatabase _cartDatabase = new CartDatabase();
        public string _SetUserName = "";
        /// <summary>
        /// Copied from the "from_page" property. The value "MobileLogin" makes the drawer open at
        /// start.
        /// </summary>
        public string _frompage = "";
        private DataServiceAPI _apiCategory = new DataServiceAPI();
        private LoginDatabase _loginDatabase = new LoginDatabase();
        private AddressDatabase _addressDatabase = new AddressDatabase();
        public int count = 1;

        public MainPage()
        {

            // Must run before any named control (UserName, Userpic, the buttons) is touched below.
            InitializeComponent();
            // Three cases on stored keys: IsAuthenticate present, else IsMobileCode present, else
            // neither, which shows the guest view.
            if (Application.Current.Properties.ContainsKey("IsAuthenticate"))
            {
                // Convert.ToBoolean unboxes the stored object. A stored false skips this body and
                // leaves the guest view to the check after these branches.
                if (Convert.ToBoolean(Application.Current.Properties["IsAuthenticate"]))
                {
                    if (Application.Current.Properties.ContainsKey("UserName"))
                    {
                        if (!string.IsNullOrEmpty(Application.Current.Properties["UserName"].ToString()))
                        {
                            // Not awaited, so the returned Task is dropped. GetUserName sets
                            // UserName.Text itself when the address query finishes, which can be
                            // after the constructor returns.
                            GetUserName(Application.Current.Properties["UserName"].ToString());
                        }
                        else
                        {
                            // An empty stored name falls back to the stored email. The dictionary
                            // indexer throws KeyNotFoundException if UserEmail was never stored.
                            UserName.Text = Application.Current.Properties["UserEmail"].ToString();
                        }
                    }

                    else if (Application.Current.Properties.ContainsKey("MobileNumber"))
                    {
                        GetUserName(Application.Current.Properties["MobileNumber"].ToString());
                    }
                    else
                    {
                        UserName.Text = "Hello";
                    }


                    // Whether the stored picture or the guest icon is shown depends on the
                    // UserName value being empty, not on the picture value.
                    if (Application.Current.Properties.ContainsKey("UserPicture"))
                    {
                        if (!string.IsNullOrEmpty(Application.Current.Properties["UserName"].ToString()))
                        {
                            Userpic.Source = Application.Current.Properties["UserPicture"].ToString();
                        }
                        else
                        {
                            Userpic.Source = "Guest_Icon.png";
                        }
                    }

                    // Logged-in layout: login hidden, orders, profile and logout shown.
                    LoginBtn.IsVisible = false;
                    OrdersBtn.IsVisible = true;
                    ProfileBtn.IsVisible = true;
                    LogOutBtn.IsVisible = true;
                }
                
            }
            else if (Application.Current.Properties.ContainsKey("IsMobileCode"))
            {
                // Repeats the outer test, so it is always true here.
                if(Application.Current.Properties.ContainsKey("IsMobileCode") )
                {
                    // Mobile sign-in counts as logged in only while a mobile number is stored.
                    // Without one, the guest layout below is used.
                    if (Application.Current.Properties.ContainsKey("MobileNumber"))
                    {
                        GetUserName(Application.Current.Properties["MobileNumber"].ToString());
                        LoginBtn.IsVisible = false;
                        OrdersBtn.IsVisible = true;
                        ProfileBtn.IsVisible = true;
                        LogOutBtn.IsVisible = true;

                    }
                    else
                    {
                        if (Application.Current.Properties.ContainsKey("IsAuthenticate"))
                        {
                            Application.Current.Properties.Remove("IsAuthenticate");
                            Application.Current.Properties.Remove("UserName");
                            Application.Current.Properties.Remove("MobileNumber");
                            Application.Current.Properties.Remove("UserEmail");
                            Application.Current.Properties.Remove("UserPicture");
                            Application.Current.Properties["IsMobileCode"] = false;
                            Application.Current.Properties["IsAuthenticate"] = false;
                            Application.Current.Properties["UserName"] = "Guest";
                            Application.Current.Properties["UserPicture"] = "Guest_Icon.png";
                        }
                        // Guest layout: login shown, account buttons hidden.
                        UserName.Text = "Guest";

                        LoginBtn.IsVisible = true;
                        LogOutBtn.IsVisible = false;
                        OrdersBtn.IsVisible = false;
                        ProfileBtn.IsVisible = false;
                    }


                }

            }
            else
            {
                if (Application.Current.Properties.ContainsKey("IsAuthenticate"))
                {
                    Application.Current.Properties.Remove("IsAuthenticate");
                    Application.Current.Properties.Remove("UserName");
                    Application.Current.Properties.Remove("MobileNumber");
                    Application.Current.Properties.Remove("UserEmail");
                    Application.Current.Properties.Remove("UserPicture");
                    Application.Current.Properties["IsMobileCode"] = false;
                    Application.Current.Properties["IsAuthenticate"] = false;
                    Application.Current.Properties["UserName"] = "Guest";
                    Application.Current.Properties["UserPicture"] = "Guest_Icon.png";
                }
                // No auth keys at all, so the guest layout is shown.
                UserName.Text = "Guest";

                LoginBtn.IsVisible = true;
                LogOutBtn.IsVisible = false;
                OrdersBtn.IsVisible = false;
                ProfileBtn.IsVisible = false;
            }

            // Runs after all branches and overrides them when the stored flag is false. After a
            // logout the properties hold IsAuthenticate=false, so the first branch does nothing
            // and this block shows the guest header and buttons.
            if (Application.Current.Properties.ContainsKey("IsAuthenticate"))
            {
                if(Convert.ToBoolean(Application.Current.Properties["IsAuthenticate"])==false)
                {
                    UserName.Text = "Guest";

                    LoginBtn.IsVisible = true;
                    LogOutBtn.IsVisible = false;
                    OrdersBtn.IsVisible = false;
                    ProfileBtn.IsVisible = false;

                }
            }


            // Drawer order: Home, Wish List, one entry per fetched category, then six web-page
            // entries.
            menulist = new List<MasterPageItem>();

            var page1 = new MasterPageItem() { ItemID = 1, Title =  "Home", Icon = "Popular.png", TargetType = typeof(LandingPage) };
            menulist.Add(page1);
            menulist.Add(new MasterPageItem() { ItemID = 2, Title = "Wish List", Icon = "wishlist.png", TargetType = typeof(WishList) });
           
            try
            {
                // Task.Run(...).Result blocks the constructor until the API returns. A failure
                // surfaces as an AggregateException caught below, leaving only the fixed entries
                // in the drawer.
                tempdata = Task.Run(() => _apiCategory.GetCategoryByParentIDJSON("2")).Result;
                if(tempdata!=null)
                {
                    foreach ( var m in tempdata.ToList())
                    {
                        // getpage maps a category to CategoryPage when children is non-null, else
                        // SearchPage. The args (name, id as a string) are later passed to that
                        // page's constructor by Activator. ItemID is the category id, so it can
                        // equal one of the fixed IDs 1–8.
                        menulist.Add(new MasterPageItem() { ItemID = m.id, Title = m.name, Icon = "todo16.png", TargetType = getpage(m.children), args = new object[] { m.name, m.id.ToString() } });
                    }
                }
                
            }
            catch (Exception e)
            {
                System.Console.WriteLine("//----- Error:" + e.Message.ToString());
            }
            // getUrlpage returns ExternalLinkWebViewPage for any non-null title. The args are the
            // page title and the address the web view loads.
            menulist.Add(new MasterPageItem() { ItemID = 3, Title = "Delivery Location", Icon = "deliverylocation.png", TargetType = getUrlpage("Delivery Location"), args = new object[] { "Delivery Location", AppConfiguration.SiteAddress } });
            
            menulist.Add(new MasterPageItem() { ItemID = 4, Title = "Terms & Conditions", Icon = "termsandconditions.png", TargetType = getUrlpage("Terms & Conditions"), args = new object[] { "Terms & Conditions", AppConfiguration.SiteAddress + "terms-and-conditions/" } });
            menulist.Add(new MasterPageItem() { ItemID = 5, Title = "Return & Refund Policy", Icon = "refundpolicy.png", TargetType = getUrlpage("Return & Refund Policy"), args = new object[] { "Return & Refund Policy", AppConfiguration.SiteAddress + "return-refund-policy" } });
            menulist.Add(new MasterPageItem() { ItemID = 6, Title = "Privacy policy", Icon = "Privacypolicy.png", TargetType = getUrlpage("Privacy policy"), args = new object[] { "Privacy policy", AppConfiguration.SiteAddress + "privacy-policy-cookie-restriction-mode/" } });
            menulist.Add(new MasterPageItem() { ItemID = 7, Title = "About Us", Icon = "aboutus2.png", TargetType = getUrlpage("About Us"), args = new object[] { "About Us", AppConfiguration.SiteAddress + "about-us/" } });
            menulist.Add(new MasterPageItem() { ItemID = 8, Title = "Contact Us", Icon = "contact_us.png", TargetType = getUrlpage("Contact Us"), args = new object[] { "Contact Us", AppConfiguration.SiteAddress + "contact/" } });

            // Assigned after the list is complete. Entries added to menulist later would not
            // refresh the list view, because List<T> raises no change events.
            navigationDrawerList.ItemsSource = menulist;
            
            if (Application.Current.Properties.ContainsKey("from_page"))
            {
                _frompage = Application.Current.Properties["from_page"].ToString();
            }

            // The key is removed first, so only the first construction after a mobile login opens
            // the drawer (IsPresented = true). Later instances take the else path.
            if (_frompage == "MobileLogin")
            {
                Application.Current.Properties.Remove("from_page");
                Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(LandingPage)));
                IsPresented = true;
            }
            else
            {
                Detail = new NavigationPage((Page)Activator.CreateInstance(typeof(LandingPage)));
            }
            Master.IconImageSource = "ic_menu.png";
            // On UWP the drawer is forced to overlay the detail instead of using the platform
            // default.
            if (Device.RuntimePlatform == "UWP")
            {
                MasterBehavior = MasterBehavior.Popover;
            }
            // Shows the installed version from Xamarin.Essentials version tracking, e.g. "V 1.2".
            Version.Text = "V " + VersionTracking.CurrentVersion;

        }

        /// <summary>
        /// Runs on every appearance, so the update prompt can show again each time the page
        /// reappears while the app is outdated. AppUpdateChecker is not awaited.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            Preferences.Set("PageType", "0");
            AppUpdateChecker();
        }

        /// <summary>
        /// SystemPreferred opens the address in an in-app browser where the platform supports one.
        /// </summary>
        private async void OpenBrowser(string url)
        {
            await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
        }

        /// <summary>
        /// async void, so an exception from the store lookup, for example when offline, is caught
        /// and logged here. The version and AppVersion values are fetched but not used.
        /// </summary>
        public async void AppUpdateChecker()
        {
            try
            {
                // Compares the installed version with the one listed in the platform store. This
                // needs network access, and a failure lands in the catch below.
                var isLatest = await Plugin.LatestVersion.CrossLatestVersion.Current.IsUsingLatestVersion();
                var version = await Plugin.LatestVersion.CrossLatestVersion.Current.GetLatestVersionNumber();
                var AppVersion = Plugin.LatestVersion.CrossLatestVersion.Current.InstalledVersionNumber;

                if (!isLatest)
                {
                    // The prompt appears only when the installed version is older. "No" just
                    // closes it, and nothing is stored.
                    bool answer = await DisplayAlert("Shopper New Version", "There is a new version of this app available. Would you like to update now?", "Yes", "No");

                    if (answer)
                    {
                        string url = string.Empty;
                        // The current region's code, lowercased, becomes part of the iOS store
                        // path; region "US" gives "us".
                        var country = RegionInfo.CurrentRegion.Name.ToLower();

                        if (Device.RuntimePlatform == Device.Android)
                        {
                            url = @"https://play.google.com/store/apps/details?id=com.companyname.calmeto";
                        }
                        else if (Device.RuntimePlatform == Device.iOS)
                        {
                            url = @"https://itunes.apple.com/" + country + "/app/contractor-action-solution/id1039202852?mt=8";
                        }
                        // On a platform other than Android or iOS the url stays empty, and no
                        // browser is opened.
                        if (!string.IsNullOrEmpty(url))
                            await Browser.OpenAsync(url, BrowserLaunchMode.External);
                    }

                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("//----- Error:" + e.Message.ToString());
            }
        }

        /// <summary>
        /// Opens the platform rating flow through DependencyService. Get returns null when no
        /// IAppRating implementation is registered, and then RateApp throws.
        /// </summary>
        public async void ReviewOurApp()
        {

            if (await DisplayAlert("Review Our App", "If you enjou using Shopper App, would you mind taking a moment to rate it? It won't take more than a minute. Thanks for your support!", "Rate Shopper", "No, Thanks"))
            {
                DependencyService.Get<IAppRating>().RateApp();
            }        
        }

        /// <summary>
        /// Only a null check: an empty children string still yields CategoryPage. For example ""
        /// gives CategoryPage, and null gives SearchPage.
        /// </summary>
        public static Type getpage(String children)
        {
            Type Pagetype = typeof(SearchPage);
            if (children != null)
            {
                Pagetype = typeof(CategoryPage);
            }
            return Pagetype;
        }

        /// <summary>
        /// Every call in this file passes a non-null title, so here it always returns
        /// ExternalLinkWebViewPage.
        /// </summary>
        public static Type getUrlpage(String Pagename)
        {
            Type Pagetype = typeof(SearchPage);
            if (Pagename != null)
            {
                Pagetype = typeof(ExternalLinkWebViewPage);
            }
            return Pagetype;
        }

        /// <summary>
        /// Blocks on .Result until the count query finishes. Any stored address makes it true.
        /// </summary>
        public bool HasAddress()
        {
            if (_addressDatabase.GetTotalCountAsync().Result > 0)
            {
                return true;
            }

            return false;
        }

        void OnMenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises this event again with a null item, which
            // the early return ignores.
            var item = (MasterPageItem)e.SelectedItem;
            // Cleared at once, so tapping the same entry again selects it again.
            if (item == null) return;
            navigationDrawerList.SelectedItem = null;
            // CreateInstance needs a constructor matching item.args. Home and Wish List have null
            // args, which selects the parameterless constructor. Category entries need a (string,
            // string) constructor.
            Type page = item.TargetType;
            // A new NavigationPage replaces the whole back stack on every selection.
            Detail = new NavigationPage((Page)Activator.CreateInstance(page,item.args));
            // Closes the drawer once the new detail is shown.
            IsPresented = false;

        }

        /// <summary>
        /// With stored addresses, the loop leaves the label on the last address's first name;
        /// addresses "A" then "B" give "B". With none, the label shows the passed value, which is a
        /// mobile number or a stored name.
        /// </summary>
        public async Task<string> GetUserName(string HasMobileNumber)
        {
            string userName = "";
            List<CustomerAddresss> _address = await _addressDatabase.GetItemsAsync();

            if (_address.Count > 0)
            {
                foreach (CustomerAddresss _customeradd in _address)
                {
                    userName = _customeradd.FirstName;
                    UserName.Text = _customeradd.FirstName;
                }
            }
            else
            {
                userName = HasMobileNumber;
                UserName.Text = HasMobileNumber;
            }




            return userName;
        }

        /// <summary>
        /// Opens login as a modal page over the whole shell, wrapped so it gets its own navigation
        /// bar.
        /// </summary>
        private async void LoginBtn_Clicked(object sender, EventArgs e)
        {
            var registerPage = new NavigationPage(new MobileLogin());

            await Navigation.PushModalAsync(registerPage);
        }

        /// <summary>
        /// Replaces the whole app root, not just the detail, with the no-connection page when the
        /// device reports no connection.
        /// </summary>
        private void CheckConnection()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                Application.Current.MainPage = new NavigationPage(new NoConnectionPage());
            }
        }
        /// <summary>
        /// Each call adds another handler to the global connectivity event. None is removed in this
        /// file, so repeated calls replace the root once per handler on each disconnect.
        /// </summary>
        public void CheckWifiContinuously()
        {
            CrossConnectivity.Current.ConnectivityChanged  +=
                    (object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs args) =>
                    {
                        if (!args.IsConnected)
                        {

                            Application.Current.MainPage = new NavigationPage(new NoConnectionPage());
                        }

                    };
        }

        /// <summary>
        /// Profile opens modally, and the drawer is set open so it is showing when the modal is
        /// dismissed.
        /// </summary>
        private  async void ProfileBtn_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NavigationPage(new ProfilePage()));
            IsPresented = true;
        }
        private async void LogOutBtn_Clicked(object sender, EventArgs e)
        {

            // Declared outside the try so the finally block can tell whether the user confirmed.
            bool logOut = false;

            try
            {
                logOut = await DisplayAlert("", "Are you wish to logout?", "Yes", "No");
                System.Console.WriteLine("//---------- Mess: " + logOut.ToString());

                if (logOut)
                {
                    LocalLogin _customer = new LocalLogin();

                    // The loop keeps a copy of only the last stored login. With no stored login,
                    // _customer stays an empty LocalLogin and is still passed to DeleteItemAsync
                    // below.
                    List<LocalLogin> _localCustomer = await _loginDatabase.GetItemsAsync();
                    if (_localCustomer.Count > 0)
                    {
                        foreach (var _customertemp in _localCustomer)
                        {
                            _customer = new LocalLogin()
                            {
                                LocalLoginID = _customertemp.LocalLoginID,
                                CustomerID = _customertemp.CustomerID,
                                Group_id = _customertemp.Group_id,
                                FirstName = _customertemp.FirstName,
                                LastName = _customertemp.LastName,
                                Email = _customertemp.Email,
                                Gender = _customertemp.Gender
                            };
                        }
                    }


                    // Each address is deleted through a new object that carries only its ID, so
                    // the delete is keyed on ID alone.
                    List<CustomerAddresss> _customeraddress = await _addressDatabase.GetItemsAsync();
                    if (_customeraddress.Count > 0)
                    {
                        foreach (var _customeradd in _customeraddress)
                        {
                            CustomerAddresss _shippingAddress = new CustomerAddresss() { ID = _customeradd.ID };
                            await _addressDatabase.DeleteItemAsync(_shippingAddress);
                        }
                    }


                    // Resets the auth properties to guest values, leaving IsAuthenticate=false,
                    // which the new page's constructor reads as the guest state.
                    if (Application.Current.Properties.ContainsKey("IsAuthenticate"))
                    {
                        Application.Current.Properties.Remove("IsAuthenticate");
                        Application.Current.Properties.Remove("UserName");
                        Application.Current.Properties.Remove("MobileNumber");
                        Application.Current.Properties.Remove("UserEmail");
                        Application.Current.Properties.Remove("UserPicture");
                        Application.Current.Properties["IsMobileCode"] = false;
                        Application.Current.Properties["IsAuthenticate"] = false;
                        Application.Current.Properties["UserName"] = "Guest";
                        Application.Current.Properties["UserPicture"] = "Guest_Icon.png";
                    }

                    // The login record is deleted only after the addresses and properties are
                    // cleared. The new MainPage then rebuilds the header and menu from that state.
                    await _loginDatabase.DeleteItemAsync(_customer);
                    Application.Current.MainPage = new MainPage();
                    IsPresented = false;
                }

            }
            catch (Exception es)
            {
                System.Console.WriteLine("//---------- Logout Error: " + es.Message.ToString());
            }

            finally
            {
                // Repeats the reset whenever logout was confirmed. If an exception stopped the try
                // before its own reset, the properties are still cleared. After a normal run the
                // key exists with false, so the same values are written again.
                if (logOut && Application.Current.Properties.ContainsKey("IsAuthenticate"))
                {
                    Application.Current.Properties.Remove("IsAuthenticate");
                    Application.Current.Properties.Remove("UserName");
                    Application.Current.Properties.Remove("MobileNumber");
                    Application.Current.Properties.Remove("UserEmail");
                    Application.Current.Properties.Remove("UserPicture");
                    Application.Current.Properties["IsMobileCode"] = false;
                    Application.Current.Properties["IsAuthenticate"] = false;
                    Application.Current.Properties["UserName"] = "Guest";
                    Application.Current.Properties["UserPicture"] = "Guest_Icon.png";
                }
            }
            

        }

        /// <summary>
        /// PhoneDialer.Open throws on devices without a dialer. The exception is caught and logged,
        /// so the tap does nothing there.
        /// </summary>
        private void PhoneCall_Clicked(object sender, EventArgs e)
        {
            try
            {
                PhoneDialer.Open("+8800000000000");
            }
                catch(Exception es)
                {
                System.Console.WriteLine("///------------ Error --:" + es.Message.ToString());
            }
           
        }
        /// <summary>
        /// Orders open modally, and the drawer is left open for when the modal is closed.
        /// </summary>
        private async void OrdersBtn_Clicked(object sender, EventArgs e)
        {

            await Navigation.PushModalAsync(new NavigationPage(new MyOrdersPage()));
            IsPresented = true;
        }

        /// <summary>
        /// Always returns false. The login query is started on a worker thread, but its result is
        /// neither awaited nor read.
        /// </summary>
        public bool CheckLoginExist()
        {
            bool hasExist = false;
            Task.Run(() => _loginDatabase.GetItemsAsync());

            return hasExist;
        }

        /// <summary>
        /// Opens the invoice payment form in the in-app web view as a modal page, using the
        /// configured invoice address plus a fixed query.
        /// </summary>
        private async void PlayOnline_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NavigationPage(
                        new ExternalLinkWebViewPage(@"Pay online via SSLCommerz",
                         AppConfiguration.InvoiceAddress + "invoice-form?refer=YOUR_INVOICE_REFERENCE")));
        }
    }
}
