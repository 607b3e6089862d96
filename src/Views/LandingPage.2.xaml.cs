using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using CalmeTo.ViewModels;
using CalmeTo.NorletiaService;
using CalmeTo.CustomControls;
using System.ComponentModel;
using System.Diagnostics;
using PanCardView.Controls;
using Xamarin.Forms.Extended;

namespace CalmeTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPage : ContentPage, INotifyPropertyChanged
    {
        private LandingPage PopularPage;
        private Image ToolbarLogo;
        private ToolbarItem Search;
        private ToolbarItem ShoppingBag;
        private PanCardView.CarouselView HomeImageSlider;
        private ListView WeatherForecastList;
        private CollectionView ItemsCollectionView;
        private StackLayout ShowCartBar;

        public LandingPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the page in code: resources and styles, toolbar items, the banner carousel, both
        /// item lists, the busy indicator and a hidden cart bar in the bottom row.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            resources.Add("TextToBoolConverter", new TextToBoolConverter());
            resources.Add("TextToBoolConverterTwo", new TextToBoolConverterTwo());
            resources.Add("TextToBoolStatusConverter", new TextToBoolStatusConverter());
            resources.Add("TextToBoolConverterIsStock", new TextToBoolConverterIsStock());
            resources.Add("TextToBoolConverterIsNotStock", new TextToBoolConverterIsNotStock());

            var activeIndicator = new Style(typeof(Frame));
            activeIndicator.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Green });
            resources.Add("ActiveIndicator", activeIndicator);

            var inactiveIndicator = new Style(typeof(Frame));
            inactiveIndicator.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            inactiveIndicator.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = Color.Green });
            resources.Add("InactiveIndicator", inactiveIndicator);

            var largeLabelStyle = new Style(typeof(Label));
            largeLabelStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10, 5) });
            largeLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 15d });
            largeLabelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None });
            largeLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            resources.Add("LargeLabelStyle", largeLabelStyle);

            var mediumLabelStyle = new Style(typeof(Label));
            mediumLabelStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10, 5) });
            mediumLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "Arial" });
            mediumLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 13d });
            mediumLabelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None });
            mediumLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            resources.Add("MediumLabelStyle", mediumLabelStyle);

            PopularPage = this;
            Resources = resources;

            SetBinding(Page.TitleProperty, "Title");
            BackgroundColor = Color.White;

            ToolbarLogo = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = "Logo_2.png",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            NavigationPage.SetTitleView(this, ToolbarLogo);

            Search = new ToolbarItem
            {
                IconImageSource = "ic_search.png",
                Order = ToolbarItemOrder.Primary,
                Priority = 0,
                Text = "Item 2"
            };
            Search.Clicked += Search_Clicked;
            ToolbarItems.Add(Search);

            ShoppingBag = new ToolbarItem
            {
                IconImageSource = "ic_shopping_cart.png",
                Order = ToolbarItemOrder.Primary,
                Priority = 0,
                Text = "Item 1"
            };
            ShoppingBag.Clicked += ShoppingBag_Clicked;
            ToolbarItems.Add(ShoppingBag);

            var rootGrid = new Grid();
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var scroll = new ScrollView { BackgroundColor = Color.Transparent };

            var outerGrid = new Grid();
            Grid.SetRow(outerGrid, 0);

            var contentGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            contentGrid.Children.Add(new Image
            {
                Aspect = Aspect.Fill,
                HeightRequest = 60,
                Source = "topoverlay.png",
                VerticalOptions = LayoutOptions.StartAndExpand
            });

            contentGrid.Children.Add(new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Center
            });

            var sliderFrame = new Frame
            {
                Margin = new Thickness(0, -8, 0, 0),
                Padding = new Thickness(0),
                BackgroundColor = Color.Transparent,
                CornerRadius = 0f,
                HasShadow = false,
                HeightRequest = 190,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(sliderFrame, 0);

            HomeImageSlider = new PanCardView.CarouselView { BackgroundColor = Color.Transparent };
            HomeImageSlider.SetBinding(PanCardView.CardsView.ItemsSourceProperty, "ImageNodeInfo");
            HomeImageSlider.SetBinding(PanCardView.CardsView.SelectedIndexProperty, "CurrentIndex");
            HomeImageSlider.SetValue(PanCardView.CardsView.SlideShowDurationProperty, 3500);

            var sliderItemTemplate = new SliderItemTemplate { root = this };
            var sliderTemplate = new DataTemplate(sliderItemTemplate.LoadDataTemplate);
            sliderItemTemplate.parentValues = new object[] { sliderTemplate, HomeImageSlider, sliderFrame, contentGrid, outerGrid, scroll, rootGrid, this };
            HomeImageSlider.SetValue(PanCardView.CardsView.ItemTemplateProperty, sliderTemplate);

            var indicators = new IndicatorsControl
            {
                SelectedIndicatorStyle = activeIndicator,
                UnselectedIndicatorStyle = inactiveIndicator
            };
            indicators.SetValue(IndicatorsControl.ToFadeDurationProperty, 1500);
            HomeImageSlider.Children.Add(indicators);

            var leftArrow = new LeftArrowControl();
            leftArrow.SetValue(ArrowControl.ToFadeDurationProperty, 1);
            HomeImageSlider.Children.Add(leftArrow);

            var rightArrow = new RightArrowControl();
            rightArrow.SetValue(ArrowControl.ToFadeDurationProperty, 1);
            HomeImageSlider.Children.Add(rightArrow);

            sliderFrame.Content = HomeImageSlider;
            contentGrid.Children.Add(sliderFrame);

            var headerStack = new StackLayout
            {
                Margin = new Thickness(20, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(headerStack, 1);
            headerStack.Children.Add(new Label
            {
                FontFamily = "PTSans-B",
                FontSize = 18,
                Text = "Popular Items",
                TextColor = Color.Black
            });
            contentGrid.Children.Add(headerStack);

            WeatherForecastList = new ListView(ListViewCachingStrategy.RetainElement)
            {
                BackgroundColor = Color.White,
                HasUnevenRows = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                RowHeight = 40,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            Grid.SetRow(WeatherForecastList, 2);
            WeatherForecastList.ItemTapped += WeatherForecastList_ItemTapped;
            WeatherForecastList.SetBinding(ListView.ItemsSourceProperty, "Products");

            var infiniteScroll = new InfiniteScrollBehavior();
            infiniteScroll.SetBinding(InfiniteScrollBehavior.IsLoadingMoreProperty, "IsBusy");
            WeatherForecastList.Behaviors.Add(infiniteScroll);

            var productRowTemplate = new ProductRowTemplate { root = this };
            var rowTemplate = new DataTemplate(productRowTemplate.LoadDataTemplate);
            productRowTemplate.parentValues = new object[] { rowTemplate, WeatherForecastList, contentGrid, outerGrid, scroll, rootGrid, this };
            WeatherForecastList.ItemTemplate = rowTemplate;

            var footer = new Grid { Padding = new Thickness(6) };
            footer.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            var footerHiddenTrigger = new Trigger(typeof(Grid))
            {
                Property = VisualElement.IsVisibleProperty,
                Value = false
            };
            footerHiddenTrigger.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 0d });
            footer.Triggers.Add(footerHiddenTrigger);
            footer.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontFamily = "PTSans-B",
                FontSize = 20,
                HorizontalOptions = LayoutOptions.Center,
                IsVisible = true,
                Text = "Loading...",
                TextColor = Color.OrangeRed,
                VerticalOptions = LayoutOptions.Center
            });
            WeatherForecastList.Footer = footer;
            contentGrid.Children.Add(WeatherForecastList);

            ItemsCollectionView = new CollectionView
            {
                BackgroundColor = Color.WhiteSmoke,
                SelectionMode = SelectionMode.Single,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical)
                {
                    HorizontalItemSpacing = 10,
                    Span = 1,
                    VerticalItemSpacing = 2
                }
            };
            Grid.SetRow(ItemsCollectionView, 2);
            ItemsCollectionView.SetBinding(ItemsView.ItemsSourceProperty, "Products");
            ItemsCollectionView.SetBinding(ItemsView.RemainingItemsThresholdProperty, "ItemTreshold");
            ItemsCollectionView.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, "ItemTresholdReachedCommand");
            ItemsCollectionView.SelectionChanged += ItemsCollectionView_SelectionChanged;

            var productCardTemplate = new ProductCardTemplate { root = this };
            var cardTemplate = new DataTemplate(productCardTemplate.LoadDataTemplate);
            productCardTemplate.parentValues = new object[] { cardTemplate, ItemsCollectionView, contentGrid, outerGrid, scroll, rootGrid, this };
            ItemsCollectionView.ItemTemplate = cardTemplate;
            contentGrid.Children.Add(ItemsCollectionView);

            var busyIndicator = new ActivityIndicator
            {
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 30,
                Color = Color.Orange
            };
            Grid.SetRow(busyIndicator, 3);
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            contentGrid.Children.Add(busyIndicator);

            outerGrid.Children.Add(contentGrid);
            scroll.Content = outerGrid;
            rootGrid.Children.Add(scroll);

            ShowCartBar = new StackLayout
            {
                BackgroundColor = Color.WhiteSmoke,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                IsVisible = false,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(ShowCartBar, 1);
            ShowCartBar.Children.Add(new BottomPlaceorder());
            rootGrid.Children.Add(ShowCartBar);

            Content = rootGrid;
        }

        private async void Search_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Hometwo());
        }

        private async void ShoppingBag_Clicked(object sender, EventArgs e)
        {
            // Clearing the flag makes the next OnAppearing build GoPopularPage for products
            // instead of gift cards.
            Preferences.Set("ShowingGiftCards", false);

            ItemsCollectionView.IsVisible = false;
            WeatherForecastList.IsVisible = false;

            await Navigation.PushAsync(new Cart());
        }

        private async void WeatherForecastList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ProductClass item = e.Item as ProductClass;

            // Any exception from caching the product is written to the debug output and the
            // handler continues on to navigation.
            try
            {
                LocalCacheControls obj = new LocalCacheControls();
                obj.SaveProduct(item);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }

            ((ListView)sender).IsEnabled = false;
            // The list is disabled while the details page is pushed so a second tap cannot push
            // another page before this await completes.
            await Shell.Current.Navigation.PushAsync(new ProductDetails { ID = item.ID, Name = item.Name });
            ((ListView)sender).IsEnabled = true;
        }

        public event EventHandler<PropertyChangedEventArgs> PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public System.Action GoPopularPage;

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            await UpdateUserResponse();

            bool showingGiftCards = Preferences.Get("ShowingGiftCards", false);
            // Both lists share grid row 2 and start hidden here; GoPopularPage makes exactly one
            // of them visible after its items load.
            ItemsCollectionView.IsVisible = false;
            WeatherForecastList.IsVisible = false;

            if (PopularPage != null)
            {
                // The action captures showingGiftCards as read when the page appeared, so a later
                // change to that preference only takes effect on the next OnAppearing.
                GoPopularPage = new Action(async () =>
                {
                    // Gift cards show in the ListView and products in the CollectionView, so each
                    // branch makes its own list visible and hides the other.
                    if (showingGiftCards)
                    {
                        WeatherForecast weatherForecast = DependencyService.Get<WeatherForecast>();
                        await weatherForecast.LoadMoreItems();

                        WeatherForecastList.IsVisible = true;
                        ItemsCollectionView.IsVisible = false;
                    }
                    else
                    {
                        PopularProductsViewModel popularProductsViewModel = DependencyService.Get<PopularProductsViewModel>();
                        await popularProductsViewModel.LoadMoreItems();

                        WeatherForecastList.IsVisible = false;
                        ItemsCollectionView.IsVisible = true;
                    }
                });
            }

            HomeViewModel homeQuery = DependencyService.Get<HomeViewModel>();
            await homeQuery.OnAppearing();
            await DependencyService.Get<PopularProductsViewModel>().OnAppearing();    // Update UI bindings at this point.

            // The connection alert shows only while the stored flag is false, and the flag is then
            // set, so later failures skip the popup.
            if (homeQuery.Response.Result != "success")
            {
                bool result = preferencesResponse.Get<bool>("UserHomeConnectionExceptionPopupDisplayed", false);
                if (!result)
                {
                    await DisplayAlert("Whoops", "The interwebs seem to have taken a snooze break. Let's try again in a little while, yeah?", "OK");
                }

                Preferences.Set(userHomeConnectionExceptionPopupDisplayed, true);
            }

            // Weather forecast 
            if (DateTime.Now >= startTime.Date.AddHours(7) && DateTime.Now <= startTime.Date.AddHours(9) && startTime.Date.AddMinutes(1) >= DateTime.Now)
            {
                await homeQuery.RefreshHome();

                WeatherForecast weatherForecast = DependencyService.Get<WeatherForecast>();
                await weatherForecast.OnAppearing();
            }

            Preferences.Set(dayJustEnded, false);

            if (DateTime.Now.DayOfWeek == DayOfWeek.Monday || DateTime.Now.DayOfWeek == DayOfWeek.Wednesday || DateTime.Now.DayOfWeek == DayOfWeek.Friday)
            {
                string lastSeventhPageInteractions = preferencesResponse.Get<string>("LastSeventhPageInteractions", "");
                // The alert fires at most once per day name: the stored day name must differ from
                // today's, so a second visit on the same Monday, Wednesday or Friday skips it.
                if (UUIDInfo.usertype == "Fullservice Customer" && DateTime.Now.Hour >= 9 && (lastSeventhPageInteractions == null || lastSeventhPageInteractions == "" || lastSeventhPageInteractions != DateTime.Now.DayOfWeek.ToString()))
                {
                    Preferences.Set(incrementGiftCard, true);
                    Preferences.Set(lastSeventhPageInteractionsKey, DateTime.Now.DayOfWeek.ToString());
                    DisplayAlert("Sorry", "Due to a system outage gift cards could not be added. When you check your topup balance now it will reflect the gift cards which you normally receive on days with the sun.", "OK");
                }
            }

            // The flag is cleared before the await so the free-products popup runs once per fresh
            // start, even if the call throws or the page reappears during it.
            if (Preferences.Get("AutoPopupAfterFreshStart", false) == true)
            {
                Preferences.Set("AutoPopupAfterFreshStart", false);

                HomeViewModel homeViewModel = DependencyService.Get<HomeViewModel>();
                await homeViewModel.showFreeProductsPlugin();
            }
        }

        private void ItemsCollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Preferences.Get("ShowingGiftCards", false))
            {
                if (e.CurrentSelection.Count > 0)
                {
                    // In gift-card mode a selection that is not an Item becomes null here and
                    // still goes to ViewItem.
                    Item itemToView = e.CurrentSelection.FirstOrDefault() as Item;

                    ViewItem(itemToView);
                }
            }
            else
            {
                object product = e.CurrentSelection.FirstOrDefault();
                if (product is ProductClass)
                {
                    product = e.CurrentSelection.FirstOrDefault() as ProductClass;
                }

                // An empty selection, such as the one raised when SelectedItem is reset, yields
                // null and stops here.
                if (product == null)
                {
                    return;
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    try
                    {
                        LocalCacheControls obj = new LocalCacheControls();
                        obj.SaveProduct((ProductClass)product);
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(ex);
                    }
                });

                ((CollectionView)sender).SelectionChanged -= ItemsCollectionView_SelectionChanged;
                // SelectionChanged is detached before SelectedItem is reset to null, because that
                // reset raises SelectionChanged again; without it the null selection would
                // re-enter this handler. It is reattached afterwards so the next tap still
                // navigates.
                Shell.Current.GoToAsync(nameof(ProductDetails) + $"?ID={((ProductClass)product).ID}&Name={((ProductClass)product).Name}");

                ((CollectionView)sender).SelectedItem = null;
                ((CollectionView)sender).SelectionChanged += ItemsCollectionView_SelectionChanged;
            }
        }

        async void ViewItem(Item item)
        {
            preferencesResponse.Set(lastDisplayedGiftCardQRCodeKey, DateTime.Now);

            await Shell.Current.GoToAsync(nameof(QRCodePage) + $"?ID={userPreferences.Get<string>("ID", "")}&PIN={userPreferences.Get<string>("PIN", "")}&Amount={item.Amount}&Name={item.Name}&ItemIndex={item.InternalIndex}");
        }
    }
}
