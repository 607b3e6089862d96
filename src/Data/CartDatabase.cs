/*
 * Stores the shopping cart as Cart rows in the local SQLite file through one static connection
 * opened on first use. The constructor starts table creation in the background without waiting for
 * it. Methods hand back the connection's tasks directly; saves update when CartID is nonzero and
 * insert otherwise, and TruncateTableAsync empties the whole table.
 */
using System;

using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;
using CalmeTo.Models;
using CalmeTo.Services;

namespace CalmeTo.Data
{
    public class CartDatabase
    {
        static readonly Lazy<SQLiteAsyncConnection> lazyInitializer = new Lazy<SQLiteAsyncConnection>(() =>
        {
            return new SQLiteAsyncConnection(AppConfiguration.DatabasePath, AppConfiguration.Flags);
        });
        /// <summary>
        /// Set only when this class creates the table; if the type is already mapped it stays
        /// false.
        /// </summary>
        static bool initialized = false;

        static SQLiteAsyncConnection Database
        {
            get
            {
                return lazyInitializer.Value;
            }
        }

        public CartDatabase()
        {
            Task.Run(async () => { await InitializeAsync(); });
        }

        async Task InitializeAsync()
        {
            if (!initialized)
            {
                if (!Database.TableMappings.Any(m => m.MappedType.Name == typeof(Cart).Name))
                {
                    await Database.CreateTablesAsync(CreateFlags.None, typeof(Cart)).ConfigureAwait(false);
                    initialized = true;
                }
            }
        }

        public Task<List<Cart>> GetItemsAsync()
        {
            return Database.Table<Cart>().ToListAsync();
        }

        public Task<List<Cart>> GetItemsSkuAsync(string sku)
        {
            
            // Binds sku as a parameter and returns every row with that Sku, or an empty list when
            // none match.
            return Database.QueryAsync<Cart>("SELECT * FROM [Cart] WHERE Sku = ?", sku);

        }

        public Task<Cart> GetItemAsync(int id)
        {
            return Database.Table<Cart>().Where(i => i.CartID == id).FirstOrDefaultAsync();
        }

        public Task<int> SaveItemAsync(Cart item)
        {
            // CartID 0 means the row is not yet stored; InsertAsync and UpdateAsync each resolve
            // to the number of rows written.
            if (item.CartID != 0)
            {

                return Database.UpdateAsync(item);
            }
            else
            {
                return Database.InsertAsync(item);
            }
        }

        public Task<int> DeleteItemAsync(Cart item)
        {
            return Database.DeleteAsync(item);
        }

        public Task<int> TruncateTableAsync()
        {
            // sqlite has no truncate table function uses delete command here 
            return Database.ExecuteAsync("DELETE FROM [Cart]");


        }

    }
}
