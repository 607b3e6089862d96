/*
 * Keeps LocalLogin rows in the local SQLite file through one static connection opened on first
 * use, with the table created by a background task the constructor does not wait for. Rows can be
 * read all at once, counted, or looked up by LocalLoginID or Email; GetItemAsync gives the first
 * match or null, while the SQL lookups give lists. Saving inserts when LocalLoginID is 0 and
 * updates otherwise.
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
    public class LoginDatabase
    {
        static readonly Lazy<SQLiteAsyncConnection> lazyInitializer = new Lazy<SQLiteAsyncConnection>(() =>
        {
            return new SQLiteAsyncConnection(AppConfiguration.DatabasePath, AppConfiguration.Flags);
        });
        static bool initialized = false;

        static SQLiteAsyncConnection Database
        {
            get
            {
                return lazyInitializer.Value;
            }
        }

        public LoginDatabase()
        {
            // Starts InitializeAsync on the thread pool and returns at once, so the table may not
            // exist yet when the constructor finishes.
            Task.Run(async () => { await InitializeAsync(); });
        }

        async Task InitializeAsync()
        {
            if (!initialized)
            {
                if (!Database.TableMappings.Any(m => m.MappedType.Name == typeof(LocalLogin).Name))
                {
                    await Database.CreateTablesAsync(CreateFlags.None, typeof(LocalLogin)).ConfigureAwait(false);
                    initialized = true;
                }
            }
        }

        public async Task<List<LocalLogin>> GetItemsAsync()
        {
            return await Database.Table<LocalLogin>().ToListAsync();
        }

        public async Task<int> GetTotalCountAsync()
        {
            return await Database.Table<LocalLogin>().CountAsync();
        }

        public async Task<List<LocalLogin>> GetItemsByIDAsync(string LocalLoginID)
        {
                // Binds the string argument as a parameter against LocalLoginID and returns all
                // matching rows, an empty list when none match.
                return await Database.QueryAsync<LocalLogin>("SELECT * FROM [LocalLogin] WHERE LocalLoginID = ?", LocalLoginID);

        }

        public async Task<List<LocalLogin>> GetItemsByEmailAsync(string Email)
        {
            return await Database.QueryAsync<LocalLogin>("SELECT * FROM [LocalLogin] WHERE Email = ?", Email);

        }

        public async Task<LocalLogin> GetItemAsync(int id)
        {
            // Resolves to null when no row has this LocalLoginID.
            return await Database.Table<LocalLogin>().Where(i => i.LocalLoginID == id).FirstOrDefaultAsync();
        }

        public async Task<int> SaveItemAsync(LocalLogin item)
        {
            // A LocalLoginID of 0 means the login has not been stored yet, so it is inserted; any
            // other value updates the row with that key. Both resolve to the rows affected.
            if (item.LocalLoginID != 0)
            {
                return await Database.UpdateAsync(item);
            }
            else
            {
                return await Database.InsertAsync(item);
            }
        }

        public async Task<int> DeleteItemAsync(LocalLogin item)
        {
            return await Database.DeleteAsync(item);
        }

    }
}
