/*
 * Binds a new MyOrderViewModel when constructed and handles the order list's taps. Cancel posts
 * the order's entity_id to the API; on success it closes this modal and pushes a fresh copy so the
 * list reloads. Tapping a row opens that order's details modally, and the back image closes this
 * modal.
 */
using System;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using CalmeTo.CustomControls;
using CalmeTo.Data;
using CalmeTo.Models;
using CalmeTo.Services;
using CalmeTo.ViewModels;

namespace CalmeTo.Views
{
    public partial class MyOrdersPage : ContentPage
    {
        DataServiceAPI _apiCategory;
        private readonly LoginDatabase _loginDatabase;
        public string cusEmail;


        MyOrderViewModel viewModel;
        public MyOrdersPage()
        {
            _apiCategory = new DataServiceAPI();
            _loginDatabase = new LoginDatabase();
            cusEmail = "";
            InitializeComponent();
            BindingContext = viewModel = new MyOrderViewModel();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Written on every appearance, so these keys hold the values of whichever page
            // appeared last.
            Preferences.Set("PageType", "1");
            Preferences.Set("PageFrom", "child");
        }


        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            try
            {
                // CommandParameter carries the row's order; a null sender or other type throws
                // here and lands in the catch below.
                MyOrders mm = (sender as Button).CommandParameter as MyOrders;
                var result = await _apiCategory.PostCancelOrderAsync(mm.entity_id.ToString());
                if (result == true)
                {
                    DependencyService.Get<ISnackbar>().ShowSnackbarLong("Order cancel.");
                    await Navigation.PopModalAsync();
                    // Re-opening the page builds a fresh view model, so the list reloads and the
                    // cancelled order shows its new status instead of the stale row. The popped page
                    // has left the app, so the app's navigation opens it.
                    await Application.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(new MyOrdersPage()));
                }
                else
                {
                    DependencyService.Get<ISnackbar>().ShowSnackbarLong("Somethings wrong happened.");
                }
            }
            catch (Exception ex)
            {
                // Failures are only reported to App Center, and the user sees no message, unlike
                // the item-tap handler.
                Crashes.TrackError(ex);
            }
        }

        async void CateogryList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // The NavigationPage wrapper gives the detail page its own navigation stack inside
                // the modal.
                OrderDetailPage detailPage = new OrderDetailPage(e.Item as MyOrders);
                await Navigation.PushModalAsync(new NavigationPage(detailPage));
            }
            catch (Exception exception)
            {
                DependencyService.Get<IMessage>().LongAlert("Error: " + exception.Message.ToString());
            }
        }

        private async void ImgBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }
    }
}
