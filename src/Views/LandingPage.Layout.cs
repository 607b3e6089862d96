/*
 * Builds the landing page in code: it registers converters and styles, sets the logo and toolbar
 * buttons, then layers a slide-show carousel, product lists bound to Products, a busy indicator
 * and a hidden cart bar.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using CalmeTo.ViewModels;
using CalmeTo.CustomControls;
using System.ComponentModel;
using System.Diagnostics;
using PanCardView.Controls;
using Xamarin.Forms.Extended;

namespace CalmeTo.Views
{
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

        /// <summary>
        /// Each item template gets this page and its chain of parent containers through
        /// parentValues before the template is attached to its view.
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

            this.SetBinding(Page.TitleProperty, "Title");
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
    }
}
