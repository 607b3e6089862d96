/*
 * Lets the user enter a new delivery address, prefilling the mobile number and email from
 * application properties and defaulting the city and country picker. The constructor also reads
 * from_page, which later decides how the back button leaves the page. OnAppearing records
 * page-type preferences each time the page shows. Email and phone helpers check input format, the
 * email one by parsing and the phone one by a pattern.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using CalmeTo.Helpers;
using CalmeTo.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CalmeTo.Data;
namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddAddress : ContentPage
    {
        DataServiceAPI _apiCategory = new DataServiceAPI();

        LoginDatabase _loginDatabase = new LoginDatabase();
        AddressDatabase _addressDatabase = new AddressDatabase();
        /// <summary>
        /// Only group_id is set to 1 here; the other three fields start at 0.
        /// </summary>
        public int cusmoter_id, default_billing, default_shipping, group_id = 1;
        public string region_code = "BD-CHI";
        /// <summary>
        /// Only _frompage starts as an empty string; the other four fields start null.
        /// </summary>
        public string email, street, phone, city, _frompage = "";
        public string firstname;
        public string lastname;
        public string region = "Chittagong";
        public int region_id = 577;
        public string country_id = "BD";
        public string postcode = "4000";
        public int LocalID;
        /// <summary>
        /// These timestamps are taken when the page object is built, as current-culture text.
        /// </summary>
        public string created_at =  DateTime.Now.ToString();
        public string updated_at = DateTime.Now.ToString();
        public string created_in = DateTime.Now.ToString();
        public int store_id = 6;
        public int website_id = 1;
        public int address_id;
        public int gender;



        public AddAddress()
        {
            InitializeComponent();

            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("MobileNumber"))
            {
                MobileNumber.Text = Xamarin.Forms.Application.Current.Properties["MobileNumber"].ToString();
            }

            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("UserEmail"))
            {
                Email.Text = Xamarin.Forms.Application.Current.Properties["UserEmail"].ToString();
            }

            // Without this key _frompage stays empty, so the back button takes the modal pop
            // branch.
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("from_page"))
            {
                _frompage = Xamarin.Forms.Application.Current.Properties["from_page"].ToString();
            }

            City.Text = "Chittagong";
            CountryPicker.SelectedIndex = 0;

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

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Preferences.Set("PageType", "1");
            Preferences.Set("PageFrom", "child");
        }

        public static bool IsPhoneNumber(string number)
        {
            // For example, "+8801712345678" and "01712345678" both match (optional +88 and 0, then
            // 1, 7 and eight digits), while "0171234567" has only seven digits and fails.
            return System.Text.RegularExpressions.Regex.Match(number, @"^\+?(88)?0?1[56789][0-9]{8}\b$").Success;
        }
        private async void ImgBack_Clicked(object sender, EventArgs e)
        {
            // Coming from order confirmation, a CartPage is inserted beneath this page in its
            // navigation stack, so that closing it leads to the cart, and from_page is dropped.
            if (_frompage == "ConfirmOrder")
            {
                Navigation.InsertPageBefore(new CartPage(), this);
                Xamarin.Forms.Application.Current.Properties.Remove("from_page");
                await Navigation.PopAsync();
            }
            else
            {
                await Navigation.PopModalAsync();
            }
               
        }

       
    }

  



}
