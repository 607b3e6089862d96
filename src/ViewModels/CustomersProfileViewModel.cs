/*
 * Fills a profile view with the customer's picture, name, phone, email and address, raising
 * PropertyChanged for each so the bound view updates. The parameterless constructor starts
 * GrabAddress on a background task, and the constructor that takes an address loads nothing.
 * GrabAddress picks one source in order: saved rows in AddressDatabase, then a stored
 * MobileNumber, then UserName, UserEmail and UserPicture in Application.Current.Properties.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CalmeTo.Data;
using CalmeTo.Models;
using Xamarin.Forms;

namespace CalmeTo.ViewModels
{
    public class CustomersProfileViewModel : INotifyPropertyChanged
    {
        public CustomersProfileViewModel (CustomerAddresss item = null)
        {

        }

        public CustomersProfileViewModel()
        {
            // GrabAddress runs off the UI thread without being awaited. Properties fill in after
            // construction, and PropertyChanged is raised from a background thread.
            Task.Run(async () =>
            {
                await GrabAddress();

            });
        }

        LoginDatabase _loginDatabase = new LoginDatabase();
        AddressDatabase _addressDatabase = new AddressDatabase();
        public async Task GrabAddress()
        {
            var listData = await _addressDatabase.GetItemsAsync();
            if (listData.Count > 0)
            {
                // Every row overwrites the same properties, so the last address row is the one
                // shown.
                foreach (var item in listData)
                {
                    IsActive = true;
                    CustomerImg = "Guest_Icon.png";
                    // ToString is called on FirstName, LastName, Street and City, so each must be
                    // non-null for the row to load.
                    var fullName = item.FirstName.ToString() + " " + item.LastName.ToString();
                    CustomerName = !string.IsNullOrEmpty(fullName) ? fullName : item.Phone;
                    PhoneNumber = item.Phone;
                    // Without a stored email, the label shows a placeholder instead of staying
                    // empty.
                    Email = !string.IsNullOrEmpty(item.Email) ? item.Email : "No email address";
                    Address = item.Street.ToString() + " " + item.City.ToString();
                }
            }
            else if (Application.Current.Properties.ContainsKey("MobileNumber"))
            {
                // This branch covers a phone-only sign-in. IsActive is false, the number fills
                // both name and phone, and Email and Address keep their earlier values.
                IsActive = false;
                CustomerImg = "Guest_Icon.png";
                CustomerName = Application.Current.Properties["MobileNumber"].ToString();
                PhoneNumber = Application.Current.Properties["MobileNumber"].ToString();
            }
            else
            {
                // This branch covers a signed-in account with no address rows. UserName is
                // preferred for the display name over UserEmail.
                IsActive = true;
                var userName = "";
                if (Application.Current.Properties.ContainsKey("UserName"))
                {
                    userName = Application.Current.Properties["UserName"].ToString();
                }
                else
                {
                    // This branch expects UserEmail to be stored; if it is missing the indexer
                    // throws, and the exception is lost inside Task.Run.
                    userName = Application.Current.Properties["UserEmail"].ToString();
                }
              
                // CustomerImg changes only when UserPicture is stored. Otherwise it stays as it
                // was, null on a new instance, since this branch does not set the guest icon.
                if (Application.Current.Properties.ContainsKey("UserPicture"))
                {
                    CustomerImg = Application.Current.Properties["UserPicture"].ToString();
                }
                // Like the fallback above, this read needs UserEmail to exist, even when UserName
                // was found.
                Email = Application.Current.Properties["UserEmail"].ToString();
                CustomerName = userName;
                // No mobile number is stored on this branch.
                PhoneNumber = "";
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The setters pass their names explicitly, so CallerMemberName is not relied on. Each set
        /// raises the event even for an unchanged value.
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        string _customerImg;
        string _customerName;
        string _phoneNumber;
        string _email;
        string _address;
        bool _isActive;

        public string CustomerImg
        {
            get
            {
                return _customerImg;
            }
            set
            {
                _customerImg = value;
                OnPropertyChanged("CustomerImg");
            }
        }

        public string CustomerName
        {
            get
            {
                return _customerName;
            }
            set
            {
                _customerName = value;
                OnPropertyChanged("CustomerName");
            }
        }

        public string PhoneNumber
        {
            get
            {
                return _phoneNumber;
            }
            set
            {
                _phoneNumber = value;
                OnPropertyChanged("PhoneNumber");
            }
        }

        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                _email = value;
                OnPropertyChanged("Email");
            }
        }

        public string Address
        {
            get
            {
                return _address;
            }
            set
            {
                _address = value;
                OnPropertyChanged("Address");
            }
        }

        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                _isActive = value;
                OnPropertyChanged("IsActive");
            }
        }
    }
}
