/*
 * Sets up the application root: the constructor picks the first page from the current connectivity
 * and then replaces MainPage on every connectivity change. It also hooks push-notification events
 * so that receiving a notification vibrates and deleting one cancels the vibration. A static cart
 * database is created on first use and shared, and App Center starts when the app starts.
 * PromptToConfirmExit is a getter with side effects: it first trims the navigation stack and then
 * reports whether the visible page sits at the root of its stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalmeTo.Data;
using CalmeTo.Models;
using Plugin.FirebasePushNotification;
using DLToolkit.Forms.Controls;
using Xamarin.Essentials;

namespace CalmeTo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {

        #region Declaring variables

        public List<ChildrenData> tempdata;

        public bool PromptToConfirmExit
        {
            get
            {
                bool IsMain = false;

                // Index of the top page. The loop below visits every page beneath it, from the one
                // just under the top down to the root.
                var CurrentStack = Application.Current.MainPage.Navigation.NavigationStack.Count - 1;

                for (var i = 1; i <= CurrentStack; i++)
                {
                    // Removing from the highest index downward keeps the lower indices valid. For
                    // example, with [A, OTPMobileLogin, B, C], B is removed, then OTPMobileLogin
                    // is kept, then A is removed. C stays on top.
                    if(Application.Current.MainPage.Navigation.NavigationStack[CurrentStack - i].GetType().Name != "OTPMobileLogin")
                    {
                        Application.Current.MainPage.Navigation.RemovePage(Application.Current.MainPage.Navigation.NavigationStack[CurrentStack - i]);
                    }
                }

                // A bare ContentPage has no stack to go back through, so it always counts as the
                // root.
                if (MainPage is ContentPage)
                {
                    IsMain = true;
                }
                else if (MainPage is NavigationPage navigationpage)
                {

                    // When tabs sit inside a navigation page, the root test uses the stack of the
                    // selected tab.
                    if (navigationpage.CurrentPage is TabbedPage tabbedpage && tabbedpage.CurrentPage is NavigationPage implmenationpage)
                    {
                        IsMain = implmenationpage.Navigation.NavigationStack.Count <= 1;
                    }
                    else
                    {
                        // Both branches treat a stack of one page or fewer as the root.
                        if (navigationpage.CurrentPage is Views.LandingPage)
                        {
                            IsMain = navigationpage.Navigation.NavigationStack.Count <= 1;
                        }
                        else
                        {
                            IsMain = navigationpage.Navigation.NavigationStack.Count <= 1;
                        }
                    }
                }
                else if (MainPage is MasterDetailPage masterdetailpage)
                {
                    // The detail's navigation page holds the pages the user moves through. A count
                    // of 1 or less means it is at its root.
                    var detailpage = masterdetailpage.Detail;
                    IsMain = detailpage.Navigation.NavigationStack.Count <= 1;
                }
                else if (MainPage is TabbedPage tabbedpage)
                {
                    if (tabbedpage.CurrentPage is NavigationPage implmenationpage)
                    {
                        IsMain = implmenationpage.Navigation.NavigationStack.Count <= 1;
                    }
                }


                return IsMain;
            }
        }

        #region Variables for Connectivity
        private static CartDatabase database;
        public static Int32 screenHeight;
        public static Int32 screenWidth;
        #endregion

        #region Constructor
        public App()
        {
            InitializeComponent();
            // The flag is set before any page is built, because CheckConnection creates the first
            // page right after.
            Device.SetFlags(new[] { "Expander_Experimental" });
            FlowListView.Init();
            // MainPage is assigned here, so the app has a page before the connectivity listener is
            // attached.
            CheckConnection();
            CheckWifiContinuously();

            CrossFirebasePushNotification.Current.OnTokenRefresh += (s, p) =>
            {
            };

            CrossFirebasePushNotification.Current.OnNotificationReceived += (s, p) =>
            {
                try
                {
                    // The short vibration is followed by a timed two-second one. Devices without a
                    // vibrator raise FeatureNotSupportedException, which is logged rather than
                    // thrown.
                    Vibration.Vibrate();
                    var duration = TimeSpan.FromSeconds(2);
                    Vibration.Vibrate(duration);
                }
                catch (Xamarin.Essentials.FeatureNotSupportedException ex)
                {
                    // Feature not supported on device
                    System.Console.WriteLine("//--------- Notification vibration Error: " + ex.Message.ToString());
                }
                catch (Exception ex)
                {
                    // Other error has occurred.
                    System.Console.WriteLine("//--------- Notification vibration Error: " + ex.Message.ToString());
                }
            };
            CrossFirebasePushNotification.Current.OnNotificationOpened += (s, p) =>
            {
            };
            CrossFirebasePushNotification.Current.OnNotificationAction += (s, p) =>
            {
            };
            CrossFirebasePushNotification.Current.OnNotificationDeleted += (s, p) =>
            {
                // Stops any vibration still running when the user dismisses a notification.
                Vibration.Cancel();
            };
        }


        public static CartDatabase Database
        {
            get
            {
                // Created on the first read and reused by every later caller through the static
                // field.
                if (database == null)
                {
                    database = new CartDatabase();
                }
                return database;
            }
        }
        #endregion
        #endregion

        #region Methods implementation

        /// <summary>
        /// Registers the Analytics and Crashes services with App Center each time the app starts.
        /// </summary>
        protected override void OnStart ()
		{
            //-------------------APP CENTER ANALYTICS INTEGRATION-------------------
            Microsoft.AppCenter.AppCenter.Start("android=<android-app-secret>;ios=<ios-app-secret>",
            typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Microsoft.AppCenter.Crashes.Crashes));
        }

        protected override void OnSleep()
        {

        }

        protected override void OnResume()
        {
        }

        public bool IsToastExitConfirmation
        {
            // The value is stored in Preferences under its own property name and reads as false
            // until it is first set.
            get => Preferences.Get(nameof(IsToastExitConfirmation), false);
            set => Preferences.Set(nameof(IsToastExitConfirmation), value);
        }

        #endregion

        #region Check connectivity methods
        //--------To Check Connectivity on App Start
        private void CheckConnection()
        {
            //Check for Internet connectivity
            if(!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // The no-connection page is wrapped in a NavigationPage, so it can push further
                // pages.
                MainPage=new NavigationPage(new Views.NoConnectionPage());
            }
            else
            {
                MainPage=new MainPage();
            }
        }

        //--------To Check Connectivity Continuously without restart
        public void CheckWifiContinuously()
        {
            // Each change replaces MainPage with a freshly built page, so the previous navigation
            // state is discarded whether the device goes offline or comes back online.
            Plugin.Connectivity.CrossConnectivity.Current.ConnectivityChanged += (sender, args) =>
            {
                if (!args.IsConnected)
                {
                    MainPage=new NavigationPage(new Views.NoConnectionPage());
                }
                else
                {
                    MainPage=new MainPage();
                }
            };
        }
        #endregion
    }
}
