using System;
using System.Collections.Generic;
using System.Net.Mail;
using Newtonsoft.Json.Linq;
using CalmeTo.Models;
using CalmeTo.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgetPassword : ContentPage
    {
        public int cusmoter_id;
        DataServiceAPI _apiCategory = new DataServiceAPI();
        public ForgetPassword()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Preferences.Set("PageType", "1");
            Preferences.Set("PageFrom", "child");
        }
        async void ImgBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
        private bool IsValidEmail(string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                // MailAddress accepts forms like a display name plus an address in angle brackets;
                // comparing Address to the input rejects anything but a bare address.
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }
        async void BtnRescueSubmit_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(OldPassword.Text) && !string.IsNullOrWhiteSpace(NewPassword.Text))
                {

                    // Trim is applied for the check only; the lookup below uses the untrimmed
                    // text. Email.Text being null throws here and lands in the catch.
                    bool IsValidEmailIs = IsValidEmail(Email.Text.ToString().Trim());
                    if (IsValidEmailIs == true)
                    {
                        // The button is disabled here and never re-enabled in this method, so a
                        // second tap can't send a duplicate request.
                        BtnRescueSubmit.IsEnabled = false;
                        BtnRescueSubmit.Text = "Saving";
                        List<Customers> customerdata = await _apiCategory.GetCustomerByEmailAsync(Email.Text);
                        // With zero matches cusmoter_id keeps its earlier value, starting at 0,
                        // and the PUT below still goes out with that id.
                        if (customerdata.Count > 0)
                        {
                            // With several matches the last row's id wins.
                            foreach (var row in customerdata)
                            {
                                cusmoter_id = row.id;
                            }
                        }
                        JObject contentCustomerPassword = new JObject
                        {
                            ["currentPassword"] = OldPassword.Text.Trim(),
                            ["newPassword"] = NewPassword.Text.Trim()
                        };
                        await _apiCategory.PutCustomersPasswordAsync(contentCustomerPassword.ToString(), cusmoter_id);
                    }
                    else
                    {
                        await DisplayAlert("Alert", "Email not valid.", "OK");
                    }
                }
                else
                {
                    await DisplayAlert("Alert", "Please filled up all field.", "OK");
                }
                // Runs on every path that doesn't throw, including after either alert, so the
                // modal closes and login opens even when nothing was sent.
                await Navigation.PopModalAsync();
                await Navigation.PushAsync(new MobileLogin());

            }
            catch (Exception eX)
            {
                Console.WriteLine("//------------ Error ---: " + eX.Message.ToString());
            }

        }
    }
}
