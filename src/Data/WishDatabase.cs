/*
 * Stores wish-list entries as Wish rows in the local SQLite file through one static connection
 * opened on first use. The constructor starts table creation in the background without waiting for
 * it. Methods return the connection's tasks directly; saves update when WishID is nonzero and
 * insert otherwise, and TruncateTableAsync removes every row.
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
    public class WishDatabase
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

        public WishDatabase()
        {
            Task.Run(async () => { await InitializeAsync(); });
        }

        async Task InitializeAsync()
        {
            if (!initialized)
            {
                if (!Database.TableMappings.Any(m => m.MappedType.Name == typeof(Wish).Name))
                {
                    await Database.CreateTablesAsync(CreateFlags.None, typeof(Wish)).ConfigureAwait(false);
                    initialized = true;
                }
            }
        }

        public Task<List<Wish>> GetItemsAsync()
        {
            return Database.Table<Wish>().ToListAsync();
        }

        public Task<List<Wish>> GetItemsSkuAsync(string sku)
        {
            
            // Binds sku as a parameter and returns every Wish row with that Sku, an empty list
            // when none match.
            return Database.QueryAsync<Wish>("SELECT * FROM [Wish] WHERE Sku = ?", sku);

        }

        public Task<Wish> GetItemAsync(int id)
        {
            return Database.Table<Wish>().Where(i => i.WishID == id).FirstOrDefaultAsync();
        }

        public Task<int> SaveItemAsync(Wish item)
        {
            // WishID 0 means the entry is not yet stored; the update or insert resolves to the
            // rows written.
            if (item.WishID != 0)
            {

                return Database.UpdateAsync(item);
            }
            else
            {
                return Database.InsertAsync(item);
            }
        }

        public Task<int> DeleteItemAsync(Wish item)
        {
            return Database.DeleteAsync(item);
        }

        /// <summary>
        /// Resolves to the number of rows deleted.
        /// </summary>
        public Task<int> TruncateTableAsync()
        {
            // sqlite has no truncate table function uses delete command here 
            return Database.ExecuteAsync("DELETE FROM [Wish]");


        }

    }
}
