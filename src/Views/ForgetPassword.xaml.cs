/*
 * Changes a customer's password, given their email, the old password and a new one. The submit
 * handler first checks that all three fields are filled and that the email parses as an address.
 * It then looks the customer up by email through DataServiceAPI and sends both trimmed passwords
 * as a JSON body for that customer id. When the change is sent, the modal closes and the mobile
 * login page is pushed. A failed check shows an alert and leaves the page open, and any exception
 * restores the button and shows a long toast.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using Newtonsoft.Json.Linq;
using CalmeTo.CustomControls;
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
        /// <summary>
        /// Set from the email lookup in the submit handler, then passed as the id for the password
        /// update.
        /// </summary>
        public int cusmoter_id;
        DataServiceAPI _apiCategory = new DataServiceAPI();
        public ForgetPassword()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Both preferences are rewritten every time the page appears, replacing whatever
            // another page stored.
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
                if (!string.IsNullOrWhiteSpace(Email.Text) && !string.IsNullOrWhiteSpace(OldPassword.Text) && !string.IsNullOrWhiteSpace(NewPassword.Text))
                {

                    // Trim is applied for the check only; the lookup below uses the untrimmed
                    // text.
                    bool IsValidEmailIs = IsValidEmail(Email.Text.ToString().Trim());
                    if (IsValidEmailIs == true)
                    {
                        // The button is disabled here and re-enabled only when nothing was sent,
                        // so a second tap can't send a duplicate request.
                        BtnRescueSubmit.IsEnabled = false;
                        BtnRescueSubmit.Text = "Saving";
                        List<Customers> customerdata = await _apiCategory.GetCustomerByEmailAsync(Email.Text);
                        // With zero matches no password change is sent; the shopper is told so.
                        if (customerdata.Count > 0)
                        {
                            // With several matching accounts, the loop leaves the last row's id in
                            // cusmoter_id.
                            foreach (var row in customerdata)
                            {
                                cusmoter_id = row.id;
                            }
                        }
                        else
                        {
                            BtnRescueSubmit.IsEnabled = true;
                            BtnRescueSubmit.Text = "Rescue Me";
                            await DisplayAlert("Alert", "No account has this email.", "OK");
                            return;
                        }
                        JObject contentCustomerPassword = new JObject
                        {
                            ["currentPassword"] = OldPassword.Text.Trim(),
                            ["newPassword"] = NewPassword.Text.Trim()
                        };
                        // Only an exception from this call stops the navigation below and sends
                        // control to the catch block.
                        await _apiCategory.PutCustomersPasswordAsync(contentCustomerPassword.ToString(), cusmoter_id);
                    }
                    else
                    {
                        // The button has not been disabled on this path yet, so nothing needs
                        // restoring before the alert.
                        await DisplayAlert("Alert", "Email not valid.", "OK");
                        return;
                    }
                }
                else
                {
                    await DisplayAlert("Alert", "Please filled up all field.", "OK");
                    return;
                }
                // Runs once the change is sent, so the modal closes; after an alert the page stays
                // for a correction.
                await Navigation.PopModalAsync();
                await Navigation.PushAsync(new MobileLogin());

            }
            catch (Exception eX)
            {
                // Restoring the enabled state and label lets the user retry after any failure in
                // the lookup or the update.
                BtnRescueSubmit.IsEnabled = true;
                BtnRescueSubmit.Text = "Rescue Me";
                Console.WriteLine("//------------ Error ---: " + eX.Message.ToString());
                DependencyService.Get<IMessage>().LongAlert("Error:" + eX.Message);
            }

        }
    }
}
