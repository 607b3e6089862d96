/*
 * Loads product lists from the shop's REST products endpoint and implements IDataStore<Products>.
 * Each public fetch first checks NetworkCheck.IsInternet. When that fails, it shows a long toast
 * through the IMessage dependency service and returns an empty list. When it passes, it sends an
 * authorized GET using AppConfiguration's access name and token, then deserializes a ProductList
 * and returns its items. The interface's ObservableCollection members are implemented to throw
 * NotSupportedException, so callers must reach the List-returning methods through MockDataStore
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CalmeTo.Models;
using Xamarin.Forms;
using CalmeTo.Helpers;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using CalmeTo.CustomControls;

namespace CalmeTo.Services
{
    public class MockDataStore : IDataStore<Products>
    {
        readonly List<Products> items;

        public MockDataStore()
        {
        }
        async Task DownloadDataAsync()
        {
            var response = await GetItemAsync();
            items.AddRange(response);
        }
        /// <summary>
        /// Uses GetAsync, which does not throw on an error status, so the body is read whatever the
        /// status is. An empty body skips deserializing, and the result is then the items of a
        /// freshly constructed ProductList.
        /// </summary>
        public async Task<List<Products>> GetItemAsync()
        {
            List<Products> item = new List<Products>();
            if (NetworkCheck.IsInternet())
            {
                var client = new HttpClient();
                
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(AppConfiguration.AccessName, AppConfiguration.AccessToken);
                // Requests only the first page, with ten products.
                var response = await client.GetAsync(AppConfiguration.BaseApiAddress + "V1/products?searchCriteria[page_size]=10");
                var contents = await response.Content.ReadAsStringAsync();
                ProductList myfav = new ProductList();
                if (contents != "")
                {
                    myfav = JsonConvert.DeserializeObject<ProductList>(contents);
                }
                item = myfav.items;
            }
            else
            {
                DependencyService.Get<IMessage>().LongAlert("Check your internet connection.");
            }
            return item;
        }

        public async Task<List<Products>> GetItemsAsync(bool forceRefresh = false)
        {
			List<Products> item = new List<Products>();
            if (NetworkCheck.IsInternet())
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(AppConfiguration.AccessName, AppConfiguration.AccessToken);
                // The body is the object wrapping the items list, as GetItemAsync reads it.
                // GetStringAsync throws on a non-success status.
                var results = await client.GetStringAsync(AppConfiguration.BaseApiAddress + "V1/products?searchCriteria[page_size]=10");
                // Json.NET returns null for a body of "null", so reading items from that result
                // would throw.
                item = JsonConvert.DeserializeObject<ProductList>(results).items;
            }
            else
            {
                DependencyService.Get<IMessage>().LongAlert("Check your internet connection.");
            }
            return item;

        }
        /// <summary>
        /// Sends pageIndex as currentPage. For example, pageIndex 2 with pageSize 20 requests
        /// "V1/products?searchCriteria[page_size]=20&amp;searchCriteria[currentPage]=2".
        /// </summary>
        public async Task<List<Products>> GetItemsAsync(int pageIndex, int pageSize)
        {
            List<Products> item = new List<Products>();
            if (NetworkCheck.IsInternet())
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(AppConfiguration.AccessName, AppConfiguration.AccessToken);
                var results = await client.GetStringAsync(AppConfiguration.BaseApiAddress + "V1/products?searchCriteria[page_size]=" + pageSize + "&searchCriteria[currentPage]=" + pageIndex);
                item = JsonConvert.DeserializeObject<ProductList>(results).items;
            }
            else
            {
                DependencyService.Get<IMessage>().LongAlert("Check your internet connection.");
            }
            return item;

        }
        /// <summary>
        /// This explicit interface member takes the interface's GetItemAsync signature, so calling
        /// it through IDataStore&lt;Products&gt; throws NotSupportedException, while a direct call
        /// on MockDataStore reaches the public list method.
        /// </summary>
        Task<ObservableCollection<Products>> IDataStore<Products>.GetItemAsync()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Public, but it always throws, so the page size never reaches the API.
        /// </summary>
        public Task<ObservableCollection<Products>> GetItemAsync(int pagesize)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Explicit, like the interface's GetItemAsync, so only calls made through the interface
        /// throw here.
        /// </summary>
        Task<ObservableCollection<Products>> IDataStore<Products>.GetItemsAsync(bool forceRefresh)
        {
            throw new NotSupportedException();
        }
    }
}
