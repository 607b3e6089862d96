/*
 * Code-behind for a Xamarin.Forms page that reads product and customer data from a REST API using
 * the token in AppConfiguration. Each time the page appears, GetCategoryJSON fetches the
 * customers, and OnAppearing keeps those whose addresses contain a given Address and logs their
 * first names. GetJSON loads products into ItemsListView. ViewCell_Tapped uses the lastCell field
 * to keep a single cell highlighted at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using System.Threading.Tasks;
using CalmeTo.Models;
using CalmeTo.Services;
using CalmeTo.Helpers;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;

namespace CalmeTo.Views
{
    [DesignTimeVisible(false)]
    public partial class ItemsPage : ContentPage
    {
        /// <summary>
        /// The cell highlighted last, so the next tap can clear it; it is null until a tapped cell
        /// with a View has been highlighted.
        /// </summary>
        ViewCell lastCell;
        /// <summary>
        /// Set again each time the page appears, from GetCategoryJSON's result.
        /// </summary>
        public List<Customers> tempdata;
        public ItemsPage()
        {
            Title = "Products";
         
            InitializeComponent();
        }
        /// <summary>
        /// async void: a failed request (the network dropping, the server resetting) is caught here
        /// and shown as a toast, as GetCategoryJSON does.
        /// </summary>
        public async void GetJSON()
        {
            try
            {
                // When there is no connection, an alert is shown instead of a request being sent.
                bool isNetwork = NetworkCheck.IsInternet();
                if (isNetwork == true)
                {
                    
                    var client = new HttpClient();
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(AppConfiguration.AccessName, AppConfiguration.AccessToken);
                    // page_size=100 asks for a single page of at most 100 products.
                    var response = await client.GetAsync(AppConfiguration.BaseApiAddress + "V1/products?searchCriteria[page_size]=100");
                    string result = await response.Content.ReadAsStringAsync();


                    ProductList newshow = new ProductList();
                    // An empty body leaves newshow as a new ProductList, so the list is bound to
                    // that object's default items.
                    if (result != "")
                    {
                        newshow = JsonConvert.DeserializeObject<ProductList>(result);
                    }

                    ItemsListView.ItemsSource = newshow.items;
                }
                else
                {
                await DisplayAlert("JSONParsing", "No network is available.", "Ok");
            }
            }
            catch (Exception)
            {
                DependencyService.Get<CalmeTo.CustomControls.IMessage>().LongAlert("We have been encountered api related problem. Please try again.");
            }
        }
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
        }

        async void AddItem_Clicked(object sender, EventArgs e)
        {
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            Address student1 = new Address { telephone = "01700000000" };
            // Awaited, so the page stays responsive while the customer search runs; GetCategoryJSON
            // catches its own failures.
            tempdata = await GetCategoryJSON();


            if (tempdata != null)
            {
                // Contains compares through Address's own equality, so which customers match
                // depends on how Address compares.
                var query = tempdata.Where(x => x.addresses.Contains(student1)).ToList();
                foreach (var emp in query)
                {
                    Console.WriteLine("///---------- Customer details: " + emp.firstname);
                }


            }
        }

        #region Cell effects


        void ViewCell_Tapped(object sender, EventArgs e)
        {
            // The previous highlight is cleared first, so only one cell stays colored.
            if (lastCell != null)
                lastCell.View.BackgroundColor = Color.Transparent;
            var viewCell = (ViewCell)sender;
            // A cell with no View is neither colored nor remembered, so lastCell keeps pointing at
            // the earlier cell.
            if (viewCell.View != null)
            {
                viewCell.View.BackgroundColor = Color.FromHex("#b0d235");
                lastCell = viewCell;
            }
        }
        #endregion

        public async Task<List<Customers>> GetCategoryJSON()
        {
            // Starting from an empty list means that being offline or hitting an exception returns
            // an empty list rather than null.
            List<Customers> ideas = new List<Customers>();
            
            try
            {
                // Unlike GetJSON, being offline returns the empty list here without any message.
                if (CrossConnectivity.Current.IsConnected)
                {
                    var client = new HttpClient();
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(AppConfiguration.AccessName, AppConfiguration.AccessToken);
                    // No page size is given, so the server's default paging applies.
                    var response = await client.GetAsync(AppConfiguration.BaseApiAddress + "V1/customers/search?searchCriteria[sortOrders][0][direction]=asc");
                    string result = await response.Content.ReadAsStringAsync();
                    AllCustomerList facultylist = new AllCustomerList();
                    if (result != "")
                    {
                        facultylist = JsonConvert.DeserializeObject<AllCustomerList>(result);
                    }
                    // This can be null if the JSON has no items, which is why OnAppearing checks
                    // for null.
                    ideas = facultylist.items;
                }
            }
            catch (Exception)
            {
                DependencyService.Get<CalmeTo.CustomControls.IMessage>().LongAlert("We have been encountered api related problem. Please try again.");
            }
            return ideas;
        }
    }

}
