/*
 * Backs the home page with a paged product list for category "1974" and a banner carousel. The
 * constructor wires three commands, then starts the first page load and the banner load without
 * awaiting either. FirstLoadItemsCommand and GetNextPageOfData share the IsBusy flag, so only one
 * page request runs at a time. They also keep the last loaded page number in
 * Application.Current.Properties["current_page"], which is read together with
 * "Product_total_count". GenerateSource pulls url= values out of the banner content through
 * FindImage and turns them into MyMainModel slides, while DownloadDataAsync maps raw catalog items
 * into Products with special-price, stock and tier-price fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using CalmeTo.Models;
using CalmeTo.Services;
using Xamarin.Forms;

namespace CalmeTo.ViewModels
{
    public class MainPageViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Number of items requested per page, and also the divisor that turns
        /// "Product_total_count" into a page count.
        /// </summary>
        private const int PageSize = 10;

        ObservableCollection<MyMainModel> imageNodeInfo = new ObservableCollection<MyMainModel>();
        private readonly DataServiceAPI _dataServiceAPI = new DataServiceAPI();
        public ObservableCollection<Products> Products { get; set; }

        /// <summary>
        /// GenerateSource writes this field directly, which raises no PropertyChanged; only the
        /// ImageNodeInfo setter notifies bindings.
        /// </summary>
        public ObservableCollection<MyMainModel> _imageNodeInfo;
        public ObservableCollection<MyMainModel> ImageNodeInfo
        {
            get { return _imageNodeInfo; }
            set
            {
                _imageNodeInfo = value;
                OnPropertyChanged("ImageNodeInfo");
            }
        }
        /// <summary>
        /// Holds the raw banner content from the last GenerateSource run; it stays empty until the
        /// banner request answers.
        /// </summary>
        public string imageContent = "";

        /// <summary>
        /// The home page binds its title and the carousel's shown slide here.
        /// </summary>
        public string Title { get; set; } = "Popular";

        int _currentIndex;
        public int CurrentIndex
        {
            get { return _currentIndex; }
            set
            {
                _currentIndex = value;
                OnPropertyChanged("CurrentIndex");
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
        public Command LoadItemsCommand { get; set; }
        public Command ItemTresholdReachedCommand { get; set; }
        public Command RefreshItemsCommand { get; set; }

        /// <summary>
        /// GetNextPageOfData sets this to -1 when the list is still empty after a page load.
        /// </summary>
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

        bool isRefreshing;
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                isRefreshing = value;
                OnPropertyChanged("IsRefreshing");
            }
        }
        public MainPageViewModel()
        {
            Products = new ObservableCollection<Products>();

            // Reloads from page 1 and resets the stored page counter.
            LoadItemsCommand = new Command(async () => await FirstLoadItemsCommand());

            // Products.Count is passed in, but the page to fetch is worked out from the stored
            // "current_page" counter, not from this count.
            ItemTresholdReachedCommand = new Command(async () => await GetNextPageOfData(Products.Count));

            // IsRefreshing is cleared even when FirstLoadItemsCommand returns at once because
            // another load holds IsBusy, so the pull-to-refresh indicator always stops.
            RefreshItemsCommand = new Command(async () =>
            {
                await FirstLoadItemsCommand();
                IsRefreshing = false;
            });

            // Not awaited, so the constructor carries on once the request is under way; a failure
            // is only written to the console.
            FirstLoadItemsCommand();

            // Starts the banner load that the home carousel shows (ImageNodeInfo).
            GenerateSource();
        }
        /// <summary>
        /// Returns at once if a load is already running. Otherwise it empties Products, asks for
        /// page 1 and appends what comes back. Errors are written to the console, and IsBusy is
        /// always released in finally.
        /// </summary>
        async Task FirstLoadItemsCommand()
        {
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;
            try
            {
                // The list is cleared before the request, so it stays empty if the request throws.
                Products.Clear();
                var result = await _dataServiceAPI.GetCategoryItemAsync_Newedition("1974", 1, PageSize);
                foreach (var item in result)
                    Products.Add(item);

                var PageSizeCount = result.Count;

                // Both branches store 1, so the next call to GetNextPageOfData asks for page 2.
                if (Application.Current.Properties.ContainsKey("current_page"))
                {
                    Application.Current.Properties.Remove("current_page");
                    Application.Current.Properties["current_page"] = 1;
                }
                else
                {
                    Application.Current.Properties["current_page"] = 1;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Adds the next page when the list nears its end. Both the page counter and the total come
        /// from application properties; "Product_total_count" is written by DataServiceAPI.
        /// </summary>
        public async Task GetNextPageOfData(int lastindex)
        {
            // A second trigger that arrives while a load is running is dropped, not queued.
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            try
            {
                // Without a stored total, total_count stays 0 and totalPage is 1, so the advanced
                // page 2 fails the check below and nothing is requested.
                var total_count = 0;
                var CurrentPage = 1;

                if (Application.Current.Properties.ContainsKey("Product_total_count"))
                {
                    total_count = Convert.ToInt32(Application.Current.Properties["Product_total_count"].ToString());
                }
                if (Application.Current.Properties.ContainsKey("current_page"))
                {
                    CurrentPage = Convert.ToInt32(Application.Current.Properties["current_page"].ToString());
                }

                // The division is done on integers before the cast. For example, a total of 25
                // gives 25 / 10 = 2, plus 1 = 3 pages, and Math.Ceiling leaves that whole number
                // as it is.
                decimal totalPage = Math.Ceiling((decimal)(total_count / PageSize) + 1);

                // The counter is advanced here but stored only once the request has answered, so a
                // failed request leaves that page to be asked for again.
                CurrentPage = CurrentPage + 1;

                // Once the counter passes totalPage the method only clears IsBusy. For example,
                // after page 3 of 3, CurrentPage 4 fails this check.
                if (CurrentPage <= totalPage)
                {
                    var result = await _dataServiceAPI.GetCategoryItemAsync_Newedition("1974", CurrentPage, PageSize);
                    if (Application.Current.Properties.ContainsKey("current_page"))
                    {
                        Application.Current.Properties.Remove("current_page");
                        Application.Current.Properties["current_page"] = CurrentPage;
                    }
                    else
                    {
                        Application.Current.Properties["current_page"] = CurrentPage;
                    }

                    foreach (var item in result)
                        Products.Add(item);

                    // ItemTreshold is set to -1 only when the list is still empty after this page
                    // has been added.
                    if (Products.Count == 0)
                    {
                        ItemTreshold = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns specialPrice only when both dates are non-empty, both parse under en-US culture,
        /// and the current local time falls between them, ends included. In every other case it
        /// returns an empty string, and a parse failure is logged as well.
        /// </summary>
        private static string GetHasSpecialPrice(string specialfromdate, string specialtodate, string specialPrice)
        {
            CultureInfo provider = new CultureInfo("en-US");
            var hasspecialPrice = "";
            try
            {
                var special_to_date = specialtodate;
                var special_from_date = specialfromdate;

                if (!string.IsNullOrEmpty(special_to_date) && (!string.IsNullOrEmpty(special_from_date)))
                {
                    DateTime Fromdate = Convert.ToDateTime(special_from_date.ToString(), provider);
                    DateTime Todate = Convert.ToDateTime(special_to_date.ToString(), provider);

                    // Uses local DateTime.Now on both sides, so the comparison follows the device
                    // clock and time zone.
                    if (Fromdate <= DateTime.Now && Todate >= DateTime.Now)
                    {
                        hasspecialPrice = specialPrice;
                        return hasspecialPrice;
                    }
                    else
                    {
                        return hasspecialPrice;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("//------------ Error ---: " + ex.Message.ToString());
            }
            return hasspecialPrice;
        }


        /// <summary>
        /// Runs GetItemStockAsync on the thread pool and blocks the caller until it finishes, then
        /// returns its IsInStock. Any exception, including a wrapped one from Result, is logged and
        /// gives false.
        /// </summary>
        private bool GetItemsStock(string sku)
        {
            bool tempstock = false;
            try
            {
                string skustr = sku;
                tempstock = Task.Run(() => _dataServiceAPI.GetItemStockAsync(skustr)).Result.IsInStock;

            }
            catch (Exception ex)
            {
                Console.WriteLine("//------------ Cart add Error: ---: " + ex.Message.ToString());
            }
            return tempstock;
        }


        /// <summary>
        /// Declared async void, so callers cannot await it; every exception is caught and logged
        /// here. Each path from FindImage is split on '#', prefixed with
        /// AppConfiguration.MediaAddress, and given a CurrentIndex counting up from 1.
        /// </summary>
        private async void GenerateSource()
        {
            try
            {
                ObservableCollection<MyMainModel> nodeImageInfo = new ObservableCollection<MyMainModel>();
                // The field points at the collection that the loop below fills, so slides added
                // later show up in it.
                _imageNodeInfo = nodeImageInfo;
                var DBdata = await _dataServiceAPI.GetBannerAsync();

                imageContent = DBdata.content;
                // A null content makes Length throw; that is caught below and leaves the empty
                // collection in place.
                if (imageContent.Length > 0)
                {
                    // When FindImage finds nothing it returns "", and splitting "" gives one empty
                    // element, so one slide is built from MediaAddress alone.
                    var IMAGElist = FindImage(imageContent.ToString()).Split('#');
                    int id = 1;
                    foreach (var item in IMAGElist)
                    {
                        string img = AppConfiguration.MediaAddress + item.ToString();

                        nodeImageInfo.Add(new MyMainModel
                        {
                            CurrentIndex = id,
                            Source = img,
                            Color = "Red"
                        });

                        id++;
                    }
                }
                else
                {
                    // Builds two local-image slides with white color and no CurrentIndex set.
                    _imageNodeInfo = new ObservableCollection<MyMainModel>()
                    {
                        new MyMainModel()
                        {
                            Source = "rsz_21index.jpg",
                            Color = "White"
                        },
                        new MyMainModel()
                        {
                            Source = "rsz_2index2.jpg",
                            Color = "White"
                        },
                    };
                }
                _imageNodeInfo = nodeImageInfo; 
            }
            catch (Exception ex)
            {
                Console.WriteLine("//------------ Error ---: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Collects every value that follows "url =" in the input, matched case-insensitively,
        /// either inside double quotes or as a run of non-space characters, and joins them with
        /// '#'. For example, `url="a.jpg" url=b.jpg` gives "a.jpg#b.jpg". A null input or any error
        /// gives "".
        /// </summary>
        private static string FindImage(string input)
        {
            string imagepath = "";
            try
            {
                if (input != null)
                {
                    var r = new Regex("url\\s*=\\s*(?:\"(?<1>[^\"]*)\"|(?<1>\\S+))", RegexOptions.IgnoreCase);
                    for (var m = r.Match(input); m.Success; m = m.NextMatch())
                    {
                        Console.WriteLine("Found a href. Groups: ");
                        foreach (var g in m.Groups)
                        {
                            // Groups include the whole match as well as the captured value. The
                            // whole match is dropped here only when its text contains lowercase
                            // "url=" with no spaces, so a match such as `URL = x` keeps its whole
                            // text as an extra entry.
                            if (!g.ToString().Contains("url="))
                            {
                                Console.WriteLine("Group value: {0}", g);
                                imagepath = imagepath + g.ToString() + "#";
                            }
                        }
                    }
                    // Each kept value is followed by '#', so the final one is trimmed off.
                    if (imagepath.Length > 0)
                    {
                        //remove last symbol
                        imagepath = imagepath.Substring(0, imagepath.Length - 1);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("//------------ Error ---: " + ex.Message.ToString());
            }
            return imagepath;
        }
        /// <summary>
        /// Fetches page 1 of the given category with GetCategoryItemAsync and builds a Products
        /// entry for each item. Special price, dates, featured, tax class and stock status are read
        /// from custom_attributes, the image from media_gallery_entries, and a tier-price message
        /// from tier_prices.
        /// </summary>
        private async Task DownloadDataAsync(string id)
        {
            try
            {
                IsBusy = true;
                List<Products> productlist = new List<Products>();
                var repeater = await _dataServiceAPI.GetCategoryItemAsync(id, 1, PageSize);

                if (repeater.Count > 0)
                {
                    foreach (var item in repeater)
                    {
                        string sp = "";
                        string sd = "";
                        string ed = "";

                        string featured_pick = "";
                        string tax_pick = "";
                        string stock_pick = "";

                        // Each matching attribute_code overwrites its variable, so if a code
                        // repeats, the last one wins.
                        for (int i = 0; i < item.custom_attributes.Count; i++)
                        {
                            if (item.custom_attributes[i].attribute_code == "special_price")
                            {
                                // Drops the last five characters of the special price text. For
                                // example, "120.0000" has 8 characters, so 3 are kept, giving
                                // "120".
                                sp = !string.IsNullOrEmpty(item.custom_attributes[i].value.ToString()) ? item.custom_attributes[i].value.ToString().Substring(0, item.custom_attributes[i].value.ToString().Length - 5) : "";
                            }
                            else if (item.custom_attributes[i].attribute_code == "special_from_date")
                            {
                                sd = !string.IsNullOrEmpty(item.custom_attributes[i].value.ToString()) ? item.custom_attributes[i].value.ToString() : "";
                            }
                            else if (item.custom_attributes[i].attribute_code == "special_to_date")
                            {
                                ed = !string.IsNullOrEmpty(item.custom_attributes[i].value.ToString()) ? item.custom_attributes[i].value.ToString() : "";
                            }
                            else if (item.custom_attributes[i].attribute_code == "featured")
                            {
                                featured_pick = !string.IsNullOrEmpty(item.custom_attributes[i].value.ToString()) ? item.custom_attributes[i].value.ToString() : "";
                            }
                            else if (item.custom_attributes[i].attribute_code == "tax_class_id")
                            {
                                tax_pick = !string.IsNullOrEmpty(item.custom_attributes[i].value.ToString()) ? item.custom_attributes[i].value.ToString() : "";
                            }
                            else if (item.custom_attributes[i].attribute_code == "quantity_and_stock_status")
                            {
                                stock_pick = !string.IsNullOrEmpty(item.custom_attributes[i].value.ToString()) ? item.custom_attributes[i].value.ToString() : "";
                            }
                        }

                        if (item.media_gallery_entries.Count > 0)
                        {
                            // Every entry overwrites fullImage, so the last gallery entry decides
                            // the image. An empty file name gives "empty_item.png", and any other
                            // name is appended to a fixed catalog-media address.
                            for (int i = 0; i < item.media_gallery_entries.Count; i++)
                            {
                                if (item.media_gallery_entries[i].file != "")
                                {
                                    item.fullImage = "https://shop.example/pub/media/catalog/product/" + item.media_gallery_entries[i].file.ToString();
                                }
                                else
                                {
                                    item.fullImage = "empty_item.png";
                                }
                            }
                        }
                        else
                        {
                            item.fullImage = "empty_item.png";
                        }
                        string temp_qty = "";
                        string temp_val = "";
                        string temp_per = "";
                        string temp_message = "";

                        // The temp fields are overwritten on every tier, so the Products entry
                        // carries only the last tier's quantity, value, percentage and message.
                        if (item.tier_prices.Count > 0)
                        {
                            for (int i = 0; i < item.tier_prices.Count; i++)
                            {

                                temp_qty = item.tier_prices[i].qty.ToString() != "" ? item.tier_prices[i].qty.ToString() : "";
                                temp_val = item.tier_prices[i].value.ToString() != "" ? item.tier_prices[i].value.ToString() : "";
                                temp_per = item.tier_prices[i].extension_attributes.percentage_value.ToString() != "" ? item.tier_prices[i].extension_attributes.percentage_value.ToString() : "";

                                var website_id = item.tier_prices[i].extension_attributes.website_id.ToString() != "" ? item.tier_prices[i].extension_attributes.website_id.ToString() : "";

                                decimal percentege_val = 0;

                                // A stored percentage other than "0" is used as it is; otherwise
                                // the saving is worked out from the price. For example, price 100
                                // and tier value 80 give (100 − 80) / 100 × 100 = 20.
                                if (temp_per != "0")
                                {
                                    percentege_val = Convert.ToDecimal(temp_per);
                                }
                                else
                                {
                                    percentege_val = Math.Round((Convert.ToDecimal(item.price) - Convert.ToDecimal(temp_val)) / Convert.ToDecimal(item.price) * 100);
                                }

                                // With the numbers above and a quantity of 3, this reads "Buy 3
                                // for ৳80 each and save 20%".
                                temp_message = "Buy " + temp_qty + " for ৳" + temp_val + " each and save " + percentege_val + "%";

                            }
                        }

                        productlist.Add(new Products
                        {
                            id = item.id,
                            name = item.name,
                            status = item.status,
                            price = item.price, sku = item.sku,
                            ItemImage = item.fullImage,
                            fullImage = item.fullImage,
                            specialPrice = sp,
                            specialfromdate = sd,
                            specialtodate = ed,
                            featured = featured_pick,
                            taxclassid = tax_pick,
                            quantityandstockstatus = stock_pick,
                            HasSpecialPrice = GetHasSpecialPrice(sd, ed, sp),
                            HasItemInStock = GetItemsStock(item.sku),
                            tier_qty = temp_qty,
                            tier_value = temp_val,
                            tier_percentage_value = temp_per,
                            tier_message = temp_message
                        });
                    }
                }
                IsBusy = false;

            }
            catch (Exception ex)
            {
                Console.WriteLine("//------------ Error ---: " + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Uses its own DataServiceAPI instance and returns the string form of the stock result for
        /// the given SKU.
        /// </summary>
        private static async Task<string> GetIsStock(string value)
        {
            DataServiceAPI timedelConnector = new DataServiceAPI();
            var result = await timedelConnector.GetItemStockBySkuAsync(value.ToString());
            return result.ToString().ToString();
        }
        public ICommand RegisterCommand
        {
            get
            {
                return new Command(async (e) =>
                {
                });
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The callers in this class pass the property name explicitly; CallerMemberName fills it
        /// in only when the name is left out.
        /// </summary>
        void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
