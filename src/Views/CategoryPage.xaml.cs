/*
 * Displays one category's products and opens product detail, search and cart pages from it. The
 * two-argument constructor sets the title, keeps the category id and binds a ProductsViewModel
 * built from that id. OnAppearing refreshes the cart badge, stores page preferences, then fetches
 * the category's items by the kept id and sizes the list to fit them, showing a spinner while it
 * waits. Item taps and item selections both push an ItemDetailPage for the chosen product.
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
    public partial class CategoryPage : ContentPage
    {
        /// <summary>
        /// Set by the two-argument constructor and read by OnAppearing as the id for the fetch.
        /// </summary>
        public string productID = "";

        private readonly DataServiceAPI _apiCategory = new DataServiceAPI();

        private readonly CartDatabase _cartDatabase = new CartDatabase();
        private readonly WishDatabase _wishListDatabase = new WishDatabase();

        public string pname;
        public string imgurl;
        public decimal price, netprice;
        public string sku;

        /// <summary>
        /// Holds the count shown on the cart badge; GetTotalCart sets it on each appearance.
        /// </summary>
        public decimal qty;

        public int newid;

        public CategoryPage()
        {
            InitializeComponent();
            AllCatlist.ItemTemplate = CreateCategoryTemplate();
        }

        public CategoryPage(string name, string id)
        {
            InitializeComponent();
            AllCatlist.ItemTemplate = CreateCategoryTemplate();

            Title = name.ToString();

            productID = id;

            BindingContext = new ProductsViewModel(productID);
        }

        protected override async void OnAppearing()
        {
            // Runs without being awaited, so the badge update goes on alongside the fetch below.
            GetTotalCart();
            base.OnAppearing();

            Preferences.Set("PageType", "1");
            Preferences.Set("PageFrom", "root");

            activityin.IsRunning = true;
            activityin.IsVisible = true;

            try
            {
                // The list is fetched again on every appearance, so returning from a detail page
                // reloads it.
                var activeLstItems = await _apiCategory.GetCategoryByIdJSON(productID);

                if (activeLstItems.Count > 0)
                {
                    catName.IsVisible = true;
                    AllCatlist.IsVisible = true;
                    AllCatlist.ItemsSource = activeLstItems;

                    // Row height is 100 for one item, 70 for three, and 50 for any other count.
                    // For 4 items the list height is 4*50 + 4*2*5 = 240; past 18 items the spacing
                    // factor drops to 3, so 20 items give 20*50 + 20*2*3 = 1120.
                    var count = activeLstItems.Count == 1 ? 100 : activeLstItems.Count == 3 ? 70 : 50;
                    AllCatlist.HeightRequest = activeLstItems.Count * count + activeLstItems.Count * 2 * (activeLstItems.Count > 18 ? 3 : 5);
                }
                else
                {
                    catName.IsVisible = false;
                    AllCatlist.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                // A failed fetch is only logged; the spinner below is still hidden afterwards.
                Console.WriteLine("///-------- Error ---:" + ex.Message.ToString());
            }

            activityin.IsRunning = false;
            activityin.IsVisible = false;
        }

        private async void GetTotalCart()
        {
            List<Cart> cartLst = new List<Cart>();
            cartLst = await _cartDatabase.GetItemsAsync();

            // With an empty cart the badge is cleared.
            if (cartLst.Count > 0)
            {
                // The loop leaves qty equal to the number of cart entries, not the sum of their
                // quantities: 3 entries give a badge of 3.
                qty = 0;

                int cCount = cartLst.Count;
                for (int quantityCart = 1; quantityCart <= cCount; quantityCart++)
                {
                    qty = quantityCart;
                }

                if (!string.IsNullOrEmpty(qty.ToString()))
                {
                    // The badge always goes on the second toolbar item; ElementAt throws if the
                    // page has fewer than two.
                    var titem = ToolbarItems.ElementAt(1);
                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, titem, string.Format("{0}", qty.ToString()), Color.Red, Color.White);
                }
            }
            else
            {
                // An empty string as the badge text removes the number from the cart icon.
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems.ElementAt(1), "", Color.Red, Color.White);
            }
        }

        public void CollectionViewListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateSelectionData(e.PreviousSelection, e.CurrentSelection);
        }

        private async void CateogryList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var contact = e.Item;

                // The item is cast with as, so anything that is not a Products reaches the detail
                // page as null.
                ItemDetailPage oSlideMenuPage = new ItemDetailPage(e.Item as Products);
                await Navigation.PushAsync(oSlideMenuPage);
            }
            catch (Exception ex)
            {
                // Failures while building or pushing the page are shown to the user as a long
                // alert.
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

        private async void ItemsCollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The selection is cleared at once, so the same product can be tapped again on
                // return; the clearing itself (null) opens nothing.
                var contact = e.CurrentSelection.FirstOrDefault() as Products;
                if (contact == null) return;
                ItemsCollectionView.SelectedItem = null;

                // Reads the same first selection again, which is the product already checked in
                // contact.
                ItemDetailPage oSlideMenuPage = new ItemDetailPage(e.CurrentSelection.FirstOrDefault() as Products);
                await Navigation.PushAsync(oSlideMenuPage);
            }
            catch (Exception ex)
            {
                DependencyService.Get<IMessage>().LongAlert("Error: " + ex.Message.ToString());
            }
        }
    }
}
