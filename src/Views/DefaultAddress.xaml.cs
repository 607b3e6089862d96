/*
 * Shows the customer's saved addresses through a view model that reloads each time the page
 * appears, and opens modal pages to add or edit an address. Placing an order opens the
 * confirmation page when the cart has items; otherwise the app goes back to a new main page.
 */
using Microsoft.AppCenter.Crashes;
using System;
using CalmeTo.Data;
using CalmeTo.Models;
using CalmeTo.Services;
using CalmeTo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DefaultAddress : ContentPage
    {
        public string city, address;
        private CartDatabase _cartDatabase = new CartDatabase();
        private DataServiceAPI _apiCategory = new DataServiceAPI();
        LoginDatabase loginDatabase = new LoginDatabase();
        public int localloginid;
        public DefaultAddress()
        {
            InitializeComponent();
            BindingContext = new DefaultAddressViewModel();
        }

        protected override async void OnAppearing()
        {
            // These preference values are written again on every appearance, not just once at
            // construction.
            base.OnAppearing(); Preferences.Set("PageType", "1");
            Preferences.Set("PageFrom", "child");
            ((DefaultAddressViewModel)BindingContext).LoadItems();
            var logins = await loginDatabase.GetItemsAsync();
            // Each pass overwrites the field, so it ends up holding the last row's LocalLoginID;
            // with no rows it keeps its earlier value, which starts at 0.
            foreach (var item in logins)
            {
                localloginid = item.LocalLoginID;
            }
        }

        private async void btnChangeAddress_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new NavigationPage(new AddAddress()));

        }

        private async void ItemsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        private async void Edit_Clicked(object sender, EventArgs e)
        {
            var senderButton = sender as Button;
            // The button's CommandParameter is expected to be the bound address; the as-cast gives
            // null for any other type.
            var item = senderButton.CommandParameter as CustomerAddresss;
            EditAddress editAddress = new EditAddress(item);
            await Navigation.PushModalAsync(new NavigationPage(editAddress));

        }

        private async void btnPlaceOrder_Clicked(object sender, EventArgs e)
        {
            try
            {
                var lst = await _cartDatabase.GetItemsAsync();
                // Only a cart with at least one item goes on to confirmation.
                if (lst.Count > 0)
                {
                    await Navigation.PushModalAsync(new NavigationPage(new ConfirmOrderPage()));
                }
                else
                {
                    // Replacing MainPage drops the whole current navigation stack, this page
                    // included.
                    Application.Current.MainPage = new MainPage();
                }
            }
            catch (Exception ex)
            {
                // Failures are only written to the console; the user sees nothing.
                System.Console.WriteLine("//------------ Error ---: " + ex.Message.ToString());
            }
        }

        async void OnDismissButtonClicked(System.Object sender, System.EventArgs args)
        {
            // Closes the topmost modal page, which is this page when it was pushed modally.
            await Navigation.PopModalAsync();
        }
    }
}
