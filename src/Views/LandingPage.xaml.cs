/*
 * Code-behind for the landing page that shows a banner slider and a product list and keeps a cart
 * count badge on the toolbar. The constructor assigns a MainPageViewModel as binding context on
 * the main thread and sizes the logo. Each time the page appears, the cart database is read and
 * the badge is set, and two navigation values are saved to Preferences. Tapping or selecting a
 * product pushes an ItemDetailPage for it. For the slider, GenerateSource fetches banner content,
 * pulls url= values out with FindImage, turns them into slide models, and falls back to two
 * bundled images when the content is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CalmeTo.CustomControls;
using CalmeTo.Data;
using CalmeTo.Models;
using CalmeTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Text.RegularExpressions;
using CalmeTo.Services;
using FFImageLoading.Forms;
using System.ComponentModel;
using System.Net.Http;
using Newtonsoft.Json;
using Plugin.Settings;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPage : ContentPage, INotifyPropertyChanged
    {
        public string imageContent = "";
        ObservableCollection<FileImageSource> imageSources = new ObservableCollection<FileImageSource>();
        ObservableCollection<MyMainModel> imageSourcesSlider = new ObservableCollection<MyMainModel>();
        private DataServiceAPI _apiCategory = new DataServiceAPI();
        private CartDatabase _cartDatabase = new CartDatabase();
        private WishDatabase _wishListDatabase = new WishDatabase();
        private readonly DataServiceAPI _dataServiceAPI = new DataServiceAPI();

        private const uint ExpandAnimationSpeed = 350;

        private const uint CollapseAnimationSpeed = 250;

        private const uint SharedTransitionDuration = 100;

        public string pname;
        public string imgurl;
        public decimal price;
        public decimal netprice;
        public string sku;
        /// <summary>
        /// Holds the cart item count shown on the badge; GetTotalCart overwrites it on each
        /// appearance.
        /// </summary>
        public decimal qty;
        public int newid;

        public LandingPage()
        {
            Title = "Popular";
            InitializeComponent();

            Device.BeginInvokeOnMainThread(() =>
            {
                BindingContext = new MainPageViewModel();
            });
            // The logo takes 40% of the screen width, e.g. a width of 400 gives 160.
            ToolbarLogo.WidthRequest = (App.screenWidth * 40) / 100;
            System.Console.WriteLine("//------ width: " + App.screenWidth);
        }

        async void Search_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SearchPage());
        }

        async void WeatherForecastList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                var item = e.Item;
                // The `as` cast gives null when the tapped item isn't a Products, and the detail
                // page then gets null.
                ItemDetailPage mynextpage = new ItemDetailPage(e.Item as Products);
                await Navigation.PushAsync(mynextpage);
            }
            catch (Exception ex)
            {
                DependencyService.Get<IMessage>().LongAlert("Error: " + ex.Message.ToString());
            }
        }

        void ShoppingBag_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new CartPage());
        }

        protected override void OnAppearing()
        {
            // GetTotalCart is async void and not awaited, so the badge changes only once the
            // database read finishes, after OnAppearing has returned.
            GetTotalCart();
            base.OnAppearing();
            // Preferences keeps these values across app launches, and they are rewritten every
            // time the page appears.
            Preferences.Set("PageType", "0");
            Preferences.Set("PageFrom", "child");
        }

        private async void ImageSlider()
        {
            List<MyMainModel> listResult = new List<MyMainModel>();
            GenerateSource();
        }

        private static string FindImage(string input)
        {
            string strResult = "";

            if (input != null)
            {
                // Group 1 takes either a quoted value or the run of non-space characters after
                // url=.
                Regex regex = new Regex(@"url\s*=\s*(?:""(?<1>[^""]*)""|(?<1>\S+))", RegexOptions.IgnoreCase);
                for (Match match = regex.Match(input); match.Success; match = match.NextMatch())
                {
                    Console.WriteLine("Found a href. Groups: ");
                    foreach (Group g in match.Groups)
                    {
                        // Group 0 is the whole match and still contains "url=", so this test keeps
                        // only the captured value; `url="a.jpg" url="b.jpg"` gives "a.jpg#b.jpg".
                        if (!g.ToString().Contains("url="))
                        {
                            Console.WriteLine("Group value: {0}", g);
                            strResult = strResult + g.ToString() + "#";
                        }
                    }
                }

                if (strResult.Length > 0)
                {
                    // Drops the trailing '#' added after the last value.
                    strResult = strResult.Substring(0, strResult.Length - 1);
                }
            }
            return strResult;
        }

        private async void GetTotalCart()
        {
            List<Cart> carts = await _cartDatabase.GetItemsAsync();
            // The loop leaves qty equal to the row count, e.g. 3 carts give qty 3.
            if (carts.Count > 0)
            {
                qty = 0;
                int cnt = carts.Count;
                for (var i = 1; i <= cnt; ++i)
                {
                    qty = i;
                }
                if (!string.IsNullOrEmpty(qty.ToString()))
                {
                    // The badge goes on the second toolbar item, so the page needs at least two
                    // toolbar items or ElementAt throws. An empty cart clears the badge below.
                    DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems.ElementAt(1), string.Format("{0}", qty), Color.Red, Color.White);
                }
            }
            else
            {
                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, ToolbarItems.ElementAt(1), "", Color.Red, Color.White);
            }
        }

        async void ItemsCollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Setting SelectedItem to null raises SelectionChanged again with an empty
                // selection, and that second call ends at the null check.
                var item = e.CurrentSelection.FirstOrDefault();
                // Cleared at once, so the same product can be tapped again on return.
                if (item == null) return;
                ItemsCollectionView.SelectedItem = null;
                // Reads the product from the event args, which still hold it after SelectedItem
                // was cleared.
                ItemDetailPage mynextpage = new ItemDetailPage(e.CurrentSelection.FirstOrDefault() as Products);
                await Navigation.PushAsync(mynextpage);
            }
            catch (Exception ex)
            {
                DependencyService.Get<IMessage>().LongAlert("Error: " + ex.Message.ToString());
            }
        }

        private async void GenerateSource()
        {
            try
            {
                var bannerResult =  await _dataServiceAPI.GetBannerAsync();
                imageContent = bannerResult.content;

                // A null content throws here, and the catch below only logs it, so the slider
                // keeps its previous source.
                if (bannerResult.content.Length > 0)
                {
                    string[] imgSlide = FindImage(imageContent.ToString()).Split('#');
                    int j = 1;
                    foreach (var i in imgSlide)
                    {
                        // Each extracted path is prefixed with the media base path; slides are
                        // numbered from 1, so two paths give indexes 1 and 2.
                        string strImgUrl = "https://store.example/pub/media/" + i.ToString();
                        imageSourcesSlider.Add(new MyMainModel {  CurrentIndex = j, Source = strImgUrl, Color="Red" });
                        j = j + 1;
                    }
                }
                else
                {
                    // Replaces the collection instead of adding to it, so earlier slides are
                    // dropped; these bundled images get no CurrentIndex.
                    imageSourcesSlider = new ObservableCollection<MyMainModel>()
                    {
                        new MyMainModel { Source = "rsz_21index.jpg", Color="White"},
                        new MyMainModel { Source = "rsz_2index2.jpg", Color="White"}
                    };
                }
                // The slider's source is set only after the collection is filled, in either
                // branch.
                HomeImageSlider.ItemsSource = imageSourcesSlider;
            }
            catch (Exception ex)
            {
                Console.WriteLine("//------------ Error ---: " + ex.Message.ToString());
            }
        }
    }
}
