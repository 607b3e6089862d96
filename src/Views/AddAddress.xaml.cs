using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using CalmeTo.Dependency;
using CalmeTo.Helpers;
using CalmeTo.Model;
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
        /// Only group_id is initialised to 1 here; the other three fields in this declaration start
        /// at 0.
        /// </summary>
        public int cusmoter_id, default_billing, default_shipping, group_id = 1;
        public string region_code = "BD-CHI";
        /// <summary>
        /// _frompage stays empty unless the "from_page" property is set, which makes the back
        /// button simply close the page.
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
        /// These timestamps are taken once when the page is created and use the device's current
        /// culture format.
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

            // Mobile number and e-mail are prefilled from the application properties when they are
            // present.
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("MobileNumber"))
            {
                MobileNumber.Text = Xamarin.Forms.Application.Current.Properties["MobileNumber"].ToString();
            }

            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("UserEmail"))
            {
                Email.Text = Xamarin.Forms.Application.Current.Properties["UserEmail"].ToString();
            }

            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("from_page"))
            {
                _frompage = Xamarin.Forms.Application.Current.Properties["from_page"].ToString();
            }

            // City and country are prefilled, while region, region_id and postcode stay fixed in
            // the fields and are sent as they are, whatever the user enters.
            City.Text = "Chittagong";
            CountryPicker.SelectedIndex = 0;

        }

        /// <summary>
        /// The address must parse and also round-trip unchanged, so input that MailAddress accepts
        /// but normalizes, such as one with a display name, is rejected.
        /// </summary>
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
            // Marks this as a child page each time it becomes visible.
            Preferences.Set("PageType", "1");
            Preferences.Set("PageFrom", "child");
        }

        public static bool IsPhoneNumber(string number)
        {
            // Accepts an optional "+", an optional "88", an optional "0", then "1", one of 5–9 and
            // eight more digits, e.g. "01712345678" or "+8801712345678"; anything else fails.
            return System.Text.RegularExpressions.Regex.Match(number, @"^\+?(88)?0?1[56789][0-9]{8}\b$").Success;
        }
        private async void BtnSubmit_Clicked(object sender, EventArgs e)
        {

            if (string.IsNullOrEmpty(FirstName.Text))
            {
                notifyuser.show(StaticStringValues.FirstNameIsRequired, 2000);
                FirstName.Focus();
                return;
            }

            if (string.IsNullOrEmpty(LastName.Text))
            {
                notifyuser.show(StaticStringValues.LastNameIsRequired, 2000);
                LastName.Focus();
                return;
            }

            if (string.IsNullOrEmpty(MobileNumber.Text))
            {
                notifyuser.show(StaticStringValues.MobileNumberIsRequired, 2000);
                MobileNumber.Focus();
                return;
            }

            if (!IsPhoneNumber(MobileNumber.Text))
            {
                notifyuser.show(StaticStringValues.InvalidMobileNumber, 2000);
                MobileNumber.Focus();
                return;
            }

            if (string.IsNullOrEmpty(Email.Text))
            {
                notifyuser.show(StaticStringValues.EmailIsRequired, 2000);
                Email.Focus();
                return;
            }

            // Unlike the other checks, an invalid e-mail does not move focus to the field.
            if (!IsValidEmail(Email.Text))
            {
                notifyuser.show(StaticStringValues.InvalidEmail, 2000);
                return;
            }

            if (string.IsNullOrEmpty(Password.Text))
            {
                notifyuser.show(StaticStringValues.PleaseEnterYourPassword, 2000);
                Password.Focus();
                return;
            }

            // Index 0 of both pickers counts as "nothing chosen", so the first item of each list
            // must stay a placeholder; the constructor sets CountryPicker to 0, so a country must
            // always be picked.
            if (GenderPicker.SelectedIndex == 0)
            {
                notifyuser.show(StaticStringValues.PleaseSelectYourGender, 2000);
                return;
            }

            if (string.IsNullOrEmpty(Address.Text))
            {
                notifyuser.show(StaticStringValues.StreetAddIsRequired, 2000);
                Address.Focus();
                return;
            }

            if (string.IsNullOrEmpty(City.Text))
            {
                notifyuser.show(StaticStringValues.PleaseEnterYourCity, 2000);
                City.Focus();
                return;
            }

            if (string.IsNullOrEmpty(Province.Text))
            {
                notifyuser.show(StaticStringValues.Province, 2000);
                Province.Focus();
                return;
            }

            if (CountryPicker.SelectedIndex == 0)
            {
                notifyuser.show(StaticStringValues.PleaseSelectYourCountry, 2000);
                return;
            }

            try
            {
                var firstname = FirstName.Text.Trim();
                var lastname = LastName.Text.Trim();
                // The "88" prefix is added only when CheckNetwork returns true, so the number sent
                // depends on that check rather than on what was typed; an input already starting
                // with "88" would get it twice.
                var mobileNumber = Xamarin.Forms.DependencyService.Get<INetworkCheck>().CheckNetwork() ? "88" + MobileNumber.Text.Trim() : MobileNumber.Text.Trim();
                var email = Email.Text.Trim();
                var password = Password.Text.Trim();
                var street = Address.Text.Trim();
                var cityname = "";
                var ProvinceName = Province.Text.Trim();
                // cityname is always empty here, so the stored map address is "," followed by the
                // province, e.g. ",Pahartali".
                var Mapaddress = cityname + ',' + ProvinceName;

                // Any saved map address is dropped and the properties are persisted before the
                // request, so it is gone even when the request then fails.
                if (Xamarin.Forms.Application.Current.Properties.ContainsKey("MapAddress"))
                {
                    Xamarin.Forms.Application.Current.Properties.Remove("MapAddress");
                    await Xamarin.Forms.Application.Current.SavePropertiesAsync();
                }
                // add address
                var resultCustomer = await _apiCategory.AddCusmoterAddress(mobileNumber, email, password, firstname, lastname, country_id, City.Text, ProvinceName, this.region_id, "", street, postcode);
                // A non-null result whose response_status is false shows no notice at all.
                if (resultCustomer != null)
                {
                    if (resultCustomer.response_status == true)
                    {
                        // The server's response_message is used as both the address id and the
                        // customer id of the local record; this runs only when the service reports
                        // success.
                        var resultAddress = await _addressDatabase.AddCustomerAddress(new Model.Address.Addresses
                        {
                            address_id = resultCustomer.response_message,
                            firstname = firstname,
                            lastname = lastname,
                            company = "",
                            street = street,
                            postcode = postcode,
                            country_id = country_id,
                            region = region,
                            region_id = region_id,
                            city = City.Text,
                            telephone = mobileNumber,
                            email = email,
                            province = ProvinceName,
                            gender = gender,
                            customer_id = resultCustomer.response_message,
                            map_address = Mapaddress,
                        });
                        // This repeats the earlier null check on resultCustomer, not on
                        // resultAddress, so the success notice shows whatever the local insert
                        // returned.
                        if (resultCustomer != null)
                        {
                            notifyuser.show(StaticStringValues.DoneSuccessfully, 2000);
                            if (Device.RuntimePlatform == Device.Android)
                                await Xamarin.Forms.DependencyService.Get<IToastMessage>().Show(StaticStringValues.AddDefault);
                        }
                        else
                        {
                            notifyuser.show("Something Wrong! Try Again", 2000);
                        }
                    }
                }
                else
                {
                    notifyuser.show("Something Wrong! Try Again", 2000);
                }
            }
            catch (Exception c)
            {
                notifyuser.show(StaticStringValues.SomethingWentWrongTryAgain, 3000);
                notifyuser.show(StaticStringValues.SomethingWentWrongTryAgain, 3000);
            }
        }

        private async void ImgBack_Clicked(object sender, EventArgs e)
        {
            // Coming from order confirmation, a CartPage is inserted beneath this page so that
            // closing it leads to the cart.
            if (_frompage == "ConfirmOrder")
            {
                Navigation.InsertPageBefore(new CartPage(), this);
                await Navigation.PopModalAsync();
            }
            else
            {
                await Navigation.PopModalAsync();
            }
               
        }

       
    }

  



}
