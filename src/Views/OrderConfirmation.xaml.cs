/*
 * Shows an order's number and opens a payment gateway page, either on its own after a delay or
 * when the card button is tapped. Both routes show a busy overlay and disable the buttons while
 * the gateway is pushed as a modal inside its own navigation stack. OnAppearing writes two
 * preferences and resets the overlay and buttons every time the page shows.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderConfirmation : ContentPage
    {
        public OrderConfirmation()
        {
            InitializeComponent();
            aiLayout.IsVisible = false;
            ai.IsRunning = false;
            btnVisaCard.IsEnabled = true;
            btnContinueShopping.IsEnabled = true;
        }

        /// <summary>
        /// orderid must be non-null, as ToString is called on it. Only an exact, case-sensitive
        /// match with the default payMethod starts the timed gateway; any other value keeps the
        /// options visible and waits for a tap.
        /// </summary>
        public OrderConfirmation(string orderid, string payMethod = "Pay via SSLCommerz")
        {
            InitializeComponent();
            OrderNumber.Text = orderid.ToString();
            aiLayout.IsVisible = false;
            ai.IsRunning = false;
            btnVisaCard.IsEnabled = true;
            btnContinueShopping.IsEnabled = true;

            if (payMethod == "Pay via SSLCommerz")
            {
                // The options hide at once (so no second gateway can be opened by hand), and the order
                // id shows for five seconds before the gateway opens.
                FramePayMethod.IsVisible = false;
                // Runs on the UI thread so the delayed CallPaymentPage can change controls.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Task.Delay(5000);
                    CallPaymentPage();
                });
            }
        }

        private async void CallPaymentPage()
        {
            aiLayout.IsVisible = true;
            ai.IsRunning = true;
            btnVisaCard.IsEnabled = false;
            btnContinueShopping.IsEnabled = false;

            // The await ends once the modal is pushed, not when it closes, so the lines below run
            // while the gateway is still showing.
            await Navigation.PushModalAsync(new NavigationPage(new PaymentGateWayView()));

            aiLayout.IsVisible = false;
            ai.IsRunning = true;
            btnVisaCard.IsEnabled = true;
            btnContinueShopping.IsEnabled = true;
        }

        /// <summary>
        /// Replacing MainPage discards this page's navigation stack rather than popping back to an
        /// earlier page.
        /// </summary>
        private void btnContinueShopping_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new MainPage();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Preferences.Set("PageType", "1");
            Preferences.Set("PageFrom", "child");
            aiLayout.IsVisible = false;
            ai.IsRunning = false;
            btnVisaCard.IsEnabled = true;
            btnContinueShopping.IsEnabled = true;
        }

        private async void btnVisaCard_Clicked(object sender, EventArgs e)
        {
            aiLayout.IsVisible = true;
            ai.IsRunning = true;
            btnVisaCard.IsEnabled = false;
            btnContinueShopping.IsEnabled = false;

            await Navigation.PushModalAsync(new NavigationPage(new PaymentGateWayView()));

            aiLayout.IsVisible = false;
            ai.IsRunning = true;
            btnVisaCard.IsEnabled = true;
            btnContinueShopping.IsEnabled = true;
        }
    }
}
