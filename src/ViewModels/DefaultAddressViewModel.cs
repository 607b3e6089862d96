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

        /// <summary>Loads the stored addresses anew (the page calls it as it appears, so an edit shows).</summary>
        public async void LoadItems()
        {
            try
            {
                var items = await _addressDatabase.GetItemsAsync();
                Items.Clear();
                foreach (var item in items)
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
