/*
 * Builds the sub-category page's whole visual tree in code: two toolbar buttons, page resources,
 * and a vertical stack of category and product lists inside a scroll view that fills an absolute
 * layout. Displayed data and the page title come from bindings against the page's BindingContext,
 * such as Title, Items, Products, IsBusy and IsNotFound. Taps and selection changes are wired to
 * the page's own handlers. Row and card layouts come from the page's Create…Template factory
 * methods. The fields below are assigned only here, so they stay null until this method has run.
 */
using DLToolkit.Forms.Controls;
using FFImageLoading.Forms;
using System;
using System.Linq;
using CalmeTo.CustomControls;
using CalmeTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
	public partial class SubCategoryPage : ContentPage
	{
		private ToolbarItem Search;
		private ToolbarItem ShoppingBag;
		private ActivityIndicator activityin;
		/// <summary>
		/// CategoryList (a three-column FlowListView) and CateogryList (a ListView) are separate
		/// controls whose names differ only in spelling.
		/// </summary>
		private FlowListView CategoryList;
		private Label catName;
		private CollectionView AllCatlist;
		private Label ProductTitle;
		private ListView CateogryList;
		private StackLayout NoDataFound;
		private CollectionView ItemsCollectionView;

		private void InitializeComponent ()
		{
			// The page title follows the BindingContext's Title property and updates whenever that
			// property raises a change.
			SetBinding(TitleProperty, new Binding("Title"));

			Search = new ToolbarItem
			{
				IconImageSource = "ic_search.png",
				Order = ToolbarItemOrder.Primary,
				Priority = 0
			};
			Search.Clicked += Search_Clicked;
			ToolbarItems.Add(Search);

			ShoppingBag = new ToolbarItem
			{
				IconImageSource = "ic_shopping_cart.png",
				Order = ToolbarItemOrder.Primary,
				Priority = 0
			};
			ShoppingBag.Clicked += ShoppingBag_Clicked;
			ToolbarItems.Add(ShoppingBag);

			// The Normal state has no setters, so leaving Selected returns the background to its
			// unstyled value instead of keeping WhiteSmoke.
			var selectedState = new VisualState { Name = "Selected" };
			selectedState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.WhiteSmoke });
			var commonStates = new VisualStateGroup { Name = "CommonStates" };
			commonStates.States.Add(new VisualState { Name = "Normal" });
			commonStates.States.Add(selectedState);
			var visualStateGroups = new VisualStateGroupList();
			visualStateGroups.Add(commonStates);

			// This style has no key, so it applies implicitly to every Grid under the page,
			// including Grids built by item templates, and gives selected rows the WhiteSmoke
			// highlight.
			var gridStyle = new Style(typeof(Grid));
			gridStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = visualStateGroups });

			// Converters and label styles are collected in a separate dictionary, which is merged
			// into the page's Resources below so their keys can be looked up there.
			var resources = new ResourceDictionary();
			resources.Add("TextToBoolConverter", new TextToBoolConverter());
			resources.Add("TextToBoolConverterTwo", new TextToBoolConverterTwo());
			resources.Add("TextToBoolConverterFrame", new TextToBoolConverterFrame());
			resources.Add("TextToBoolStatusConverter", new TextToBoolStatusConverter());
			resources.Add("TextToBoolStockConverter", new TextToBoolStockConverter());
			resources.Add("TextToBoolConverterIsStock", new TextToBoolConverterIsStock());
			resources.Add("TextToBoolConverterIsNotStock", new TextToBoolConverterIsNotStock());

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

			Resources.Add(gridStyle);
			// Passing a ResourceDictionary to Add merges it rather than storing it under a key.
			Resources.Add(resources);

			var mainStack = new StackLayout
			{
				Padding = new Thickness(0),
				BackgroundColor = Color.White
			};
			AbsoluteLayout.SetLayoutBounds(mainStack, new Rectangle(0, 0, -1, -1));
			AbsoluteLayout.SetLayoutFlags(mainStack, AbsoluteLayoutFlags.PositionProportional);

			// Starts hidden and stopped, and nothing in this method turns it on, so any code that
			// uses it has to set IsRunning and IsVisible itself.
			activityin = new ActivityIndicator
			{
				HorizontalOptions = LayoutOptions.Center,
				IsRunning = false,
				IsVisible = false,
				VerticalOptions = LayoutOptions.Center,
				Color = Color.Orange
			};
			mainStack.Children.Add(activityin);

			// Hidden at first. A tapped cell runs the view model's ItemTappedCommand, and each
			// column cell is built from CreateCategoryCardTemplate.
			CategoryList = new FlowListView
			{
				FlowColumnCount = 3,
				HasUnevenRows = false,
				IsVisible = false,
				SeparatorVisibility = SeparatorVisibility.Default
			};
			CategoryList.SetBinding(FlowListView.FlowItemTappedCommandProperty, new Binding("ItemTappedCommand"));
			CategoryList.SetValue(FlowListView.FlowColumnTemplateProperty, CreateCategoryCardTemplate());
			mainStack.Children.Add(CategoryList);

			catName = new Label
			{
				Padding = new Thickness(5),
				FontFamily = "PTSans-B",
				FontSize = 18,
				IsVisible = false,
				Text = "Category",
				TextColor = Color.Black
			};
			mainStack.Children.Add(catName);

			// Unlike CategoryList, this two-column grid is visible from the start, and its
			// single-item selection is handled in CollectionViewListSelectionChanged.
			AllCatlist = new CollectionView
			{
				BackgroundColor = Color.White,
				SelectionMode = SelectionMode.Single,
				ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical) { Span = 2 },
				ItemTemplate = CreateActiveCategoryTemplate()
			};
			AllCatlist.SelectionChanged += CollectionViewListSelectionChanged;
			mainStack.Children.Add(AllCatlist);

			ProductTitle = new Label
			{
				Padding = new Thickness(5),
				FontFamily = "PTSans-B",
				FontSize = 18,
				Text = "Products",
				TextColor = Color.Black
			};
			mainStack.Children.Add(ProductTitle);

			// RetainElement keeps one cell per data item instead of recycling cells. The list
			// starts hidden, and its rows come from the Items property.
			CateogryList = new ListView(ListViewCachingStrategy.RetainElement)
			{
				BackgroundColor = Color.White,
				HasUnevenRows = true,
				IsVisible = false,
				VerticalScrollBarVisibility = ScrollBarVisibility.Never
			};
			CateogryList.ItemTapped += CateogryList_ItemTapped;
			CateogryList.SetBinding(ListView.ItemsSourceProperty, new Binding("Items"));
			var infiniteScroll = new InfiniteScrollBehavior();
			// The behavior's loading flag follows the view model's IsBusy.
			infiniteScroll.SetBinding(InfiniteScrollBehavior.IsLoadingMoreProperty, new Binding("IsBusy"));
			CateogryList.Behaviors.Add(infiniteScroll);
			CateogryList.ItemTemplate = CreateProductItemTemplate();

			var footer = new Grid { Padding = new Thickness(6) };
			// The footer shows "Loading..." only while IsBusy is true.
			footer.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
			var hiddenFooterTrigger = new Trigger(typeof(Grid))
			{
				Property = VisualElement.IsVisibleProperty,
				Value = false
			};
			// When the footer is hidden, its height is forced to 0 so the list does not keep empty
			// space below the last row.
			hiddenFooterTrigger.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 0d });
			footer.Triggers.Add(hiddenFooterTrigger);
			footer.Children.Add(new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontFamily = "PTSans-B",
				FontSize = 20,
				HorizontalOptions = LayoutOptions.Center,
				Text = "Loading...",
				TextColor = Color.OrangeRed,
				VerticalOptions = LayoutOptions.Center
			});
			CateogryList.Footer = footer;
			mainStack.Children.Add(CateogryList);

			NoDataFound = new StackLayout();
			// Shown only while the view model's IsNotFound is true.
			NoDataFound.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotFound"));
			NoDataFound.Children.Add(new Label
			{
				FontAttributes = FontAttributes.Bold,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
				HeightRequest = 35,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Text = "No data found!",
				TextColor = Color.LightSlateGray,
				VerticalOptions = LayoutOptions.CenterAndExpand
			});
			mainStack.Children.Add(NoDataFound);

			// Single-column product list with 10 units of horizontal and 2 of vertical item
			// spacing. Passing CreateProductTemplate as a factory makes a new view for each item.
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
				},
				ItemTemplate = new DataTemplate(CreateProductTemplate)
			};
			Grid.SetRow(ItemsCollectionView, 2);
			ItemsCollectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Products"));
			// Threshold paging: when the number of items left below the last visible one falls to
			// ItemTreshold, ItemTresholdReachedCommand runs. For example, with 20 products and a
			// threshold of 4, it fires once the 16th item comes into view. A threshold of -1 turns
			// this off.
			ItemsCollectionView.SetBinding(ItemsView.RemainingItemsThresholdProperty, new Binding("ItemTreshold"));
			ItemsCollectionView.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, new Binding("ItemTresholdReachedCommand"));
			ItemsCollectionView.SelectionChanged += ItemsCollectionView_SelectionChanged;
			mainStack.Children.Add(ItemsCollectionView);

			// Local spinner that is shown and spinning only while IsBusy is true, so it appears at
			// the bottom of the stack during loads.
			var loadingIndicator = new ActivityIndicator
			{
				HeightRequest = 30,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = 30,
				Color = Color.Orange
			};
			Grid.SetRow(loadingIndicator, 3);
			loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
			loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
			mainStack.Children.Add(loadingIndicator);

			var scrollView = new ScrollView { Content = mainStack };
			// With all flags proportional, bounds of (0, 0, 1, 1) make the scroll view fill the
			// whole absolute layout.
			AbsoluteLayout.SetLayoutBounds(scrollView, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(scrollView, AbsoluteLayoutFlags.All);

			var rootLayout = new AbsoluteLayout();
			rootLayout.Children.Add(scrollView);

			// Content is assigned last, so the finished tree is attached to the page in a single
			// step.
			Content = rootLayout;
		}
	}
}
