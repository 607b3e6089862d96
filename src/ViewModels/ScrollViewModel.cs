/*
 * Holds the home screen's data: a growing product list fetched straight from the shop's REST
 * products endpoint, and a fixed set of two banner images. The first fetch asks for 10 products.
 * Each load-more or refresh raises the requested size by 10, up to 50, and replaces Products with
 * the whole new result instead of appending to it. Requests carry the bearer token from
 * AppConfiguration, and failures show as a toast through the IMessage dependency service instead
 * of being thrown.
 */
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Windows.Input;
using CalmeTo.CustomControls;
using CalmeTo.Models;
using CalmeTo.Helpers;
using CalmeTo.Services;

namespace CalmeTo.ViewModels
{
    public class ScrollViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private const int MaximumItemCount = 50;
        private const int PageSize = 10;
        private const int RefreshDuration = 2;

        private bool isRefreshing;
        /// <summary>
        /// This is sent as searchCriteria[page_size], so the first bind asks for one page (10)
        /// and each load more for 10 more, up to 50.
        /// </summary>
        private int itemCount = PageSize;
        bool _isBusy;


        private ObservableCollection<MyMainModel> _imageNodeInfo;
        public ObservableCollection<MyMainModel> ImageNodeInfo
        {
            get
            {
                return _imageNodeInfo;
            }
            set
            {
                _imageNodeInfo = value;
                OnPropertyChanged("ImageNodeInfo");
            }
        }

        ObservableCollection<Products> _products;
        public ObservableCollection<Products> Products
        {
            get
            {
                return _products;
            }
            set
            {
                _products = value;
                OnPropertyChanged(nameof(Products));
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

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }


        /// <summary>
        /// The list asks for more when its last item shows (the page binds RemainingItemsThreshold).
        /// </summary>
        public int ItemTreshold { get; } = 1;

        /// <summary>
        /// A new Command is built each time the binding reads this property; every one of them
        /// calls GetNextPageOfData.
        /// </summary>
        public ICommand LoadMoreDataCommand => new Xamarin.Forms.Command(GetNextPageOfData);

        public ICommand RefreshCommand => new Xamarin.Forms.Command(async () => await RefreshDataAsync());

        /// <summary>
        /// BindViewModel is not awaited, so Products is only set once its request completes, after
        /// the constructor has returned and IsBusy is false again; it shows its own failure.
        /// </summary>
        public ScrollViewModel()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                BindViewModel();
                // GenerateSource runs right away, before the product request answers, so the
                // banners exist when the page first binds.
                GenerateSource();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("//-------- Error ----------\\ " + e.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task BindViewModel()
        {
            try
            {
                var data = await GetItemAsync(itemCount);


                Products = new ObservableCollection<Products>(data);
            }
            catch (Exception e)
            {
                Xamarin.Forms.DependencyService.Get<IMessage>().LongAlert("Error: " + e.Message);
            }
        }

        /// <summary>
        /// async void, so callers cannot wait for the request; a failed one shows as a toast.
        /// itemCount grows by PageSize only while it is under 50, then that many products replace
        /// Products.
        /// </summary>
        async void GetNextPageOfData()
        {
            // Trace: 10 → 20 → 30 → 40 → 50; once it reaches 50 the count stays there, and each
            // further call fetches the same 50 products again.
            if (itemCount < MaximumItemCount)
            {
                itemCount += PageSize;
            }

            try
            {
                if (itemCount > 0)
                {
                    Products = new ObservableCollection<Products>(await GetItemAsync(itemCount));
                }
            }
            catch (Exception e)
            {
                Xamarin.Forms.DependencyService.Get<IMessage>().LongAlert("Error: " + e.Message);
            }
        }

        private async Task RefreshDataAsync()
        {
            IsRefreshing = true;
            // Fake delay
            await Task.Delay(TimeSpan.FromSeconds(RefreshDuration));
            // GetNextPageOfData is async void and is not awaited, so IsRefreshing goes false as
            // soon as the request starts, and each refresh also grows the list by one page.
            GetNextPageOfData();
            IsRefreshing = false;
        }

        void GenerateSource()
        {
            ObservableCollection<MyMainModel> imageNodeInfo = new ObservableCollection<MyMainModel>();

            // Assigned to the field, so no ImageNodeInfo change is raised; this runs from the
            // constructor, before any handler can be attached.
            _imageNodeInfo = new ObservableCollection<MyMainModel>()
                {
                    new MyMainModel
                    {
                        Source = "food_drink.jpg",
                        Color = "White",
                    },
                    new MyMainModel
                    {
                        Source = "save75.jpg",
                        Color = "White",
                    },
                };
        }

        /// <summary>
        /// Only page_size is sent, with no page number, so the argument sets how many products come
        /// back in one response.
        /// </summary>
        public async Task<List<Products>> GetItemAsync(int pagesize)
        {
            List<Products> productlist = new List<Products>();
            if (CalmeTo.Helpers.NetworkCheck.IsInternet())
            {

                // A new HttpClient for each call, with the bearer header from AppConfiguration;
                // BaseApiAddress is read again here, so the environment override applies to each
                // request.
                var client = new HttpClient();
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(AppConfiguration.AccessName, AppConfiguration.AccessToken);
                var response = await client.GetAsync(AppConfiguration.BaseApiAddress + "V1/products?searchCriteria[page_size]=" + pagesize.ToString());
                // The body is read and parsed for any status code; an empty body leaves the fresh
                // ProductList in place.
                var content = await response.Content.ReadAsStringAsync();
                ProductList result = new ProductList();
                if (content != "")
                {
                    result = JsonConvert.DeserializeObject<ProductList>(content);
                }
                productlist = result.items;
            }
            else
            {
                // When offline, no request is made: the toast is shown and the empty list is
                // returned, which BindViewModel then sets as Products.
                Xamarin.Forms.DependencyService.Get<IMessage>().LongAlert("Check your internet connection.");
            }
            return (productlist);
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
