/*
 * Lets the user search products and open one in detail. Once the search bar holds three or more
 * characters, the page asks the data service for the first page of up to 20 matches, with a flag
 * set when the text looks like a product code. The results are bound to the collection view, and a
 * spinner and an empty-result footer are switched on and off around each query. Tapping or
 * selecting a product pushes a detail page for it. Each appearance rewrites two preference values
 * and puts focus back in the search bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CalmeTo.CustomControls;
using CalmeTo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : ContentPage
    {
        /// <summary>
        /// One service instance serves both the search query and the stock lookup.
        /// </summary>
        readonly DataServiceAPI _dataServiceAPI = new DataServiceAPI();

        public SearchPage()
        {
            InitializeComponent();
            // Nothing has been searched yet, so the page starts with the empty-result footer
            // showing.
            EmptyList.IsVisible = true;
        }

        /// <summary>
        /// The menu opens a category without subcategories here, with its name and id.
        /// </summary>
        public SearchPage(string name, string id) : this()
        {
            Title = name;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // These preference values are written again on every appearance, including each return
            // from a detail page.
            Preferences.Set("PageType", "1");
            Preferences.Set("PageFrom", "child");
            SearchBarText.Focus();
        }

        async void WeatherForecastList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                // An item that is not a product reaches the detail page as null through the cast.
                await Navigation.PushAsync(new ItemDetailPage(e.Item as Models.Products));
            }
            catch (Exception ex)
            {
                // Navigation errors are shown to the user as a long alert, while search errors are
                // only logged.
                DependencyService.Get<IMessage>().LongAlert("Error: " + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Fires on every keystroke, and earlier requests are not cancelled. A reply that comes
        /// when the search bar no longer holds its text is dropped, so it cannot replace the
        /// results of a newer query.
        /// </summary>
        async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Below three characters nothing is queried and the "No result found" footer is
                // shown. The list bound to the collection is emptied, as for an empty result.
                if (e.NewTextValue.Length >= 3)
                {
                    Console.WriteLine("///--- Search text with number: " + IsDigitsOnly(e.NewTextValue).ToString());
                    // For "ab12" the flag is true, because two digits come before a third letter.
                    bool hasskusearch = IsDigitsOnly(e.NewTextValue);
                    EmptyList.IsVisible = false;
                    activityin.IsVisible = true;
                    activityin.IsRunning = true;
                    // This check only matters for text of three or more characters that is all
                    // whitespace, which shows the footer without querying.
                    if (!string.IsNullOrWhiteSpace(e.NewTextValue))
                    {
                        // The handler returns as soon as this work is queued; the query and all
                        // later UI updates run inside the lambda, outside the handler's try block.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            var productlist = new List<Models.Products>();
                            // Always asks for page 1 with a page size of 20, so at most one page
                            // of matches is shown.
                            var itemsearch = await _dataServiceAPI.GetSearchItemAsync(e.NewTextValue, 1, 20, hasskusearch);
                            if (SearchBarText.Text != e.NewTextValue) return;
                            if (itemsearch != null && itemsearch.Any())
                            {
                                if (itemsearch.Count > 0)
                                {
                                    foreach (var p in itemsearch)
                                    {
                                        productlist.Add(p);
                                    }
                                    // The collection view gets a new list built from the reply
                                    // each time.
                                    ItemsCollectionView.ItemsSource = productlist;
                                    activityin.IsVisible = false;
                                    activityin.IsRunning = false;
                                    EmptyList.IsVisible = false;
                                }
                                else
                                {
                                    activityin.IsVisible = false;
                                    activityin.IsRunning = false;
                                    EmptyList.IsVisible = true;
                                }
                            }
                            else
                            {
                                // An empty or null reply clears the list, so stale rows from an
                                // earlier query do not stay on screen.
                                ItemsCollectionView.ItemsSource = productlist;
                                activityin.IsVisible = false;
                                activityin.IsRunning = false;
                                EmptyList.IsVisible = true;
                            }
                        });
                    }
                    else
                    {
                        activityin.IsVisible = false;
                        activityin.IsRunning = false;
                        EmptyList.IsVisible = true;
                    }
                }
                else
                {
                    ItemsCollectionView.ItemsSource = new List<Models.Products>();
                    activityin.IsVisible = false;
                    activityin.IsRunning = false;
                    EmptyList.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure resets the spinner and shows the footer so the page is not left
                // loading.
                activityin.IsVisible = false;
                activityin.IsRunning = false;
                EmptyList.IsVisible = true;
                Console.WriteLine("//------------ Error ---: " + ex.Message.ToString());
            }

        }
        /// <summary>
        /// Scans from the left and stops at whichever comes first: two digits give true, three
        /// non-digits give false. The counts need not be consecutive, so "a1b2" gives true. Text
        /// that reaches neither count, such as "a1b", gives false.
        /// </summary>
        static bool IsDigitsOnly(string str)
        {
            var isDigit = new StringBuilder();
            var isChar = new StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                if (char.IsDigit(str[i]))
                {
                    isDigit.Append(str[i]);
                    if (isDigit.Length >= 2)
                    {
                        Console.WriteLine("/// search full digit: " + isDigit);
                        return true;
                    }
                }
                else
                {
                    isChar.Append(str[i]);
                    if (isChar.Length >= 3)
                    {
                        Console.WriteLine("/// search full char: " + isChar);
                        return false;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Returns the special price only when both date strings are present and the current time
        /// lies between the from date and the to date, both ends included; otherwise it returns an
        /// empty string.
        /// </summary>
        private static string GetHasSpecialPrice(string specialfromdate, string specialtodate, string specialPrice)
        {
            // Both dates are parsed with US culture rules, so "03/04/2024" reads as March 4 on any
            // device; a string that cannot be parsed throws out of this method.
            var usCulture = new System.Globalization.CultureInfo("en-US");
            string inputStrTime = specialtodate;
            string inputStrDate = specialfromdate;
            string strNeedPrice = "";

            if (!string.IsNullOrEmpty(inputStrTime) && !string.IsNullOrEmpty(inputStrDate))
            {
                DateTime today2date = Convert.ToDateTime(inputStrDate.ToString(), usCulture);
                DateTime taskdate = Convert.ToDateTime(inputStrTime.ToString(), usCulture);

                if (today2date <= DateTime.Now && taskdate >= DateTime.Now)
                {
                    strNeedPrice = specialPrice;
                    return strNeedPrice;
                }
                else
                {
                    return strNeedPrice;
                }
            }
            else
            {
                return strNeedPrice;
            }

        }

        /// <summary>
        /// Gives false both when the service reports no stock and when the lookup throws.
        /// </summary>
        bool GetItemsStock(string sku)
        {
            bool isInStock = false;
            try
            {
                String skustr = sku;
                // The async lookup runs on a pool thread, and the calling thread blocks on Result
                // until it finishes.
                isInStock = Task.Run(() => _dataServiceAPI.GetItemStockAsync(skustr)).Result.IsInStock;
            }
            catch (Exception ex)
            {
                Console.WriteLine("//------------ Cart add Error: ---: " + ex.Message.ToString());
            }
            return isInStock;
        }

        async void ItemsCollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The selection is cleared at once, so the same product can be tapped again on
                // return; the clearing itself (null) opens nothing.
                var item = e.CurrentSelection.FirstOrDefault();
                if (item == null) return;
                // Clearing the selection raises this handler again with an empty selection, which
                // the null check above ends.
                ItemsCollectionView.SelectedItem = null;
                await Navigation.PushAsync(new ItemDetailPage(item as Models.Products));
            }
            catch (Exception ex)
            {
                DependencyService.Get<IMessage>().LongAlert("Error: " + ex.Message.ToString());
            }
        }
    }
}
