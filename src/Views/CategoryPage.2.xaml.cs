using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Connectivity;
using CalmeTo.Constant;
using CalmeTo.Helpers;
using CalmeTo.Resources;
using CalmeTo.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryPage : ContentPage
    {

        private string categoryId = null;
        private string categoryName = null;
        private int pageNumber = 1;
        private bool firstLoadDone = false;

        ProductsViewModel model;
        readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1);

        public CategoryPage(string Id, string Name)
        {
            InitializeComponent();
            BindingContext = model = new ProductsViewModel(false, true, firstLoadDone);
            string title = AppResource.FirstMessage;
            // Titles longer than twenty characters are cut, so a 25-character message shows its
            // first 20 followed by "...".
            if (title.Length > 20)
            {
                title = title.Substring(0, 20) + "...";
            }
            Title = title;
            try
            {
                categoryId = Id;
                categoryName = Name;
                LoadAllCategories();
            }
            catch (Exception ex)
            {
                if (CrossConnectivity.Current.IsConnected == true)
                {
                    ConnectionTimedOut();
                }
                else
                {
                    ConnectionLost();
                }
            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (CrossConnectivity.Current.IsConnected == false)
            {
                pageNumber = 1;
                // This runs thirty seconds later on a thread-pool thread, and it runs even if the
                // connection has come back by then.
                Task.Delay(30000).ContinueWith(t => ConnectionLost());
            }
        }

        private void CollectionViewListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection == null || e.CurrentSelection.Count == 0)
            {
                return;
            }

            // Items in the subcategory grid are cast to CategoriesCollection; binding any other
            // type there throws here.
            CategoriesCollection collection = (CategoriesCollection)e.CurrentSelection[0];
            model.IsBusy = false;
            catName.Text = collection.Name;
            // Clearing the selection lets the same subcategory be picked again, since
            // SelectionChanged fires only when the selection changes.
            AllCatlist.SelectedItem = null;
            CateogryList.IsVisible = true;
            // Products after the first load are fetched when fewer than eight items remain below
            // the visible ones.
            model.ItemTreshold = 8;
            model.OnLoadViewAll(collection.ID);
        }

        private void ItemsCollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (!CrossConnectivity.Current.IsConnected)
            {
                ConnectionLost();
                return;
            }

            // The product list is bound to Products and its items are cast to RelatedItem; an
            // empty selection, as when it is cleared, throws here.
            RelatedItem product = (RelatedItem)e.CurrentSelection[0];
            model.IsBusy = false;
            // The details command takes a ProductsCollection, so the selected item is copied field
            // by field; a field added to both types must be added here too.
            ProductsCollection products = new ProductsCollection
            {
                ID = product.ID,
                Name = product.Name,
                Description = product.Description,
                Price = product.Price,
                ImageUrlSecondary = product.ImageUrlSecondary,
                ImageUrlMain = product.ImageUrlMain,
                StockAvailability = product.StockAvailability,
                TotalItems = product.TotalItems,
                TextColor = product.TextColor,
                Status = product.Status,
                TruePrice = product.TruePrice,
                OnSpecial = product.OnSpecial,
                PromoPrice = product.PromoPrice,
                Remove = product.Remove,
                AddOrRemove = product.AddOrRemove,
            };
            model.SelectedItemCommand?.Execute(products);
        }
    }
}
