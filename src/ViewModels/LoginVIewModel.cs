/*
 * Signs a user in and caches their account locally for a Xamarin.Forms login screen, either with a
 * username and password against the remote API or through the Facebook or Google client plugins.
 * The password path runs inside one command: fetch a token, fetch the customer, replace the
 * customer's locally stored addresses with the server's list, save a local login record, then
 * record the user in Application.Current.Properties and swap in a new MainPage. Each social path
 * attaches a one-shot event handler and starts the provider's login. On completion it writes the
 * same property keys plus a picture before swapping the page. IsBusy is the shared flag that keeps
 * the password command from running twice at once.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.FacebookClient;
using Plugin.GoogleClient;
using Plugin.GoogleClient.Shared;
using CalmeTo.CustomControls;
using CalmeTo.Data;
using CalmeTo.Models;
using CalmeTo.Services;
using CalmeTo.Views;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace CalmeTo.ViewModels
{
    /// <summary>
    /// View model bound by the login page; PropertyChanged is raised only for IsBusy and IsEnable.
    /// </summary>
    public class LoginVIewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Remote API used for the token request and the customer lookup in LoginCommand.
        /// </summary>
        private readonly DataServiceAPI _apiServices = new DataServiceAPI();
        private IOAuth2Service _oAuth2Service;
        public int cusmoter_id;
        public int group_id;
        public string email;
        public string region_code;
        public string region;
        public int region_id;
        public string country_id;
        public string street;
        public string phone;
        public string postcode;
        public string city;
        public string firstname;
        public string lastname;
        /// <summary>
        /// Holds the LocalLoginID of a stored login matching the signed-in email. As an instance
        /// field it keeps its value between LoginCommand runs, so it is 0 only until a match has
        /// been found once.
        /// </summary>
        public int LocalID;
        public int LocalAddressID;
        public int address_id;
        public string created_at;
        public string updated_at;
        public string created_in;
        public int gender;
        public int store_id;
        public int website_id;
        public int customer_id;
        public bool default_shipping;
        public bool default_billing;
        /// <summary>
        /// Local stores: logins are looked up by email and saved, while addresses are looked up by
        /// customer id, deleted and saved.
        /// </summary>
        LoginDatabase _loginDatabase = new LoginDatabase();
        AddressDatabase _addressDatabase = new AddressDatabase();
        /// <summary>
        /// Shared plugin instances; each social login method attaches a handler to one of their
        /// events.
        /// </summary>
        private readonly IFacebookClient _facebookService = CrossFacebookClient.Current;
        private readonly IGoogleClientManager _googleService = CrossGoogleClient.Current;

        /// <summary>
        /// Prefills the entry fields from saved settings and wires the two social login commands.
        /// Because the commands wrap async lambdas, the button does not wait for the login to
        /// finish.
        /// </summary>
        public LoginVIewModel()
        {
            Username = CalmeTo.Helpers.Settings.Username;
            Password = CalmeTo.Helpers.Settings.Password;
            OnLoginWithFacebookCommand = new Command(async () => await LoginFacebookAsync());
            OnLoginWithGoogleCommand = new Command(async () => await LoginGoogleAsync());
        }

        public ICommand OnLoginWithFacebookCommand { set; get; }

        public ICommand OnLoginWithGoogleCommand { set; get; }

        private bool _isBusy;
        private bool _isEnable = true;

        /// <summary>
        /// Each read of this property builds a new Command, so a binding gets a fresh instance
        /// every time it evaluates the getter. Re-entry is blocked by IsBusy, not by the command
        /// object.
        /// </summary>
        public ICommand LoginCommand
        {
            get
            {
                return new Command((async () =>
                {
                    // A second tap while a login is in flight returns at once. IsBusy is cleared
                    // again after the try/catch on every path, including errors.
                    if (IsBusy)
                    { return; }

                    IsBusy = true;

                    try
                    {

                    // Both fields must be non-empty; otherwise nothing is sent and the else branch
                    // shows a short alert.
                    if (!(string.IsNullOrEmpty(Username)) && !(string.IsNullOrEmpty(Password)))
                    {


                        var AccessToken = await _apiServices.LoginAsync(Username, Password);
                        System.Console.WriteLine("///---------- Login Token received");

                        // The token is kept under "AccessToken" in application properties so it
                        // outlives this page, and it is also passed straight to the customer
                        // lookup.
                        Application.Current.Properties["AccessToken"] = AccessToken;

                        var user_acc = await _apiServices.GetCustomersAsync(AccessToken);




                        //Delete Address Info

                        var user_addrsss_ = await _addressDatabase.GetItemsByCustomerIDAsync(user_acc.id);
                        // Every locally stored address of this customer is removed before the
                        // server's list is written, so the local set ends up matching the server.
                        // With 3 stored and 2 returned, 3 deletes then 2 saves leave 2.
                        if (user_addrsss_.Count > 0)
                        {
                            foreach (var item in user_addrsss_)
                            {

                                // A new CustomerAddresss is built from each stored row, carrying
                                // its ID, and that copy is what is handed to DeleteItemAsync.
                                var address = new CustomerAddresss()
                                {
                                    ID = item.ID,
                                    Address_id = item.Address_id,
                                    CustomerID = item.CustomerID,
                                    Region = item.Region.ToString(),
                                    Region_id = item.Region_id,
                                    Region_code = item.Region_code.ToString(),
                                    Country_id = item.Country_id,
                                    Street = item.Street.ToString(),
                                    Phone = item.Phone,
                                    Postcode = item.Postcode,
                                    City = item.City,
                                    FirstName = item.FirstName,
                                    LastName = item.LastName,
                                    Email = item.Email,
                                    Default_billing = item.Default_billing,
                                    Default_shipping = item.Default_shipping,

                                };


                                await _addressDatabase.DeleteItemAsync(address);
                            }
                        }

                        //Save Address Info


                        var address_ = new CustomerAddresss();

                        // Each server address becomes one local row. Street keeps only the first
                        // entry of the street array, so a two-line street stores just line one,
                        // and Email comes from the typed Username rather than from the account.
                        foreach (var item in user_acc.addresses)
                        {


                            address_ = new CustomerAddresss()
                            {

                                Address_id = item.address_id,
                                CustomerID = item.customer_id,
                                Region = item.region.region.ToString(),
                                Region_id = item.region.region_id,
                                Region_code = item.region.region_code.ToString(),
                                Country_id = item.country_id,
                                Street = item.street[0].ToString(),
                                Phone = item.telephone,
                                Postcode = item.postcode,
                                City = item.city,
                                FirstName = item.firstname,
                                LastName = item.lastname,
                                Email = Username.ToString(),
                                Default_billing = item.default_billing,
                                Default_shipping = item.default_shipping
                            };

                            await _addressDatabase.SaveItemAsync(address_);

                        }


                        //Find existing Login Info

                        

                       var user_login_list = await _loginDatabase.GetItemsByEmailAsync(user_acc.email);
                        // With several matches the loop leaves LocalID at the last one's
                        // LocalLoginID; for example, ids 3 then 7 give 7.
                        if (user_login_list.Count > 0)
                        {
                            foreach (var item in user_login_list)
                            {
                                LocalID = item.LocalLoginID;

                            }
                        }

                        //Save Login Info
                        var user = new LocalLogin();
                        // Either branch fills LocalLoginID from LocalID and every other field from
                        // the fetched account.
                        if (LocalID != 0 )
                        {
                             user = new LocalLogin()
                            {
                                 LocalLoginID = LocalID,
                                 CustomerID = user_acc.id,
                                 Group_id = user_acc.group_id,
                                 FirstName = user_acc.firstname,
                                 LastName = user_acc.lastname,
                                 Email = user_acc.email,
                                 Gender = user_acc.gender,
                                 Store_id = user_acc.store_id,
                                 Created_at = user_acc.created_at,
                                 Updated_at = user_acc.updated_at,
                                 Created_in = user_acc.created_in,
                                 Website_id = user_acc.website_id,
                             };
                        }
                        else
                        {
                            user = new LocalLogin()
                            {
                                LocalLoginID = LocalID,
                                CustomerID = user_acc.id,
                                Group_id = user_acc.group_id,
                                FirstName = user_acc.firstname,
                                LastName = user_acc.lastname,
                                Email = user_acc.email,
                                Gender = user_acc.gender,
                                Store_id = user_acc.store_id,
                                Created_at = user_acc.created_at,
                                Updated_at = user_acc.updated_at,
                                Created_in = user_acc.created_in,
                                Website_id = user_acc.website_id,
                            };
                        }



                            // The login record is saved after the addresses, once per successful
                            // sign-in.
                            await _loginDatabase.SaveItemAsync(user);

                        //User NAme Settings, As First Login
                        if (Application.Current.Properties.ContainsKey("IsAuthenticate"))
                        {
                            // Whether or not the keys already existed, the result is the same:
                            // "IsAuthenticate" is true, "UserName" holds the account first name
                            // and "UserEmail" the account email.
                            Application.Current.Properties.Remove("IsAuthenticate");
                            Application.Current.Properties.Remove("UserName");
                            Application.Current.Properties.Remove("UserEmail");

                            Application.Current.Properties["IsAuthenticate"] = true;
                            Application.Current.Properties["UserName"] = user_acc.firstname;
                            Application.Current.Properties["UserEmail"] = user_acc.email;

                        }
                        else
                        {

                            Application.Current.Properties["IsAuthenticate"] = true;
                            Application.Current.Properties["UserName"] = user_acc.firstname;
                            Application.Current.Properties["UserEmail"] = user_acc.email;

                        }

                        // The current page is read as a MasterDetailPage before MainPage is
                        // replaced, so the IsPresented assignment below goes to the outgoing page,
                        // not to the new MainPage.
                        var masterPage = Application.Current.MainPage as MasterDetailPage;


                        // IsBusy is cleared before navigation, and the assignment after the catch
                        // sets it false again.
                        IsBusy = false;
                        Application.Current.MainPage = new MainPage();

                        masterPage.IsPresented = false;

                    }
                    else
                    {
                        // Shown only when one of the two fields is empty; a rejected login instead
                        // surfaces through the catch block if the API call throws.
                        DependencyService.Get<IMessage>().ShortAlert("Username or password not found.");
                    }

                    }
                    catch (Exception e)
                    {
                        // Any failure in the sequence (token, customer fetch, database work,
                        // navigation) lands here and is shown as a short alert with the exception
                        // message. Steps already done, such as deleted addresses, are not undone.
                        DependencyService.Get<IMessage>().ShortAlert("Error:" + e.Message.ToString());

                    }
                    IsBusy = false;
                }));
            }
        }


        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged; LoginCommand
        /// reads it as its re-entry guard.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }
        /// <summary>
        /// Starts true and notifies on set; nothing in this class changes it.
        /// </summary>
        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                _isEnable = value;
                OnPropertyChanged("IsEnable");
            }
        }
        /// <summary>
        /// Plain auto-properties that raise no PropertyChanged, so values assigned in code after
        /// the page binds do not reach the UI. The constructor sets them before any binding reads
        /// them.
        /// </summary>
        public string Username { set; get; }
        public string Password { set; get; }

        private async Task LoginFacebookAsync()
        {
            try
            {
                // Logging out first makes every tap request a fresh Facebook session rather than
                // reuse an existing one.
                if (_facebookService.IsLoggedIn)
                {
                    _facebookService.Logout();
                }
                // Declared as null first so the lambda can refer to itself and detach after the
                // first event it receives.
                EventHandler<FBEventArgs<string>> userDataDelegate = null;

                userDataDelegate = async (object sender, FBEventArgs<string> e) =>
                {
                    switch (e.Status)
                    {
                        case FacebookActionStatus.Completed:
                            // Deserializes the raw JSON in e.Data on a thread-pool thread.
                            var facebookProfile = await Task.Run(() =>
                            {
                                return JsonConvert.DeserializeObject<FacebookProfile>(e.Data);
                            });

                            // Name joins first and last name with one space; for example, "Ana"
                            // and "Lee" give "Ana Lee".
                            var authData = new NetworkAuthData
                            {
                                Id = facebookProfile.Id,
                                Picture = facebookProfile.Picture.Data.Url,
                                Name = facebookProfile.FirstName + " " + facebookProfile.LastName,
                                Email = facebookProfile.Email
                            };

                            // Keys are written only when the profile has an email. Both branches
                            // end with the same values and differ only in whether old keys are
                            // removed first.
                            if (Application.Current.Properties.ContainsKey("IsAuthenticate"))
                            {

                                var name = authData.Name;
                                var email = authData.Email;
                                var picture = authData.Picture;

                                if (!string.IsNullOrEmpty(email))
                                {
                                    Application.Current.Properties.Remove("IsAuthenticate");
                                    Application.Current.Properties.Remove("UserName");
                                    Application.Current.Properties.Remove("UserEmail");
                                    Application.Current.Properties.Remove("UserPicture");

                                    Application.Current.Properties["IsAuthenticate"] = true;
                                    Application.Current.Properties["UserName"] = name.ToString();
                                    Application.Current.Properties["UserEmail"] = email.ToString();
                                    Application.Current.Properties["UserPicture"] = picture.ToString();

                                }

                            }
                            else
                            {
                                var name = authData.Name;
                                var email = authData.Email;
                                var picture = authData.Picture;

                                if (!string.IsNullOrEmpty(email))
                                {
                                    Application.Current.Properties["IsAuthenticate"] = true;
                                    Application.Current.Properties["UserName"] = name.ToString();
                                    Application.Current.Properties["UserEmail"] = email.ToString();
                                    Application.Current.Properties["UserPicture"] = picture.ToString();
                                }

                            }

                            // The page is replaced even when no email came back and no keys were
                            // written. IsPresented = true goes to the page that was current before
                            // the swap.
                            var masterPage1 = Application.Current.MainPage as MasterDetailPage;
                            Application.Current.MainPage = new MainPage();
                            masterPage1.IsPresented = true;

                            break;
                        // Canceled, Error and Unauthorized each show an alert on the current page
                        // and leave that page in place.
                        case FacebookActionStatus.Canceled:
                            await Application.Current.MainPage.DisplayAlert("Facebook Auth", "Canceled", "Ok");
                            break;
                        case FacebookActionStatus.Error:
                            await Application.Current.MainPage.DisplayAlert("Facebook Auth", "Error", "Ok");
                            break;
                        case FacebookActionStatus.Unauthorized:
                            await Application.Current.MainPage.DisplayAlert("Facebook Auth", "Unauthorized", "Ok");
                            break;
                    }

                    // Runs after any of the four statuses, so a later OnUserData event from
                    // another request is not handled by this delegate.
                    _facebookService.OnUserData -= userDataDelegate;
                };

                _facebookService.OnUserData += userDataDelegate;
                // Requests these profile fields with read permission for email. The profile
                // arrives through OnUserData, not as the result of the call awaited here.
                string[] fbRequestFields = { "email", "first_name", "picture", "gender", "last_name" };
                string[] fbPermisions = { "email" };
                await _facebookService.RequestUserDataAsync(fbRequestFields, fbPermisions, FacebookPermissionType.Read);
            }
            catch (Exception ex)
            {
                // Only exceptions from logging out, subscribing or starting the request reach
                // here. The handler is an async void delegate, so anything it throws after an
                // await is not caught by this block.
                Crashes.TrackError(ex);
            }
        }

        private async Task LoginGoogleAsync()
        {
            try
            {
                // A non-empty AccessToken is treated as a live Google session, which is logged out
                // so each login starts fresh.
                if (!string.IsNullOrEmpty(_googleService.AccessToken))
                {
                    _googleService.Logout();
                }

                EventHandler<GoogleClientResultEventArgs<GoogleUser>> userLoginDelegate = null;
                // Same one-shot pattern as the Facebook handler: it detaches itself after the
                // first OnLogin event.
                userLoginDelegate = async (object sender, GoogleClientResultEventArgs<GoogleUser> e) =>
                {
                    switch (e.Status)
                    {
                        case GoogleActionStatus.Completed:
                            var googleUser = e.Data;


                            // Picture holds the absolute URI string of the Google profile image.
                            var authData = new NetworkAuthData
                            {
                                Id = googleUser.Id,
                                Picture = googleUser.Picture.AbsoluteUri,
                                Name = googleUser.Name,
                                Email = googleUser.Email
                            };

                            var email = authData.Email;
                            var picture = authData.Picture;
                            var name = authData.Name;

                            // Here the old keys are always removed before writing, but only when
                            // an email is present; without one, earlier values stay as they were.
                            if (!string.IsNullOrEmpty(email))
                            {
                                Application.Current.Properties.Remove("IsAuthenticate");
                                Application.Current.Properties.Remove("UserName");
                                Application.Current.Properties.Remove("UserEmail");
                                Application.Current.Properties.Remove("UserPicture");

                                Application.Current.Properties["IsAuthenticate"] = true;
                                Application.Current.Properties["UserName"] = name.ToString();
                                Application.Current.Properties["UserEmail"] = email.ToString();
                                Application.Current.Properties["UserPicture"] = picture.ToString();

                            }

                            // As with Facebook, the page swaps regardless of the email check, and
                            // IsPresented is set on the previous page.
                            var masterPage = Application.Current.MainPage as MasterDetailPage;
                            Application.Current.MainPage = new MainPage();
                            masterPage.IsPresented = true;
                            break;
                        case GoogleActionStatus.Canceled:
                            await Application.Current.MainPage.DisplayAlert("Google Auth", "Canceled", "Ok");
                            break;
                        case GoogleActionStatus.Error:
                            await Application.Current.MainPage.DisplayAlert("Google Auth", "Error", "Ok");
                            break;
                        case GoogleActionStatus.Unauthorized:
                            await Application.Current.MainPage.DisplayAlert("Google Auth", "Unauthorized", "Ok");
                            break;
                    }

                    // Detaches after whatever status arrived.
                    _googleService.OnLogin -= userLoginDelegate;
                };


                _googleService.OnLogin += userLoginDelegate;
                // The result comes back through OnLogin. Exceptions thrown by this call or by the
                // logout are caught below and discarded with no alert or tracking.
                await _googleService.LoginAsync();
            }
            catch (Exception)
            {

            }
        }

        #region NOTIFY UI
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers the null-conditional skips the call. The setters above pass the name
        /// explicitly, so CallerMemberName supplies it only when a caller omits it.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
