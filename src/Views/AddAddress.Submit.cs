/*
 * Handles the submit button of the address form. It validates the entries, looks up the shop
 * customer by e-mail, and then either updates that customer or creates a new one through
 * _apiCategory. Values from the lookup fill the page's fields, and the form's entries take over
 * where a stored value is missing or shows as a type name. Those fields feed a JSON request body
 * and are also kept in Application.Current.Properties. The server's reply supplies the saved
 * address, which is written to the local address database before the app resets its main page and
 * opens either the order confirmation page or the profile page modally. Any exception ends in the
 * outer catch, which re-enables the button and shows a toast.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using CalmeTo.CustomControls;
using CalmeTo.Helpers;
using CalmeTo.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    public partial class AddAddress : ContentPage
    {
        /// <summary>
        /// Turns a value into JSON text, with null becoming an empty string, so a missing
        /// created_at is sent as "" instead of failing or producing a null token.
        /// </summary>
        private static string AsText(object value)
        {
            return value == null ? "" : value.ToString();
        }

        /// <summary>
        /// Runs the whole save flow from the button tap. Because it is async void, no caller can
        /// catch its exceptions, so the outer try handles every failure here.
        /// </summary>
        private async void BtnSubmit_Clicked(object sender, EventArgs e)
        {
            try
            {
                // First gate: every listed entry must have non-blank text and a gender must be
                // chosen. Province is not part of this check, though its text is read later as the
                // region. The later checks are nested, so the user sees only the alert for the
                // first rule that fails.
                if (!String.IsNullOrWhiteSpace(FirstName.Text) &&
                    !String.IsNullOrWhiteSpace(LastName.Text) &&                   
                    !String.IsNullOrWhiteSpace(Address.Text) &&
                    !String.IsNullOrWhiteSpace(City.Text) &&
                    !String.IsNullOrWhiteSpace(MobileNumber.Text) &&
                    !String.IsNullOrWhiteSpace(Email.Text) &&
                    GenderPicker.SelectedItem != null)
                {
                    // E-mail and phone are tested in trimmed form by IsValidEmail and
                    // IsPhoneNumber of this class, while the stored and sent values below use the
                    // untrimmed text.
                    if (IsValidEmail(Email.Text.ToString().Trim()))
                    {
                        if (IsPhoneNumber(MobileNumber.Text.ToString().Trim()))
                        {
                            // At least 8 characters are needed: exactly 8 passes, while 7 shows
                            // the criteria alert.
                            if (!String.IsNullOrEmpty(Password.Text) && Password.Text.Length >= 8)
                            {
                                // Needs an uppercase letter, a lowercase letter and a digit
                                // anywhere in the text: "Abcdefg1" passes, while "abcdefg1" fails
                                // for lack of an uppercase letter.
                                if (Password.Text.Any(char.IsUpper) && Password.Text.Any(char.IsLower) && Password.Text.Any(char.IsDigit))
                                {

                                    // From here on the button stays disabled across the awaits, so
                                    // a second tap cannot start a second save. Every failure path
                                    // below sets it back to "Submit".
                                    BtnSubmit.IsEnabled = false;
                                    BtnSubmit.Text = "Saving";
                                    // The e-mail is stored before any network call, so it stays
                                    // saved even when the lookup or the save fails later.
                                    if (Application.Current.Properties.ContainsKey("UserEmail"))
                                    {
                                        Application.Current.Properties.Remove("UserEmail");
                                        Application.Current.Properties["UserEmail"] = Email.Text;
                                    }
                                    else
                                    {
                                        Application.Current.Properties["UserEmail"] = Email.Text;
                                    }

                                    bool exist;
                                    // Looks up the customer by the typed e-mail. A non-empty
                                    // result marks an existing customer to update, and an empty
                                    // one a customer to create.
                                    var res = await _apiCategory.GetCustomerByEmailAsync(Email.Text);

                                    if (res.Count > 0)
                                    {
                                        // Each match and each of its addresses overwrites the same
                                        // page fields, so with several matches or addresses the
                                        // last one wins. A customer with no addresses leaves the
                                        // address fields as they were.
                                        foreach (var item in res)
                                        {

                                            cusmoter_id = item.id;
                                            group_id = item.group_id;
                                            default_billing = item.default_billing;
                                            default_shipping = item.default_shipping;
                                            created_at = item.created_at;
                                            updated_at = item.updated_at;
                                            created_in = item.created_in;
                                            // Where the stored e-mail equals the full type name of
                                            // the entry control, the typed e-mail is used instead.
                                            email = item.email == "CalmeTo.CustomControls.CustomEntry" ? Email.Text.ToString() : item.email;
                                            firstname = item.firstname;
                                            lastname = item.lastname;
                                            // A stored gender of 0 is replaced from the picker:
                                            // "Male" gives 1 and any other choice gives 2. A
                                            // stored 1 or 2 is kept.
                                            gender = item.gender == 0 ? GenderPicker.SelectedItem.ToString() == "Male" ? 1 : 2 : item.gender;
                                            store_id = item.store_id;
                                            website_id = item.website_id;

                                            foreach (var add in item.addresses)
                                            {
                                                address_id = add.address_id;
                                                // Where the region's text form equals the Region
                                                // type's full name, the Province entry is used
                                                // instead.
                                                region = add.region.ToString() == "CalmeTo.Models.Region" ? Province.Text : add.region.ToString();
                                                region_id = add.region_id;
                                                country_id = add.country_id;
                                                postcode = add.postcode;
                                                city = add.city == "CalmeTo.CustomControls.CustomEntry" ? City.Text : add.city;
                                                // A stored telephone under 13 characters is replaced
                                                // by the typed number: an 11-character number is
                                                // replaced, while a 13-character one is kept.
                                                phone = add.telephone.ToString().Length < 13 ? MobileNumber.Text : add.telephone;
                                                firstname = add.firstname;
                                                lastname = add.lastname;
                                                // Only the first street line is read, so an empty
                                                // street list throws into the outer catch. When that
                                                // line's text equals the type name of a string list,
                                                // the street is built from Address, a space, then
                                                // City.
                                                street = add.street[0].ToString() == "System.Collections.Generic.List`1[System.String]" ? Address.Text + " " + City.Text : add.street[0].ToString();

                                            }
                                        }

                                        exist = true;
                                    }
                                    else
                                    {
                                        exist = false;
                                        // For a new customer the street joins the two entries with
                                        // one space: "Road 5" and "Town" give "Road 5 Town".
                                        street = Address.Text + " " + City.Text;
                                        region = Province.Text;
                                        // Gender uses the same mapping as for a stored 0: "Male"
                                        // is 1 and any other choice is 2.
                                        gender = GenderPicker.SelectedItem.ToString() == "Male" ? 1 : 2;
                                        phone = MobileNumber.Text;
                                        firstname = FirstName.Text;
                                        lastname = LastName.Text;
                                        city = City.Text;
                                        // The country is a fixed code, not a value taken from the
                                        // form.
                                        country_id = "BD";

                                    }


                                    // The first gate already required Email.Text, so the typed
                                    // e-mail is what the request body carries.
                                    if (!String.IsNullOrWhiteSpace(Email.Text))
                                    {
                                        email = Email.Text;
                                    }
                                    else
                                    {
                                        email = email;
                                    }




                                    var pass = CalmeTo.Helpers.PasswordHashGenerate.Hash(Password.Text.Trim().ToString());
                                    String data = "";
                                    PostCustomerData postdata = new PostCustomerData();
                                    // A non-zero cusmoter_id selects the body that carries
                                    // customer and address ids. This test reads the field, not
                                    // exist, and exist is what decides between PUT and POST
                                    // further down.
                                    if (cusmoter_id != 0)
                                    {
                                        // Update body. Customer-level names come straight from the
                                        // form, while the address names are the ones read during
                                        // the lookup. Default billing and shipping are sent as
                                        // "2", AsText turns nulls into empty strings, and
                                        // JToken.FromObject keeps ids and gender numeric.
                                        data = new JObject
                                        {
                                            ["customer"] = new JObject
                                            {
                                                ["id"] = JToken.FromObject(cusmoter_id),
                                                ["group_id"] = JToken.FromObject(group_id),
                                                ["default_billing"] = "2",
                                                ["default_shipping"] = "2",
                                                ["created_at"] = AsText(created_at),
                                                ["updated_at"] = AsText(updated_at),
                                                ["created_in"] = AsText(created_in),
                                                ["email"] = AsText(email),
                                                ["firstname"] = AsText(FirstName.Text),
                                                ["lastname"] = AsText(LastName.Text),
                                                ["middlename"] = "",
                                                ["gender"] = JToken.FromObject(gender),
                                                ["store_id"] = JToken.FromObject(store_id),
                                                ["website_id"] = JToken.FromObject(website_id),
                                                ["addresses"] = new JArray
                                                {
                                                    new JObject
                                                    {
                                                        // The address carries its own id and the customer
                                                        // id, both of which the create body below leaves
                                                        // out.
                                                        ["id"] = JToken.FromObject(address_id),
                                                        ["customer_id"] = JToken.FromObject(cusmoter_id),
                                                        ["region"] = new JObject
                                                        {
                                                            ["region_code"] = AsText(region_code),
                                                            ["region"] = AsText(region),
                                                            ["region_id"] = JToken.FromObject(region_id)
                                                        },
                                                        ["region_id"] = JToken.FromObject(region_id),
                                                        ["country_id"] = AsText(country_id),
                                                        ["street"] = new JArray { AsText(street) },
                                                        ["telephone"] = AsText(phone),
                                                        ["postcode"] = AsText(postcode),
                                                        ["city"] = AsText(city),
                                                        ["firstname"] = AsText(firstname),
                                                        ["lastname"] = AsText(lastname),
                                                        ["default_shipping"] = true,
                                                        ["default_billing"] = true
                                                    }
                                                },
                                                ["disable_auto_group_change"] = 0
                                            },
                                            ["password"] = AsText(Password.Text)
                                        }.ToString();
                                    }
                                    else
                                    {
                                        // Create body. It has the same shape as the update body,
                                        // but without the customer id, group id, customer-level
                                        // defaults or address ids.
                                        data = new JObject
                                        {
                                            ["customer"] = new JObject
                                            {
                                                ["created_at"] = AsText(created_at),
                                                ["updated_at"] = AsText(updated_at),
                                                ["created_in"] = AsText(created_in),
                                                ["email"] = AsText(email),
                                                ["firstname"] = AsText(FirstName.Text),
                                                ["lastname"] = AsText(LastName.Text),
                                                ["middlename"] = "",
                                                ["gender"] = JToken.FromObject(gender),
                                                ["store_id"] = JToken.FromObject(store_id),
                                                ["website_id"] = JToken.FromObject(website_id),
                                                ["addresses"] = new JArray
                                                {
                                                    new JObject
                                                    {
                                                        ["region"] = new JObject
                                                        {
                                                            ["region_code"] = AsText(region_code),
                                                            ["region"] = AsText(region),
                                                            ["region_id"] = JToken.FromObject(region_id)
                                                        },
                                                        ["region_id"] = JToken.FromObject(region_id),
                                                        ["country_id"] = AsText(country_id),
                                                        ["street"] = new JArray { AsText(street) },
                                                        ["telephone"] = AsText(phone),
                                                        ["postcode"] = AsText(postcode),
                                                        ["city"] = AsText(city),
                                                        ["firstname"] = AsText(firstname),
                                                        ["lastname"] = AsText(lastname),
                                                        ["default_shipping"] = true,
                                                        ["default_billing"] = true
                                                    }
                                                },
                                                ["disable_auto_group_change"] = 0
                                            },
                                            ["password"] = AsText(Password.Text)
                                        }.ToString();

                                       
                                        // Typed model objects are filled from the same values as
                                        // the JSON body. A null region makes region.ToString()
                                        // throw into the outer catch.
                                        List<Address> address = new List<Address>();

                                        address.Add(new Address
                                        {

                                            region = new Models.Region
                                            {

                                                region = region.ToString(),
                                                region_code = region_code,
                                                region_id = region_id

                                            },

                                            region_id = region_id,
                                            country_id = country_id,
                                            street = new List<string> { street },
                                            telephone = phone,
                                            postcode = postcode,
                                            city = city,
                                            firstname = firstname,
                                            lastname = lastname,
                                            default_shipping = true,
                                            default_billing = true,
                                        });

                                        List<string> newStrValue = new List<string>(); ;
                                        newStrValue.Add(street.ToString());

                                        // CusAddress takes the street as a one-item list and calls
                                        // ToString on phone, postcode and the names, so a null in
                                        // any of them throws here into the outer catch.
                                        List<CusAddress> Cusaddress = new List<CusAddress>
                                        {
                                              new CusAddress
                                              {
                                                    created_at = created_at,
                                                    street = newStrValue,
                                                    telephone = phone.ToString(),
                                                    postcode = postcode.ToString(),
                                                    city= city,
                                                    firstname = firstname.ToString(),
                                                    lastname = lastname.ToString(),
                                                    middlename = "",
                                                    default_shipping = true,
                                                    default_billing = true

                                              }
                                        };

                                        // PostCustomerData mirrors the create body, using the
                                        // typed names and the address list above.
                                        PostCustomerData postCustommer = new PostCustomerData
                                        {

                                            customer = new PostCustomer
                                            {

                                                created_at = created_at,
                                                created_in = created_in,
                                                updated_at = updated_at,                                  
                                                email = email.ToString(),
                                                firstname = FirstName.Text.ToString(),
                                                lastname = LastName.Text.ToString(),
                                                middlename = "",
                                                gender = gender,
                                                store_id = store_id,
                                                website_id = website_id,
                                                addresses = Cusaddress,

                                            },
                                            password = Password.Text.ToString()
                                        };


                                    }
                                    // The string is parsed back into a JObject. The update call
                                    // takes its text form and the create call takes the object
                                    // itself.
                                    var json = JObject.Parse(data);
                                    // The values about to be sent are kept in the app properties
                                    // under fixed keys, each replacing any earlier value. This
                                    // happens before the save is attempted, so the values remain
                                    // even if the save fails.
                                    if (Application.Current.Properties.ContainsKey("street"))
                                    {
                                        Application.Current.Properties.Remove("street");
                                        Application.Current.Properties["street"] = street;
                                    }
                                    else
                                    {
                                        Application.Current.Properties["street"] = street;
                                    }

                                    if (Application.Current.Properties.ContainsKey("phone"))
                                    {
                                        Application.Current.Properties.Remove("phone");
                                        Application.Current.Properties["phone"] = phone;
                                    }
                                    else
                                    {
                                        Application.Current.Properties["phone"] = phone;
                                    }


                                    if (Application.Current.Properties.ContainsKey("firstname"))
                                    {
                                        Application.Current.Properties.Remove("firstname");
                                        Application.Current.Properties["firstname"] = firstname;
                                    }
                                    else
                                    {
                                        Application.Current.Properties["firstname"] = firstname;
                                    }

                                    if (Application.Current.Properties.ContainsKey("lastname"))
                                    {
                                        Application.Current.Properties.Remove("lastname");
                                        Application.Current.Properties["lastname"] = lastname;
                                    }
                                    else
                                    {
                                        Application.Current.Properties["lastname"] = lastname;
                                    }

                                    if (Application.Current.Properties.ContainsKey("city"))
                                    {
                                        Application.Current.Properties.Remove("city");
                                        Application.Current.Properties["city"] = city;
                                    }
                                    else
                                    {
                                        Application.Current.Properties["city"] = city;
                                    }

                                    if (Application.Current.Properties.ContainsKey("region"))
                                    {
                                        Application.Current.Properties.Remove("region");
                                        Application.Current.Properties["region"] = region;
                                    }
                                    else
                                    {
                                        Application.Current.Properties["region"] = region;
                                    }

                                    if (Application.Current.Properties.ContainsKey("email"))
                                    {
                                        Application.Current.Properties.Remove("email");
                                        Application.Current.Properties["email"] = email;
                                    }
                                    else
                                    {
                                        Application.Current.Properties["email"] = email;
                                    }

                                    try
                                    {
                                        var customer = new Customers();
                                        // exist comes from the lookup: an existing customer is
                                        // updated by its id, and a new one is created otherwise.
                                        if (exist)
                                        {
                                            customer = await _apiCategory.PutCustomersAsync(json.ToString(), cusmoter_id);

                                        }
                                        else {
                                            customer = await _apiCategory.PostCustomersObAsync(json);

                                        }

                                        // A reply with an empty first name counts as a failed
                                        // save: a toast is shown, the button is restored and
                                        // navigation is skipped.
                                        if (!String.IsNullOrEmpty(customer.firstname))
                                        {
                                            // The server's addresses overwrite the page fields,
                                            // with the last one winning. region_code is not read
                                            // from the reply and keeps its earlier value.
                                            foreach (var add in customer.addresses)
                                            {
                                                address_id = add.address_id;
                                                cusmoter_id = add.customer_id;
                                                region = add.region.region;
                                                region_id = add.region_id;
                                                country_id = add.country_id;
                                                street = add.street[0].ToString();
                                                phone = add.telephone;
                                                postcode = add.postcode;
                                                city = add.city;

                                            }
                                            // The local record combines the reply's names and
                                            // e-mail with the address read back, the picker's
                                            // gender and the region code held on the page.
                                            var obj = new CustomerAddresss
                                            {

                                                FirstName = customer.firstname,
                                                LastName = customer.lastname,
                                                Phone = phone,
                                                Email = customer.email,
                                                Street = street,
                                                City = city,
                                                // The password stays at the shop only, as with an e-mail sign-in's address.
                                                Password = null,
                                                Gender = GenderPicker.SelectedItem.ToString(),
                                                Address_id = address_id,
                                                Country_id = country_id,
                                                Region = region,
                                                Region_code = region_code,
                                                Region_id = region_id,
                                                Postcode = postcode,
                                                CustomerID = cusmoter_id,
                                                Default_billing = true,
                                                Default_shipping = true
                                            };
                                            //Insert Customer inDataBase
                                            await _addressDatabase.SaveItemAsync(obj);
                                        }
                                        else
                                        {
                                            DependencyService.Get<IMessage>().LongAlert("Somethings wrong happened. Please try again later.");
                                            BtnSubmit.IsEnabled = true;
                                            BtnSubmit.Text = "Submit";
                                            return;
                                        }
                                    }
                                    catch (Exception ew)
                                    {
                                        // Logs the error and rethrows it, so the outer catch
                                        // restores the button and shows the toast.
                                        System.Console.WriteLine("//------------ Error ---: " + ew.Message.ToString());
                                        throw;
                                    }


                                    // This is read before MainPage is replaced, so it refers to
                                    // the outgoing master-detail page. If the current page is not
                                    // a MasterDetailPage, the cast yields null and setting
                                    // IsPresented throws into the outer catch.
                                    var mainPage = Application.Current.MainPage as MasterDetailPage;

                                    // When the user came from order confirmation, the root page is
                                    // reset, the stored from_page marker is removed and the
                                    // confirmation page is pushed modally.
                                    if (_frompage == "ConfirmOrder")
                                    {
                                        Application.Current.MainPage = new MainPage();
                                        mainPage.IsPresented = false;
                                        Application.Current.Properties.Remove("from_page");
                                        await Application.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(new ConfirmOrderPage()));
                                        return;
                                       
                                    }
                                    else
                                    {
                                        // Otherwise the root page is reset and the profile page is
                                        // pushed modally.
                                        Application.Current.MainPage = new MainPage();
                                        mainPage.IsPresented = true;
                                        await Application.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(new ProfilePage()));
                                        return;
                                    }
                                }
                                else
                                {
                                    await DisplayAlert("Alert", "Password must contain uppercase letters, lowercase letters and Digit with combination of 8 characters.", "OK");
                                }
                            }
                            else
                            {
                                await DisplayAlert("Alert", "Password doesn't meet the criteria.", "OK");
                            }


                        }
                        else
                        {
                            await DisplayAlert("Alert", "Mobile Number not valid.", "OK");
                        }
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
            }
            catch (Exception ex)
            {
                // Reached for any exception in the flow, including one rethrown by the inner
                // catch. It resets the button, which may still be disabled from the save.
                BtnSubmit.IsEnabled = true;
                BtnSubmit.Text = "Submit";
                Console.WriteLine("//------------ Error ---: " + ex.Message.ToString());
                DependencyService.Get<IMessage>().LongAlert("Somethings wrong happened.");

            }
        }
    }
}
