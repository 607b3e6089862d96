/*
 * Edits one address stored on the phone and saves it both at the shop and locally. The page sets
 * customerAddresss, which also sets Default_address. PutCommand runs PutAsync, which calls
 * SaveAsync and closes the modal page only when SaveAsync returns true. SaveAsync builds one JSON
 * body, chooses update or create from a lookup by e-mail, and writes the returned ids and the
 * switch value onto the local row.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using CalmeTo.CustomControls;
using CalmeTo.Data;
using CalmeTo.Models;
using CalmeTo.Services;
using Xamarin.Forms;

namespace CalmeTo.ViewModels
{
    /// <summary>
    /// EditAddress: the stored address whose fields the page edits. PutCommand saves it as
    /// AddAddress does: the shop's customer with that e-mail is updated with the address (or
    /// created when there is none), then the stored row takes the shop's ids.
    /// </summary>
    public class EditCustomerViewModel : INotifyPropertyChanged
    {
        DataServiceAPI _apiCategory = new DataServiceAPI();
        AddressDatabase _addressDatabase = new AddressDatabase();
        CustomerAddresss _customerAddresss;
        bool _default_address;

        public EditCustomerViewModel()
        {
            PutCommand = new Command(async () => await PutAsync());
        }

        public ICommand PutCommand { get; }

        public CustomerAddresss customerAddresss
        {
            get => _customerAddresss;
            set
            {
                _customerAddresss = value;
                // The default switch starts at the stored flag, or at false when the address is
                // set to null. SaveAsync writes the switch's value back onto the row.
                Default_address = value != null && value.Default_address;
                OnPropertyChanged();
            }
        }

        public bool Default_address
        {
            get => _default_address;
            set
            {
                _default_address = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Any exception from SaveAsync, such as one thrown when no address is set, is caught here
        /// and shown as an alert. In both failure paths the modal page stays open.
        /// </summary>
        async Task PutAsync()
        {
            try
            {
                if (await SaveAsync())
                {
                    await Application.Current.MainPage.Navigation.PopModalAsync();
                }
                else
                {
                    DependencyService.Get<IMessage>().LongAlert("Somethings wrong happened. Please try again later.");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("//------------ Error ---: " + ex.Message);
                DependencyService.Get<IMessage>().LongAlert("Somethings wrong happened.");
            }
        }

        /// <summary>
        /// Saves the address at the shop, then on the phone; false when the shop gives no customer
        /// back.
        /// </summary>
        public async Task<bool> SaveAsync()
        {
            var item = customerAddresss;
            // The street is sent as a one-item array, and the region id is sent both inside region
            // and at the top level. Text fields that are null become empty strings.
            var address = new JObject
            {
                ["region"] = new JObject
                {
                    ["region_code"] = item.Region_code ?? "",
                    ["region"] = item.Region ?? "",
                    ["region_id"] = item.Region_id
                },
                ["region_id"] = item.Region_id,
                ["country_id"] = item.Country_id ?? "",
                ["street"] = new JArray { item.Street ?? "" },
                ["telephone"] = item.Phone ?? "",
                ["postcode"] = item.Postcode ?? "",
                ["city"] = item.City ?? "",
                ["firstname"] = item.FirstName ?? "",
                ["lastname"] = item.LastName ?? "",
                ["default_shipping"] = true,
                ["default_billing"] = true
            };
            // A gender of "Male" maps to 1; any other value, null included, maps to 2. Store 6 and
            // website 1 are defaults that are replaced below when the customer already exists.
            var customer = new JObject
            {
                ["email"] = item.Email ?? "",
                ["firstname"] = item.FirstName ?? "",
                ["lastname"] = item.LastName ?? "",
                ["middlename"] = "",
                ["gender"] = item.Gender == "Male" ? 1 : 2,
                ["store_id"] = 6,
                ["website_id"] = 1,
                ["addresses"] = new JArray { address },
                ["disable_auto_group_change"] = 0
            };
            // Neither customer nor address has a parent when it is nested, so Json.NET nests those
            // same objects. The edits made to them below therefore still reach json.
            var json = new JObject { ["customer"] = customer, ["password"] = item.Password ?? "" };

            Customers saved;
            // When several customers share the e-mail, only the last one returned is updated.
            var found = (await _apiCategory.GetCustomerByEmailAsync(item.Email)).LastOrDefault();
            if (found != null)
            {
                // Carries over the shop's id, group, timestamps, store and website, so the update
                // does not send the defaults set above.
                customer["id"] = found.id;
                customer["group_id"] = found.group_id;
                customer["created_at"] = found.created_at ?? "";
                customer["updated_at"] = found.updated_at ?? "";
                customer["created_in"] = found.created_in ?? "";
                // A shop gender of 0 keeps the value taken from the page; any other value wins.
                // For example, a shop gender of 1 overrides a page choice of Female.
                if (found.gender != 0)
                {
                    customer["gender"] = found.gender;
                }
                customer["store_id"] = found.store_id;
                customer["website_id"] = found.website_id;
                // Sends the address id that an earlier save copied onto the row, and ties the
                // address to the customer that was found.
                address["id"] = item.Address_id;
                address["customer_id"] = found.id;
                saved = await _apiCategory.PutCustomersAsync(json.ToString(), found.id);
            }
            else
            {
                // No customer has this e-mail, so the full body, including the password, is posted
                // to create one.
                saved = await _apiCategory.PostCustomersObAsync(json);
            }

            // A reply without a first name counts as failure, and the local row is not written.
            if (String.IsNullOrEmpty(saved.firstname))
            {
                return false;
            }
            // Only the reply's last address is read. Its ids go onto the row so that a later save
            // sends them with the update.
            var add = saved.addresses?.LastOrDefault();
            if (add != null)
            {
                item.Address_id = add.address_id;
                item.CustomerID = add.customer_id;
            }
            item.Default_address = Default_address;
            await _addressDatabase.SaveItemAsync(item);
            // Runs only after the row is saved, and only for an address marked as default, keyed
            // by the local ID.
            if (Default_address)
            {
                await _addressDatabase.UpdateStatusAsync(item.ID);
            }
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
