/*
 * Loads the category list for CategoryPage from the store's REST API and exposes it as a bindable
 * collection. The constructor starts GrabMenuName on a thread-pool task without awaiting it.
 * GetItemAsync sends an authorised GET when NetworkCheck reports a connection and deserializes the
 * JSON into CategoryList. GrabMenuName then replaces Items, which raises a change notification.
 * Tapping an item only shows an alert with its text.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using CalmeTo.CustomControls;
using CalmeTo.Helpers;
using CalmeTo.Models;
using CalmeTo.Services;
using CalmeTo.Views;
using Xamarin.Forms;
using static Xamarin.Essentials.Permissions;

namespace CalmeTo.ViewModels
{
    public class CategoryViewModel : BindableObject
    {
        CategoryPage mainPage;
        public CategoryViewModel(CategoryPage mainPage)
        {
            this.mainPage = mainPage;

            // The task is discarded, so Items is assigned off the UI thread and any exception from
            // the request goes unobserved.
            Task.Run(async () =>
            {
                await GrabMenuName();
            });
        }

        ObservableCollection<ChildrenData> _items = new ObservableCollection<ChildrenData>();

        public ObservableCollection<ChildrenData> Items
        {
            get
            {
                return _items;
            }

            set
            {
                // Replacing the collection with the same reference raises nothing. A new
                // collection always notifies.
                if (_items != value)
                {
                    _items = value;
                    OnPropertyChanged(nameof(Items));
                }
            }
        }

        public async Task GrabMenuName()
        {
            var menuName = await GetItemAsync();
            Items = new ObservableCollection<ChildrenData>(menuName);
        }

        public async Task<List<ChildrenData>> GetItemAsync()
        {
            var list = new List<ChildrenData>();
            if (NetworkCheck.IsInternet())
            {
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(AppConfiguration.AccessName, AppConfiguration.AccessToken);
                var uri = AppConfiguration.BaseApiAddress + "V1/categories/list?searchCriteria[sortOrders]=0";
                var response = await client.GetAsync(uri);
                var content = await response.Content.ReadAsStringAsync();
                var items = new CategoryList();
                // The response status is not checked, so any non-empty body is parsed as a
                // CategoryList.
                if (content != "")
                {
                    items = Newtonsoft.Json.JsonConvert.DeserializeObject<CategoryList>(content);
                }
                list = items.items;
            }
            else
            {
                // When offline, the user sees a long toast and the method returns the empty list.
                DependencyService.Get<IMessage>().LongAlert("Check your internet connection.");
            }
            return list;
        }

        public Command ItemTappedCommand
        {
            get
            {
                // Each read of the property builds a new Command.
                return new Command((data) =>
                {
                    mainPage.DisplayAlert("FlowListView", data?.ToString() ?? "", "Ok");
                });
            }
        }
    }
}
