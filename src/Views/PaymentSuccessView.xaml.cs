/*
 * Shows the result of an online payment and reports it to the order service. The message passed to
 * the constructor decides the label text and whether the stored order gets its payment method
 * updated or is cancelled. Both requests read the order's entity and increment ids from
 * Application.Current.Properties, so those keys should be set before this page is built. On
 * appearing, the page trims the navigation stack below itself, and its buttons lead back to the
 * order confirmation, the main page or the payment gateway.
 */
using System;
using CalmeTo.Services;
using CalmeTo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentSuccessView : ContentPage
    {
        private DataServiceAPI _apiCategory = new DataServiceAPI();
        public PaymentSuccessView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only the three exact messages below change anything; any other text leaves the label and
        /// card button as the XAML defines them and sends no request.
        /// </summary>
        public PaymentSuccessView(String message)
        {
            InitializeComponent();
            if (message.ToString() == "Payment Success")
            {
                // Runs without await because the method is async void, so the label is set before
                // the request finishes and any error is only logged inside it.
                UpdateOrderPaymentmethod();
                lblStatus.Text = "Online payment successfully done.";
            }
            else if (message.ToString() == "Payment Failed")
            {
                CancelOrderPayment();
                btnVisaCard.IsVisible = false;
                lblStatus.Text = "Payment failed.";
            }
            else if (message.ToString() == "Payment Cancel")
            {
                CancelOrderPayment();
                btnVisaCard.IsVisible = false;
                lblStatus.Text = "Your online payment has been cancel.";
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Preferences.Set("PageType", "1");
            Preferences.Set("PageFrom", "child");

            // Walks downward from the page just below this one (with four pages, indices 2, 1 and
            // 0), removing each page unless its type is named OrderConfirmation.
            int lastIndex = Navigation.NavigationStack.Count - 1;
            for (int i = 1; i <= lastIndex; i++)
            {
                if (Navigation.NavigationStack.Count == 0)
                {
                    return;
                }
                if (Navigation.NavigationStack[lastIndex - i].GetType().Name != "OrderConfirmation")
                {
                    this.Navigation.RemovePage(Navigation.NavigationStack[lastIndex - i]);
                }
            }
        }
        public async void UpdateOrderPaymentmethod()
        {
            try
            {
                // Stays 0 if no entity id was stored, and that 0 is then sent in the request.
                Int32 orderentity_id = 0;
                String increment_id = "";
                if (Application.Current.Properties.ContainsKey("order_entry_id"))
                {
                    orderentity_id = Convert.ToInt32(Application.Current.Properties["order_entry_id"].ToString());
                }
                if (Application.Current.Properties.ContainsKey("order_increment_id"))
                {
                    increment_id = Application.Current.Properties["order_increment_id"].ToString();
                }
                
                // Newtonsoft's parser accepts the single-quoted names and values here, and
                // ToString then writes standard JSON for the PUT body.
                var data = Newtonsoft.Json.Linq.JObject.Parse(
                "{\r\n\"entity\": {'entity_id': " + orderentity_id.ToString()
                + ",'increment_id': '" + increment_id.ToString()
                + "','payment': {'method': 'Pay via SSLCommerz'},}}");

                String parameters = data.ToString();
                var responsePayment = await _apiCategory.PutCustomersOrderAsync(parameters);
                System.Console.WriteLine("//------------ Order Update: ---: "+ responsePayment.ToString());
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("//------------ Order Update: ---: " + ex.Message.ToString());
            }
            
        }

        public async void CancelOrderPayment()
        {
            try
            {
                Int32 orderentity_id = 0;
                String increment_id = "";
                if (Application.Current.Properties.ContainsKey("order_entry_id"))
                {
                    orderentity_id = Convert.ToInt32(Application.Current.Properties["order_entry_id"].ToString());
                }
                if (Application.Current.Properties.ContainsKey("order_increment_id"))
                {
                    increment_id = Application.Current.Properties["order_increment_id"].ToString();
                }
                // Only the entity id is sent; the increment id read above is not used.
                await _apiCategory.PostCancelOrderAsync(orderentity_id.ToString());
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("//------------ Order Cancel: ---: " + ex.Message.ToString());
            }
        }

        private async void ImgBack_Clicked(object sender, EventArgs e)
        {
            // Clearing the stack first leaves the confirmation page directly above the root.
            await Navigation.PopToRootAsync();
            await Navigation.PushAsync(new OrderConfirmation());
        }

        private async void BtnReturnPage_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopToRootAsync();

            // Replacing MainPage discards the navigation stack that was just popped.
            Application.Current.MainPage = new MainPage();
        }

        private async void btnVisaCard_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new PaymentGateWayView());
        }
    }
}
