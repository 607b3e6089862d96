using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    /// <summary>
    /// Where the shopper types the code MobileLogin sent by SMS (kept in "OTPCode"). The right
    /// code signs "MobileNumber" in, as MainPage reads it: IsAuthenticate and IsMobileCode true,
    /// no name, e-mail or picture of an earlier sign-in, and from_page "MobileLogin".
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OTPMobileLogin : ContentPage
    {
        public OTPMobileLogin()
        {
            InitializeComponent();
            if (Application.Current.Properties.ContainsKey("MobileNumber"))
            {
                SentTo.Text = "Sent to " + Application.Current.Properties["MobileNumber"];
            }
        }

        private async void ImgBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        private async void BtnVerify_Clicked(object sender, EventArgs e)
        {
            if (!Application.Current.Properties.ContainsKey("OTPCode")
                || (OTPCode.Text ?? "").Trim() != Application.Current.Properties["OTPCode"].ToString())
            {
                await DisplayAlert("Alert", "The code is not correct.", "Ok");
                return;
            }
            Application.Current.Properties.Remove("OTPCode");
            Application.Current.Properties.Remove("UserName");
            Application.Current.Properties.Remove("UserEmail");
            Application.Current.Properties.Remove("UserPicture");
            Application.Current.Properties["IsAuthenticate"] = true;
            Application.Current.Properties["IsMobileCode"] = true;
            Application.Current.Properties["from_page"] = "MobileLogin";
            Application.Current.MainPage = new MainPage();
        }
    }
}
