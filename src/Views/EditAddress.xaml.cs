/*
 * Code-behind for a modal address-editing page: one constructor wraps the given address in an
 * EditCustomerViewModel for binding, appearing stores page state in preferences, and the back
 * image closes the modal.
 */
using Plugin.Connectivity;
using System;
using System.Net.Http;
using CalmeTo.CustomControls;
using CalmeTo.Models;
using CalmeTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditAddress : ContentPage
    {
        public EditAddress()
        {
            InitializeComponent();
            CountryPicker.SelectedIndex = 0;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Written on every appearance, including returns from pages pushed on top, so these
            // preference keys reflect this page whenever it is visible.
            Xamarin.Essentials.Preferences.Set("PageType", "1");
            Xamarin.Essentials.Preferences.Set("PageFrom", "child");
        }

        public EditAddress(CustomerAddresss address)
        {
            InitializeComponent();
            // Bindings reach the address through the view model's customerAddresss property, not
            // the address object directly.
            var Showdata = new EditCustomerViewModel();
            Showdata.customerAddresss = address;

            CountryPicker.SelectedIndex = 0;
            this.BindingContext = Showdata;
        }
        private void BtnSubmit_Clicked(object sender, EventArgs e)
        {
        }


        private async void ImgBack_Clicked(object sender, EventArgs e)
        {
            // Pops the modal stack, so this page must have been opened with PushModalAsync.
            await Navigation.PopModalAsync();
        }
    }
}
