/*
 * Drives a mobile-number login page. It brings the entered number to a 13-character form with an
 * 88 prefix and generates a four-digit one-time PIN. It stores both in the application Properties
 * dictionary, sends the PIN by SMS through DataServiceAPI, and then opens the OTP entry page
 * modally. Other buttons go back or open the alternative login page, and each appearance of the
 * page writes two Preferences values.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CalmeTo.CustomControls;
using CalmeTo.Helpers;
using CalmeTo.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MobileLogin : ContentPage
    {
        /// <summary>
        /// One API client, created with the page and used for the SMS request.
        /// </summary>
        private DataServiceAPI _apiCategory = new DataServiceAPI();
        #region For Get From Below
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Written on every appearance, including when the user comes back from a page pushed
            // from here, so these values are rewritten each time.
            Preferences.Set("PageType", "1");
            Preferences.Set("PageFrom", "child");
        }
        #endregion
        #region ConstructorMethod
        public MobileLogin()
		{
			InitializeComponent ();
            // Prefills the prefix, so typing the remaining eleven characters reaches the
            // 13-character form accepted on submit.
            this.MobileNumber.Text = "88";
        }
        #endregion

        #region ButtonEventMethod
        private async void ImgBack_Clicked(object sender, EventArgs e)
        {
            // Pops the navigation stack first, then closes the modal this page was shown in.
            await Navigation.PopAsync();
            await Navigation.PopModalAsync();
        }
        private async void btnOtherLogin_Clicked(object sender, EventArgs e)
        {
            // Stays disabled until the push completes, so taps during the one-second wait can't
            // open a second page.
            btnOtherLogin.IsEnabled = false;
            await Task.Delay(1000);
            await Navigation.PushModalAsync(new NavigationPage(new OtherLogin()));
            btnOtherLogin.IsEnabled = true;
        }
        private async Task DoNavigationAction()
        {
            await Navigation.PushModalAsync(new NavigationPage(new OtherLogin()), false);
        }
        private async void BtnLoginSubmit_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (MobileNumber.Text != "")
                {
                    string NewMobileNumber = "";
                    string OtpCode = "";
                    // Only 11 or 13 characters are accepted, and the characters are not checked
                    // for digits. An 11-character entry gets 88 prepended, so both cases end at
                    // 13. Any other length, including the prefilled 88 alone, shows the same alert
                    // as an empty field.
                    if (MobileNumber.Text.Length == 13 || MobileNumber.Text.Length == 11)
                    {
                        if (MobileNumber.Text.Length == 11)
                        {
                            NewMobileNumber = "88" + MobileNumber.Text;
                        }
                        else
                        {
                            NewMobileNumber = MobileNumber.Text;
                        }
                        OtpCode = GenerateOtpCode();
                        // Existing entries are replaced, so a repeated submit overwrites the
                        // earlier PIN and number.
                        if (App.Current.Properties.ContainsKey("OTPCode"))
                        {
                            App.Current.Properties.Remove("OTPCode");
                            App.Current.Properties["OTPCode"] = OtpCode;
                        }
                        else
                        {
                            App.Current.Properties["OTPCode"] = OtpCode;
                        }
                        if (App.Current.Properties.ContainsKey("MobileNumber"))
                        {
                            App.Current.Properties.Remove("MobileNumber");
                            App.Current.Properties["MobileNumber"] = NewMobileNumber.ToString();
                        }
                        else
                        {
                            App.Current.Properties["MobileNumber"] = NewMobileNumber.ToString();
                        }
                        var msg = "Your Basket One-Time PIN is " + OtpCode.ToString() + "-Basket. It will expire in 5 minutes.";
                        // Both values are URL-encoded here, so SendSMSAsync receives
                        // already-encoded text.
                        string encodedNumber = System.Web.HttpUtility.UrlEncode(NewMobileNumber);
                        string encodedMessage = System.Web.HttpUtility.UrlEncode(msg);
                        await _apiCategory.SendSMSAsync(encodedNumber, encodedMessage);
                        // Reached only after the SMS call returns without throwing. An exception
                        // skips navigation and shows a long toast with its message instead.
                        await Navigation.PushModalAsync(new NavigationPage(new OTPMobileLogin()));
                    }
                    else
                    {
                        await this.DisplayAlert("Alert", "Please enter your mobile number.", "Ok");
                    }
                }
                else
                {
                    await this.DisplayAlert("Alert", "Please enter your mobile number.", "Ok");
                }
            }
            catch (Exception ex)
            {
                DependencyService.Get<IMessage>().LongAlert("Error: " + ex.Message.ToString());
            }
        }
        private static string GenerateOtpCode()
        {
            byte[] bytes = new byte[4];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }
            // The unsigned value mod 8999 lies in 0..8998, so the PIN lies in 1000..9998 and
            // always has four digits. For example, 20000 % 8999 = 2002, which gives 3002.
            return (1000 + (int)(BitConverter.ToUInt32(bytes, 0) % 8999)).ToString();
        }
        public static bool IsPhoneNumber(string number)
        {
            return Regex.Match(number, @"^(\+[0-13]{13})$").Success;
        }
        #endregion
    }
}
