using System;
using System.Collections.ObjectModel;
using CalmeTo.Data;
using CalmeTo.Models;

namespace CalmeTo.ViewModels
{
    /// <summary>
    /// The address list (DefaultAddress): every address stored on the phone.
    /// </summary>
    public class DefaultAddressViewModel
    {
        AddressDatabase _addressDatabase = new AddressDatabase();

        public ObservableCollection<CustomerAddresss> Items { get; } = new ObservableCollection<CustomerAddresss>();

        public DefaultAddressViewModel()
        {
            LoadItems();
        }

        async void LoadItems()
        {
            try
            {
                foreach (var item in await _addressDatabase.GetItemsAsync())
                {
                    Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("//------------ Error ---: " + ex.Message);
            }
        }
    }
}
