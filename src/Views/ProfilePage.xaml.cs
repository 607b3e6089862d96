/*
 * Runs the profile screen: the constructor binds a CustomersProfileViewModel, and each time the
 * page appears it writes a preference and has that view model reload the address. Button handlers
 * open the address, order and checkout screens, either pushed on the current navigation stack or
 * shown modally inside their own NavigationPage. Logout asks for confirmation, deletes the stored
 * login and address rows through the database helpers, resets the authentication entries in
 * Application.Current.Properties to guest values and then replaces the root page with MainPage.
 */
using System;
using System.Collections.Generic;

using Plugin.FacebookClient;
using Plugin.GoogleClient;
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
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// Each page instance creates its own database and API helper objects at construction,
        /// before InitializeComponent runs.
        /// </summary>
        CartDatabase _cartDatabase = new CartDatabase();
        DataServiceAPI _apiCategory = new DataServiceAPI();
        LoginDatabase _loginDatabase = new LoginDatabase();
        AddressDatabase _addressDatabase = new AddressDatabase();
        #region Constructor
        public ProfilePage()
        {
            InitializeComponent();
            // The view model is set here, so OnAppearing can cast BindingContext to
            // CustomersProfileViewModel without a null check.
            this.BindingContext = new CustomersProfileViewModel();
        }
        #endregion
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Written on every appearance, so it overwrites whatever value another page stored
            // under this key.
            Preferences.Set("PageType", "1");
            // The stored address is loaded again, so an edit shows on return.
            ((CustomersProfileViewModel)BindingContext).GrabAddress();
        }
        #region Change Address
        async void btnChangeAddress_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new AddAddress());
        }

        async void ItemsListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        async void Edit_Clicked(object sender, EventArgs e)
        {
            // The tapped button's CommandParameter carries the address row that EditAddress
            // receives.
            EditAddress editPage = new EditAddress((sender as Button).CommandParameter as CustomerAddresss);
            await Navigation.PushAsync(editPage);
        }
        async void btnPlaceOrder_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The cart is read when the button is tapped, so the choice below follows the
                // cart's current contents.
                var lstCartItem = await _cartDatabase.GetItemsAsync();
                if (lstCartItem.Count > 0)
                {
                    await Navigation.PushModalAsync(new NavigationPage(new ConfirmOrderPage()));
                }
                else
                {
                    // With an empty cart, no modal page is pushed; the whole navigation stack is
                    // replaced by a new MainPage instead.
                    Application.Current.MainPage = new MainPage();
                }


            }
            catch (Exception exa)
            {

                // Failures are only written to the console, and the user stays on this page.
                Console.WriteLine("//------------ Error ---: " + exa.Message.ToString());
            }
        }
        #endregion
        #region Toolbar ImageButton Methods
        async void OnDismissButtonClicked(object sender, EventArgs args)
        {
            // This handler and ImgBack_Clicked both close the top modal page.
            await Navigation.PopModalAsync();
        }
        async void btnAddressChange_Clicked(object sender, EventArgs e)
        {

            await Navigation.PushModalAsync(new NavigationPage(new DefaultAddress()));
        }

        async void btnOrder_Clicked(object sender, EventArgs e)
        {


            await Navigation.PushModalAsync(new NavigationPage(new MyOrdersPage()));




        }
        async void ImgBack_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopModalAsync();
        }

        async void btnLOGOUT_Clicked(object sender, EventArgs e)
        {
            // Declared outside the try so the finally block can tell whether the user confirmed.
            bool loginDismiss = false;
            try
            {
                loginDismiss = await DisplayAlert("", "Are you wish to logout?", "Yes", "No");
                Console.WriteLine("//---------- Mess: " + loginDismiss.ToString());
                if (loginDismiss)
                {
                    LocalLogin customers = new LocalLogin();
                    var customerdb = await _loginDatabase.GetItemsAsync();
                    if (customerdb.Count > 0)
                    {
                        // Each pass replaces the copy, so only the last login row read is the one
                        // deleted below; with no rows, the default LocalLogin from above is passed
                        // on instead.
                        foreach (var customer in customerdb)
                        {
                            customers = new LocalLogin
                            {
                                LocalLoginID = customer.LocalLoginID,
                                CustomerID = customer.CustomerID,
                                Group_id = customer.Group_id,
                                FirstName = customer.FirstName,
                                LastName = customer.LastName,
                                Email = customer.Email,
                                Gender =  customer.Gender
                            };
                        }
                    }
                    var customerAdd = await _addressDatabase.GetItemsAsync();
                    if (customerAdd.Count > 0)
                    {
                        foreach (var customerAdds in customerAdd)
                        {
                            // Each deletion gets a new object that carries only the stored row's
                            // ID, not the row read from the database.
                            CustomerAddresss customerAdds_d = new CustomerAddresss()
                            {
                                ID = customerAdds.ID
                            };
                            await _addressDatabase.DeleteItemAsync(customerAdds_d);
                        }
                    }

                    // The reset applies only when an authentication entry already exists; it
                    // removes the user keys and then writes guest values.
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


                    await _loginDatabase.DeleteItemAsync(customers);
                    // Replacing MainPage drops the whole navigation stack, including any modal
                    // pages open over this one.
                    Application.Current.MainPage = new MainPage();
                }
            }
            catch (Exception exa)
            {
                Console.WriteLine("//---------- Logout Error: " + exa.Message.ToString());
            }
            finally
            {
                // Runs even after an exception, so a confirmed logout still resets the properties
                // when a database step fails; after a successful try the key is present again with
                // the value false, so the same reset runs a second time.
                if (loginDismiss && Application.Current.Properties.ContainsKey("IsAuthenticate"))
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
        #endregion
    }
}
