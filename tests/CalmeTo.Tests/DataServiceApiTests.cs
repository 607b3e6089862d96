/*
 * Calls DataServiceAPI directly against the shop server from the class fixture, whose CALMETO_*
 * settings reach the API through the environment. The tests check category paging, name and SKU
 * search, an order's life cycle, and login.
 */
using System.Linq;
using System.Threading.Tasks;
using CalmeTo.Services;
using System;
using Xunit;

namespace CalmeTo.Tests
{
    /// <summary>
    /// DataServiceAPI against the shop stand-in (one for the class; the settings are process-wide).
    /// </summary>
    public class DataServiceApiTests : IClassFixture<ShopServer>
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so every test gets its own API object while
        /// sharing one server.
        /// </summary>
        readonly DataServiceAPI api = new DataServiceAPI();

        [Fact]
        public async Task CategoryProductsComeByCategoryAPageAtATime()
        {
            // Pages are numbered from 1. Category 858 holds four products, so with a page size of
            // 3, page 1 has three, page 2 has one and page 3 has none.
            var first = await api.GetCategoryItemAsync("858", 1, 3);
            var second = await api.GetCategoryItemAsync("858", 2, 3);

            Assert.Equal(3, first.Count);
            Assert.Single(second);
            Assert.All(first.Concat(second), p => Assert.Contains(p.extension_attributes.CategoryLinks, l => l.CategoryId == "858"));
            // Four distinct SKUs across the two pages show that the pages do not overlap.
            Assert.Equal(4, first.Concat(second).Select(p => p.sku).Distinct().Count());
            Assert.Empty(await api.GetCategoryItemAsync("858", 3, 3));
        }

        [Fact]
        public async Task SearchMatchesNamesOrSkusAndFillsWhatTheListsShow()
        {
            var byName = await api.GetSearchItemAsync("tea", 1, 20, false);
            Assert.Equal(new[] { "Black Tea 400g", "Green Tea 100 Bags" }, byName.Select(p => p.name).OrderBy(n => n));
            // With false, only names are searched, so a SKU finds nothing. With true, "100"
            // matches all five SKUs.
            Assert.Empty(await api.GetSearchItemAsync("1001", 1, 20, false));

            var bySku = (await api.GetSearchItemAsync("100", 1, 20, true)).ToDictionary(p => p.sku);
            Assert.Equal(new[] { "1001", "1002", "1003", "1004", "1005" }, bySku.Keys.OrderBy(k => k));
            Assert.False(bySku["1005"].HasItemInStock);
            Assert.True(bySku["1001"].HasItemInStock);
            // HasSpecialPrice is text: the special price, or empty when there is none.
            Assert.Equal("175.0", bySku["1003"].HasSpecialPrice);
            Assert.Equal("", bySku["1002"].HasSpecialPrice);
            Assert.Equal("Buy 3 for ৳430 each and save 4%", bySku["1001"].tier_message);
        }

        [Fact]
        public async Task AnOrderPostedIsListedByEmailAndCancelledOnce()
        {
            // The JSON uses single quotes. The returned entity_id and increment_id are what the
            // later calls identify the order by.
            var posted = await api.PostCustomersOrderAsync("{'entity': {'customer_email': 'order-test@example.com', 'grand_total': 450, "
                + "'items': [{'sku': '1001', 'name': 'Miniket Rice 5kg', 'base_price': 450, 'qty_ordered': 1}]}}");

            var listed = Assert.Single(await api.GetCustomersOrderAsync("order-test@example.com", 1, 10));
            Assert.Equal(posted.increment_id, listed.increment_id);
            Assert.Equal("pending", listed.status);

            Assert.True(await api.PostCancelOrderAsync(posted.entity_id.ToString()));
            // Cancelling is accepted once. A second cancel of the same order returns false.
            Assert.False(await api.PostCancelOrderAsync(posted.entity_id.ToString()));
            var details = await api.GetCustomersOrderDetailsAsync(posted.entity_id.ToString());
            Assert.Equal("canceled", details.Status);
            Assert.Equal("Miniket Rice 5kg", Assert.Single(details.Items).Name);
        }

        [Fact]
        public async Task TheLoginTokenOpensCustomersMeAndNothingElseDoes()
        {
            var token = await api.LoginAsync("rahim@example.com", "Rahim1234");

            Assert.Equal("rahim@example.com", (await api.GetCustomersAsync(token)).email);
            // A null token yields a customer with no email rather than an exception, while a wrong
            // password makes LoginAsync throw.
            Assert.Null((await api.GetCustomersAsync(null)).email);
            await Assert.ThrowsAnyAsync<Exception>(() => api.LoginAsync("rahim@example.com", "wrong"));
        }
    }
}
