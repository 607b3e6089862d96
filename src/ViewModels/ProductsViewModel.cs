/*
 * Loads one category's products into Products, page by page. FirstLoadItemsCommand clears the
 * list, fetches page 1 of 10 items and resets the category's page counter to 1. GetNextPageOfData
 * reads that counter and the category's stored total count from App.Current.Properties, and
 * fetches the following page only while it is within the derived page count. Both loads share the
 * IsBusy flag, so a call that arrives while another load runs returns at once instead of waiting.
 * DownloadDataAsync instead builds products from raw catalog items, reading their custom
 * attributes, image, special price and stock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Http;
using CalmeTo.Helpers;
using CalmeTo.Models;
using Plugin.Connectivity;
using CalmeTo.CustomControls;
using Xamarin.Forms.Extended;
using CalmeTo.Services;

namespace CalmeTo.ViewModels
{
    public class ProductsViewModel : System.ComponentModel.INotifyPropertyChanged
    {

        private const int MaximunItemCount = 50;
        /// <summary>
        /// Items asked for per request, and also the divisor when the page count is derived from
        /// the stored total.
        /// </summary>
        private const int PageSize = 10;
        private const int RefreshDuration = 2;

        private bool isRefreshing;
        public InfiniteScrollCollection<Products> Items { get; }
        public Xamarin.Forms.Command PlusBtn
        {
            get;
        }
        public Xamarin.Forms.Command MinusBnt
        {
            get;
        }

        public Xamarin.Forms.Command LoadItemsCommand { get; set; }
        public Xamarin.Forms.Command ItemTresholdReachedCommand { get; set; }
        public Xamarin.Forms.Command RefreshItemsCommand { get; set; }
        public ObservableCollection<Products> Products { get; set; }


        int _itemTreshold;
        public int ItemTreshold
        {
            get { return _itemTreshold; }
            set
            {
                _itemTreshold = value;
                OnPropertyChanged("ItemTreshold");
            }
        }

        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }


        bool _isBusy;
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }
        bool _isNotFound;
        public bool IsNotFound
        {
            get { return _isNotFound; }
            set 
            {
                _isNotFound = value;
                OnPropertyChanged("IsNotFound");
            }
        }

        private readonly DataServiceAPI _dataServiceAPI = new DataServiceAPI();

        /// <summary>
        /// Leaves every command and Products unset; only the constructor that takes an id prepares
        /// them.
        /// </summary>
        public ProductsViewModel()
        {

        }

        /// <summary>
        /// Loads one category. Paging state lives in App.Current.Properties under "current_page"
        /// and "Product_total_count" followed by the category id, so each category keeps its own.
        /// </summary>
        public ProductsViewModel(string id)
        {
            ItemTreshold = 1;

            Products = new ObservableCollection<Products>();
            // The id string is converted with Convert.ToInt32 each time a command runs, so all
            // three commands work on the same category.
            LoadItemsCommand = new Xamarin.Forms.Command(async () => await FirstLoadItemsCommand(Convert.ToInt32(id)));


            ItemTresholdReachedCommand = new Xamarin.Forms.Command(async () => await GetNextPageOfData(Convert.ToInt32(id)));
            // Refresh reuses the first load and then clears IsRefreshing; if a load is already
            // running, the first load returns at once and IsRefreshing is still cleared.
            RefreshItemsCommand = new Xamarin.Forms.Command(async () =>
            {
                await FirstLoadItemsCommand(Convert.ToInt32(id));
                IsRefreshing = false;
            });

            // Started without await: the constructor returns while page 1 is still being fetched,
            // and IsBusy stays true until it ends, so the commands return at once in the meantime.
            FirstLoadItemsCommand(Convert.ToInt32(id));

        }
        private async Task FirstLoadItemsCommand(int parentID)
        {
            // IsBusy is the only guard against overlapping loads; a call made while one runs is
            // dropped, not queued.
            if (IsBusy)
                return;
            IsBusy = true;
            IsNotFound = false;
            try
            {
                ItemTreshold = 1;
                // Cleared before the request, so the list is empty while page 1 is fetched and
                // stays empty if the request throws.
                Products.Clear();
                var tt = await _dataServiceAPI.GetCategoryItemAsync_Newedition(parentID.ToString(), 1, PageSize);
                // Copies the unkeyed total, as it stands once page 1 has answered, under this
                // category's own key, which GetNextPageOfData reads.
                App.Current.Properties["Product_total_count" + parentID] = App.Current.Properties["Product_total_count"];
                foreach (var item in tt)
                    Products.Add(item);

                // Only an empty first page sets IsNotFound; it was reset to false at the start of
                // this load.
                if (tt.Count == 0)
                {
                    IsNotFound = true;
                }

                // Both branches leave the counter at 1, so the next call to GetNextPageOfData asks
                // for page 2.
                if (App.Current.Properties.ContainsKey("current_page" + parentID))
                {
                    App.Current.Properties.Remove("current_page" + parentID);
                    App.Current.Properties["current_page" + parentID] = 1;
                }
                else
                {
                    App.Current.Properties["current_page" + parentID] = 1;
                }
            }

            catch (Exception ee)
            {
                System.Console.WriteLine(ee.Message);
            }

            finally
            {
                IsBusy = false;
            }
        }
        public async Task GetNextPageOfData(int parentID)
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                var total_count = 0;
                // Used when this category has no stored entries: a count of 0 and page 1.
                var currentupdatedpage = 1;
                // This category's "Product_total_count" is written by its first load. When it is
                // missing, total_count stays 0, Total_Page is 1, and no further page is requested.
                if (App.Current.Properties.ContainsKey("Product_total_count" + parentID))
                {
                    total_count = Convert.ToInt32(App.Current.Properties["Product_total_count" + parentID].ToString());
                }
                if (App.Current.Properties.ContainsKey("current_page" + parentID))
                {
                    currentupdatedpage = Convert.ToInt32(App.Current.Properties["current_page" + parentID].ToString());
                }

                // Integer division runs before the cast, so the remainder is dropped and then 1 is
                // added: a total of 25 gives 25 / 10 = 2, plus 1 = 3 pages.
                var Total_Page = Math.Ceiling((decimal)(total_count / PageSize) + 1);

                currentupdatedpage = currentupdatedpage + 1;

                // Example: a stored page of 2 and a total of 25 give next page 3, which is within
                // 3, so page 3 is fetched; a later call gives 4, which is over 3, and only clears
                // IsBusy.
                if (currentupdatedpage <= Total_Page)
                {
                    // The new page number is stored once the request has answered. If it throws, the
                    // counter stays, and that page is asked for again.
                    var tt = await _dataServiceAPI.GetCategoryItemAsync_Newedition(parentID.ToString(), currentupdatedpage, PageSize);
                    if (App.Current.Properties.ContainsKey("current_page" + parentID))
                    {
                        App.Current.Properties.Remove("current_page" + parentID);
                        App.Current.Properties["current_page" + parentID] = currentupdatedpage;
                    }
                    else
                    {
                        App.Current.Properties["current_page" + parentID] = currentupdatedpage;
                    }

                    // New items are appended after the existing ones; nothing checks whether a
                    // product is already in the list.
                    foreach (var item in tt)
                        Products.Add(item);

                    // Only when the list is still empty after this page does the threshold go to
                    // -1; FirstLoadItemsCommand sets it back to 1.
                    if (Products.Count == 0)
                    {
                        ItemTreshold = -1;
                    }
                }
            }
            catch (Exception ee)
            {
                System.Console.WriteLine(ee.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Fetches page 1 of raw catalog items for the id with GetCategoryItemAsync, turns each one
        /// into a Products with its special price, image and stock state, and then appends the
        /// whole batch to Items at once. Any exception, even one from reading a single item, ends
        /// in the catch before the append, so nothing from that batch reaches Items.
        /// </summary>
        private async Task DownloadDataAsync(string id)
        {
            try
            {
                List<Products> productlist = new List<Products>();

                var Datalist = await _dataServiceAPI.GetCategoryItemAsync(id, 1, PageSize);

                if (Datalist.Count > 0)
                {
                    foreach (var producitem in Datalist)
                    {
                        var specialPrice = "";
                        var specialfromdate = "";
                        var specialtodate = "";
                        var featured = "";
                        var taxclassid = "";
                        var quantityandstockstatus = "";

                        // Attributes are matched by code: a code that appears twice keeps its last
                        // value, and codes not listed here are ignored.
                        for (int i = 0; i < producitem.custom_attributes.Count; i++)
                        {

                            if (producitem.custom_attributes[i].attribute_code == "special_price")
                            {

                                // The special price keeps all but its last five characters, so
                                // "150.0000" becomes "150". A value shorter than five characters
                                // makes Substring throw, which ends the whole download in the
                                // catch.
                                specialPrice = (string.IsNullOrEmpty(producitem.custom_attributes[i].value.ToString()) == false ? producitem.custom_attributes[i].value.ToString().Substring(0, producitem.custom_attributes[i].value.ToString().Length - 5) : "");
                            }
                            else if (producitem.custom_attributes[i].attribute_code == "special_from_date")
                            {
                                specialfromdate = (string.IsNullOrEmpty(producitem.custom_attributes[i].value.ToString()) == false ? producitem.custom_attributes[i].value.ToString() : "");

                            }
                            else if (producitem.custom_attributes[i].attribute_code == "special_to_date")
                            {
                                specialtodate = (string.IsNullOrEmpty(producitem.custom_attributes[i].value.ToString()) == false ? producitem.custom_attributes[i].value.ToString() : "");

                            }
                            else if (producitem.custom_attributes[i].attribute_code == "featured")
                            {
                                featured = (string.IsNullOrEmpty(producitem.custom_attributes[i].value.ToString()) == false ? producitem.custom_attributes[i].value.ToString() : "");

                            }
                            else if (producitem.custom_attributes[i].attribute_code == "tax_class_id")
                            {
                                taxclassid = (string.IsNullOrEmpty(producitem.custom_attributes[i].value.ToString()) == false ? producitem.custom_attributes[i].value.ToString() : "");

                            }
                            else if (producitem.custom_attributes[i].attribute_code == "quantity_and_stock_status")
                            {
                                quantityandstockstatus = (string.IsNullOrEmpty(producitem.custom_attributes[i].value.ToString()) == false ? producitem.custom_attributes[i].value.ToString() : "");

                            }
                        }

                        if (producitem.media_gallery_entries.Count > 0)
                        {
                            // Each entry overwrites fullImage, so only the last gallery entry
                            // decides the image: a file path gets the catalog media URL put in
                            // front of it, and an empty one gives the placeholder image.
                            for (int j = 0; j < producitem.media_gallery_entries.Count; j++)
                            {
                                if (producitem.media_gallery_entries[j].file != "")
                                {
                                    producitem.fullImage = "https://shop.example/pub/media/catalog/product" + producitem.media_gallery_entries[j].file.ToString();
                                }
                                else
                                {
                                    producitem.fullImage = "empty_item.png";
                                }
                            }
                        }
                        else
                        {
                            producitem.fullImage = "empty_item.png";
                        }


                        // The local check returns the price itself inside the active window and an
                        // empty string otherwise, unlike the "true" or "false" from
                        // CommonFunctions.
                        var hasSpecialPrice = GetHasSpecialPrice(specialfromdate, specialtodate, specialPrice);
                        // Makes a separate, blocking stock request for each product, so a page of
                        // 10 makes 10 calls one after another after the list request.
                        var hasItemInStock = GetItemsStock(producitem.sku);
                        productlist.Add(new Products()
                        {
                            id = producitem.id,
                            name = producitem.name,
                            status = producitem.status,
                            price = producitem.price,
                            sku = producitem.sku,
                            ItemImage = producitem.fullImage,
                            fullImage = producitem.fullImage,
                            specialPrice = specialPrice,
                            specialfromdate = specialfromdate,
                            specialtodate = specialtodate,
                            featured = featured,
                            taxclassid = taxclassid,
                            quantityandstockstatus = quantityandstockstatus,
                            HasSpecialPrice = hasSpecialPrice,
                            HasItemInStock = hasItemInStock
                        });

                    }

                }
                Items.AddRange(productlist);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("//------------ Error: ---: " + e.Message.ToString());
            }
        }
        /// <summary>
        /// Both dates must be present, and the window, inclusive at both ends, must contain the
        /// local time for the price to be returned. There is no try here, so an unparseable date
        /// throws into DownloadDataAsync's catch and drops the whole batch.
        /// </summary>
        private static string GetHasSpecialPrice(string specialfromdate, string specialtodate, string specialPrice)
        {
            CultureInfo provider = new CultureInfo("en-US");
            var endDate = specialtodate;
            var startDate = specialfromdate;
            string hasSpecial = "";
            if (string.IsNullOrEmpty(endDate) == false && string.IsNullOrEmpty(startDate) == false)
            {

                var convertStartDate = Convert.ToDateTime(startDate.ToString(), provider);
                var convertEndDate = Convert.ToDateTime(endDate.ToString(), provider);


                if (convertStartDate <= DateTime.Now && convertEndDate >= DateTime.Now)
                {
                    hasSpecial = specialPrice;
                    return hasSpecial;
                }
                return hasSpecial;

            }
            return hasSpecial;
        }

        private bool GetItemsStock(string sku)
        {
            string skustr;

            bool IsInStock = false;

            try
            {

                skustr = sku;

                // The same blocking pattern as CommonFunctions.GetItemsStock, but on this view
                // model's own DataServiceAPI; any failure gives false.
                var data = Task.Run(() => { return _dataServiceAPI.GetItemStockAsync(skustr); }).Result;

                IsInStock = data.IsInStock;

            }
            catch (Exception e)
            {
                System.Console.WriteLine("//------------ Cart add Error: ---: " + e.Message.ToString());
            }
            return IsInStock;

        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the property name when a caller passes none; the setters here
        /// pass it explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
