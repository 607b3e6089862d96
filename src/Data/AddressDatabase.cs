/*
 * Keeps customer delivery addresses as CustomerAddresss rows in the app's local SQLite file,
 * through one static async connection opened on first use. Constructing an instance starts table
 * creation on a background task and returns without waiting for it. Lookups return lists, or the
 * first match or null; saves choose update or insert by whether ID is nonzero; UpdateStatusAsync
 * clears the default flag on all other rows.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using CalmeTo.Services;
using SQLite;
using Xamarin.Forms;
using CalmeTo.Models;
using System.Linq;
using System;

namespace CalmeTo.Data
{
    public class AddressDatabase
    {
        /// <summary>
        /// Built once for this class on the first read of Database, from the path and flags in
        /// AppConfiguration; the other database classes each open their own connection to the same
        /// path.
        /// </summary>
        static readonly Lazy<SQLiteAsyncConnection> lazyInitializer = new Lazy<SQLiteAsyncConnection>(() =>
        {
            return new SQLiteAsyncConnection(AppConfiguration.DatabasePath, AppConfiguration.Flags);
        });
        /// <summary>
        /// Set only when this class creates the table, so if the type is already mapped the flag
        /// stays false and the check runs again on the next construction.
        /// </summary>
        static bool initialized = false;

        static SQLiteAsyncConnection Database
        {
            get
            {
                return lazyInitializer.Value;
            }
        }

        public AddressDatabase()
        {
            // Runs InitializeAsync on the thread pool; the constructor returns before it
            // completes.
            Task.Run(async () => { await InitializeAsync(); });
        }

        async Task InitializeAsync()
        {
            if (!initialized)
            {
                if (!Database.TableMappings.Any(m => m.MappedType.Name == typeof(CustomerAddresss).Name))
                {
                    await Database.CreateTablesAsync(CreateFlags.None, typeof(CustomerAddresss)).ConfigureAwait(false);
                    initialized = true;
                }
            }
        }

        public async Task<List<CustomerAddresss>> GetItemsAsync()
        {
            return await Database.QueryAsync<CustomerAddresss>("SELECT * FROM [CustomerAddresss]");
        }

        public async Task<int> GetTotalCountAsync()
        {
            return await Database.Table<CustomerAddresss>().CountAsync();
        }

        public async Task<List<CustomerAddresss>> GetItemsByIDAsync(string ID)
        {
            return await Database.QueryAsync<CustomerAddresss>("SELECT * FROM [CustomerAddresss] WHERE ID = ?", ID);

        }

        public async Task<List<CustomerAddresss>> GetItemsByCustomerIDAsync(int CustomerID)
        {
            // CustomerID is appended to the SQL text rather than bound, so for 42 the query ends
            // with WHERE CustomerID =42.
            return await Database.QueryAsync<CustomerAddresss>("SELECT * FROM [CustomerAddresss] WHERE CustomerID =" +CustomerID.ToString() );

        }

        public async Task<CustomerAddresss> GetItemAsync(int id)
        {
            return await Database.Table<CustomerAddresss>().Where(i => i.ID == id).FirstOrDefaultAsync();
        }

        public async Task<CustomerAddresss> GetSingleItemAsync()
        {
            return await Database.Table<CustomerAddresss>().FirstOrDefaultAsync();
        }

        public async Task<int> SaveItemAsync(CustomerAddresss item)
        {
            // An ID of 0 marks an address not yet stored, so it is inserted; any other ID updates
            // the row with that key, and both resolve to the rows affected.
            if (item.ID != 0)
            {
                return await Database.UpdateAsync(item);
            }
            else
            {
                return await Database.InsertAsync(item);
            }
        }

        // Set Default Address
        public async Task<int> UpdateStatusAsync(int ID)
        {
            // Sets Default_address to false on every row whose ID differs and leaves the given
            // row's flag unchanged; for 7 the filter reads WHERE ID != '7'. An ID of 0 runs no
            // query and returns 0.
            if (ID != 0)
            {
                return await Database.ExecuteAsync(String.Format("Update CustomerAddresss Set Default_address = false WHERE ID != '{0}'", ID));
            }
            return 0;

        }

        //Delete Delivery Address
        public async Task<int> DeleteItemAsync(CustomerAddresss item)
        {
            return await Database.DeleteAsync(item);
        }

    }
}
