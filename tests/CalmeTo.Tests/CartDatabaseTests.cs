/*
 * Saves one cart row to a freshly created CartDatabase, reads it back by SKU and then truncates
 * the table.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CalmeTo.Data;
using CalmeTo.Models;
using Xunit;

namespace CalmeTo.Tests
{
    public class CartDatabaseTests
    {
        [Fact]
        public async Task SavedRowComesBackBySkuAndTruncateEmptiesTheCart()
        {
            var folder = Path.Combine(Path.GetTempPath(), "calmeto-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // XDG_DATA_HOME points at a new temp folder before the database is created, so no rows
            // from an earlier run are present.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            var db = new CartDatabase();
            // Half a second passes before the first save, giving any setup the constructor started
            // time to finish.
            await Task.Delay(500);

            await db.SaveItemAsync(new Cart { Sku = "SKU-1", Name = "Rice", Quantity = 2, netPrice = 120m });
            var rows = await db.GetItemsSkuAsync("SKU-1");
            Assert.Single(rows);
            Assert.Equal("Rice", rows[0].Name);
            // The price saved as netPrice is read back as CartPrice.
            Assert.Equal(120m, rows[0].CartPrice);

            await db.TruncateTableAsync();
            Assert.Empty(await db.GetItemsAsync());
        }
    }
}
