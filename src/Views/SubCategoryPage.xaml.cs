/*
 * Shows a category's child categories and its products, and refreshes the cart badge each time the
 * page appears. The constructor sets the title and binds a ProductsViewModel built from the id.
 * OnAppearing then records the page type in preferences, fetches the child categories for that
 * same id and sizes their list to fit. List taps and selections open an ItemDetailPage for the
 * chosen item, and the toolbar handlers open the search and cart pages. productID is the state
 * that the constructor and OnAppearing share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalmeTo.CustomControls;
using CalmeTo.Data;
using CalmeTo.Models;
using CalmeTo.Services;
using CalmeTo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubCategoryPage : ContentPage
    {
        /// <summary>
        /// Starts as an empty string, so a page built with the parameterless constructor still
        /// passes a non-null id to the category fetch.
        /// </summary>
        public string productID = "";
        public string pname;
        public string imgurl;
        public decimal price;
        public decimal netprice;
        public string sku;
        public decimal qty;
        public int newid;

        private DataServiceAPI _apiCategory = new DataServiceAPI();
        private CartDatabase _cartDatabase = new CartDatabase();
        private WishDatabase _wishListDatabase = new WishDatabase();

        public SubCategoryPage()
        {
            InitializeComponent();
        }
        public SubCategoryPage(string name, string id)
        {
            InitializeComponent();
            // name must be non-null, because calling ToString on a null reference throws before
            // the title is set.
            Title = name.ToString();
            productID = id;
            BindingContext = new ProductsViewModel(productID);

            Console.WriteLine("//----- Height: ---" + ((App.screenHeight * 20) / 100).ToString());
            Console.WriteLine("//----- Width: ---" + ((App.screenWidth * 170) / 100).ToString());
        }

        protected async override void OnAppearing()
        {
            // GetTotalCart is async void and is not awaited, so the badge update runs alongside
            // the category fetch below rather than before it.
            GetTotalCart();
            base.OnAppearing();
            Preferences.Set("PageType", "1");
            Preferences.Set("PageFrom", "child");

            activityin.IsRunning = true;
            activityin.IsVisible = true;

            List<ChildrenData> child_cat = await _apiCategory.GetCategoryByIdJSON(productID);
            if (child_cat.Count > 0)
            {
                catName.IsVisible = true;
                AllCatlist.IsVisible = true;
                AllCatlist.ItemsSource = child_cat;
                // The row height depends on the child count: 100 for one child, 70 for three and
                // 40 otherwise. For example, three children give 3*70 + 10*3 = 240.
                int len = 40;
                if(child_cat.Count == 1)
                {
                    len = 100;
                }
                else if(child_cat.Count == 3)
                {
                    len = 70;
                }
                else
                {
                    len = 40;
                }
                if (child_cat.Count > 50)
                {
                    // Above 50 children the 10-per-row spacing is dropped, so 60 children give
                    // 60*40 = 2400.
                    AllCatlist.HeightRequest = child_cat.Count * len;
                }
                else
                {
                    AllCatlist.HeightRequest = (child_cat.Count * len) + (10 * child_cat.Count);
                }
                
            }
            else
            {
                catName.IsVisible = false;
                AllCatlist.IsVisible = false;
            }
            activityin.IsRunning = false;
            activityin.IsVisible = false;

        }
        private async void GetTotalCart()
        {
            var resultSet = await _cartDatabase.GetItemsAsync();
            // The badge is set when the cart has at least one row, and cleared when it has none.
            if (resultSet.Count > 0)
            {
                // The loop leaves qty equal to resultSet.Count, so the badge counts cart rows, not
                // item quantities. For example, three rows show 3.
                qty = 0;
                for (int i = 0; i < resultSet.Count; i++)
                {
                    qty = i + 1;

                }

                if (!string.IsNullOrEmpty(qty.ToString()))
                {
                    // ElementAt(1) targets the second toolbar item, so the page needs at least two
                    // toolbar items or this call throws.
                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems.ElementAt(1), string.Format("{0}", qty), Color.Red, Color.White);
                }
            }
            else
            {
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems.ElementAt(1), "", Color.Red, Color.White);
            }

        }
        async void CateogryList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var pp = e.Item;
                // The as cast gives null for an item that is not a Products, and that null is
                // passed on. Any exception from building or pushing the page becomes a long alert.
                ItemDetailPage s = new ItemDetailPage(e.Item as Products);

                await Navigation.PushAsync(s);
            }
            catch (Exception ex)
            {
                DependencyService.Get<IMessage>().LongAlert("Error: " + ex.Message.ToString());
            }
        }
        private async void Search_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SearchPage());

        }
        private void ShoppingBag_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new CartPage());
        }

        async void ItemsCollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var cc = e.CurrentSelection.FirstOrDefault();
                // Cleared at once, so the same product can be tapped again on return.
                if (cc == null) return;
                // Clearing the selection raises this handler again with an empty selection, and
                // the null check above ends that call at once.
                ItemsCollectionView.SelectedItem = null;
                ItemDetailPage s = new ItemDetailPage(e.CurrentSelection.FirstOrDefault() as Products);

                await Navigation.PushAsync(s);

            }
            catch (Exception ex)
            {
                DependencyService.Get<IMessage>().LongAlert("Error: " + ex.Message.ToString());
            }
        }
    }
}
