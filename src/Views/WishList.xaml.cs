/*
 * Shows the wish list kept in local SQLite storage. Each time the page appears, it clears the
 * navigation stack of every page below it except the login page, then reloads the rows. Each row
 * gets a stock flag fetched per SKU from the data service. The page then switches between the list
 * and an empty-state view. Deleting an item looks it up by SKU, builds a Wish from the match,
 * deletes it, shows a platform-specific message and reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CalmeTo.Data;
using CalmeTo.Models;
using CalmeTo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using CalmeTo.CustomControls;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WishList : ContentPage
    {
        /// <summary>
        /// Scratch fields that DeleteWisht_Clicked fills from the matching rows before it builds
        /// the Wish to delete.
        /// </summary>
        public string sku;
        public int qty;
        public int newid;
        public decimal price, netprice;
        public string pname, imgurl;
        WishDatabase _wishDatabase = new WishDatabase();
        private readonly DataServiceAPI _dataServiceAPI = new DataServiceAPI();

        public WishList()
        {
            InitializeComponent();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            Preferences.Set("PageType", "1");
            Preferences.Set("PageFrom", "child");

            //Remove all Stack页面
            int count = Navigation.NavigationStack.Count - 1;
            // Indexes are visited from count-1 down to 0, so the current page at the top of the
            // stack is never removed. For a stack of 4 pages, count is 3 and the loop checks
            // indexes 2, 1 and 0. Going downward means each removal leaves the lower indexes still
            // to be visited in place.
            for (int i = 1; i <= count; i++)
            {
                if (Navigation.NavigationStack.Count == 0)
                {
                    return;
                }

                // Pages are matched by their runtime type name, so only a page whose class is
                // named exactly LoginPage is kept.
                if (Navigation.NavigationStack[count - i].GetType().Name != "LoginPage") //查找登录页面
                {
                    Navigation.RemovePage(Navigation.NavigationStack[count - i]); //Remove every page except the login page
                }
            }
            // GetJSON is async void and is not awaited, so OnAppearing returns before the list has
            // loaded.
            GetJSON();
        }
        public async void GetJSON()
        {
            List<Wish> Wishlist = new List<Wish>();
            
            List<Wish> items = await _wishDatabase.GetItemsAsync(); // Get data from SQLite
            if(items.Count > 0)
            {
                foreach (var item in items)
                {
                    // The stock flag is computed inline for each row, so every row waits on its
                    // own service call before the list is shown.
                    Wishlist.Add(new Wish
                    {
                        WishID = item.WishID,
                        Sku = item.Sku,
                        Item_ID = item.Item_ID,
                        Price = item.Price,
                        SpecialPrice = item.SpecialPrice,
                        netPrice = item.netPrice,
                        Quantity = item.Quantity,
                        Name = item.Name,
                        Imageurl = item.Imageurl,                        
                        quantityandstockstatus = item.quantityandstockstatus,
                        Done = item.Done,
                        HasItemInStock = GetItemsStock(item.Sku)
                    });
                }
                // The list is only bound when there is at least one row. On an empty result, only
                // the visibility switches and the old ItemsSource stays as it was.
                CateogryList.ItemsSource = Wishlist; //Shows list of data in ListView
                DataList.IsVisible = true;
                EmptyList.IsVisible = false;
            }
            else
            {
                DataList.IsVisible = false;
                EmptyList.IsVisible = true;
            }
            
        }

        /// <summary>
        /// Blocks on the stock call through Task.Run(...).Result. Any exception, including one
        /// wrapped in an AggregateException, is logged and the item counts as out of stock.
        /// </summary>
        private bool GetItemsStock(string sku)
        {
            string skustr;
            bool hasItemInStock = false;
            try
            {
                skustr = sku;
                hasItemInStock = Task.Run(() => _dataServiceAPI.GetItemStockAsync(skustr)).Result.IsInStock;
            }
            catch (Exception ex)
            {
                Console.WriteLine("//------------ Cart add Error: ---: " + ex.Message.ToString());
            }
            return hasItemInStock;
        }

        async void DeleteWisht_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The button's CommandParameter is used as the SKU. If it is null, ToString throws
                // and the outer catch only logs the error.
                var result = ((ImageButton)sender).CommandParameter;
                List<Wish> wish = await _wishDatabase.GetItemsSkuAsync(result.ToString()); // Get data from SQLite
                if (wish.Count > 0)
                {
                    // If several rows share the SKU, each pass overwrites the fields, so only one
                    // Wish, built from the last row, is passed to DeleteItemAsync.
                    foreach (var wishvalue in wish)
                    {
                        newid = wishvalue.WishID;
                        qty = wishvalue.Quantity;
                        price= wishvalue.Price;
                        netprice = wishvalue.netPrice;
                        pname = wishvalue.Name;
                        sku = wishvalue.Sku;
                        imgurl = wishvalue.Imageurl;
                    }


                    var wishdata = new Wish
                    {
                        WishID = newid,
                        Name = pname,
                        Sku = sku,
                        Price = Convert.ToDecimal(price),
                        Quantity = qty,
                        netPrice = netprice,
                        Imageurl = imgurl,
                        Done = true
                    };

                    await _wishDatabase.DeleteItemAsync(wishdata); //Delete wish from SQLite database                    

                    // Android shows a short snackbar, and every other platform uses the IMessage
                    // long alert.
                    if (Device.RuntimePlatform == "Android")
                    {
                        DependencyService.Get<ISnackbar>().ShowSnackbarShort("Successfully delete from your wish list.");
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().LongAlert("Successfully delete from your wish list.");
                    }

                    // Reloads the list so that the deleted row disappears and the empty view shows
                    // once no rows are left.
                    GetJSON();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("//------------ Error ---: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Tapping a row has no effect, because this handler is empty.
        /// </summary>
        private void CateogryList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
        }
    }
}
