/*
 * Builds, in code, the list cell that shows one cart entry, binding its controls to the Imageurl,
 * Name, Sku, CartPrice and Quantity properties of whatever item becomes the cell's binding
 * context. The cell nests grids inside a horizontal stack: an image column on the left, and a
 * details area holding a title row and a price-and-quantity row. The minus and plus buttons send
 * clicks to the page's Minusbtn_Clicked and Plusbtn_Clicked handlers, each carrying the item's Sku
 * as its CommandParameter. A per-cell name scope makes the hidden slider image and both buttons
 * reachable by name.
 */
using System.Net.Http;
using FFImageLoading.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using CalmeTo.Models;
using CalmeTo.ViewModels;
using CalmeTo.Helpers;
using CalmeTo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    public partial class CartPage : ContentPage
    {
        /// <summary>
        /// Every call creates new styles, controls and event subscriptions, so each returned cell
        /// owns its own view tree and shares no control instances with other cells.
        /// </summary>
        private object LoadCartItemTemplate()
        {
            // The large style uses size 15 and sets no font family; the medium style below adds
            // Arial at size 13, but the labels' own FontFamily of PTSans-R, as a local value,
            // overrides the style setter.
            var largeLabelStyle = new Style(typeof(Label));
            largeLabelStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10, 5) });
            largeLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 15d });
            largeLabelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None });
            largeLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });

            var mediumLabelStyle = new Style(typeof(Label));
            mediumLabelStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10, 5) });
            mediumLabelStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = "Arial" });
            mediumLabelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 13d });
            mediumLabelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None });
            mediumLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });

            // These keys go onto the stack's Resources for lookups by key from inside the cell;
            // the labels here take their Style objects directly rather than by key.
            var resources = new ResourceDictionary
            {
                { "LargeLabelStyle", largeLabelStyle },
                { "MediumLabelStyle", mediumLabelStyle }
            };

            // Both images sit in row 0, column 0 and bind the same Imageurl; this 70×70 one is
            // visible while the 50×50 cached image below starts hidden.
            var productImage = new Image
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 70,
                HorizontalOptions = LayoutOptions.End,
                IsVisible = true,
                WidthRequest = 70
            };
            Grid.SetRow(productImage, 0);
            Grid.SetColumn(productImage, 0);
            productImage.SetBinding(Image.SourceProperty, "Imageurl");

            // DownsampleToViewSize makes the cached image decode at roughly its 50×50 size rather
            // than the full source size.
            var sliderImage = new CachedImage
            {
                StyleId = "sliderImage",
                Aspect = Aspect.AspectFit,
                DownsampleToViewSize = true,
                ErrorPlaceholder = "Error",
                HeightRequest = 50,
                IsVisible = false,
                WidthRequest = 50
            };
            Grid.SetRow(sliderImage, 0);
            Grid.SetColumn(sliderImage, 0);
            sliderImage.SetBinding(CachedImage.SourceProperty, "Imageurl");

            var nameLabel = new Label
            {
                Padding = new Thickness(0, 0, 0, 0),
                FontFamily = "PTSans-R",
                HorizontalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1,
                Style = mediumLabelStyle,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetColumn(nameLabel, 0);
            nameLabel.SetBinding(Label.TextProperty, "Name");

            var skuLabel = new Label
            {
                FontFamily = "PTSans-R",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Style = mediumLabelStyle,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(skuLabel, 1);
            skuLabel.SetBinding(Label.TextProperty, "Sku");

            var titleGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(titleGrid, 0);
            // Star widths are relative: 0.8 and 0.3 sum to 1.1, so the name gets about 73% of the
            // row and the Sku about 27%.
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
            titleGrid.Children.Add(nameLabel);
            titleGrid.Children.Add(skuLabel);

            var priceLabel = new Label
            {
                FontFamily = "PTSans-R",
                Style = largeLabelStyle
            };
            Grid.SetColumn(priceLabel, 0);
            // The value is formatted to two decimals after the taka sign, so a CartPrice of 120.5
            // shows as "৳ 120.50".
            priceLabel.SetBinding(Label.TextProperty, "CartPrice", stringFormat: "৳ {0:F2}");

            var quantityLabel = new Label
            {
                BackgroundColor = Color.Transparent,
                FontFamily = "PTSans-R",
                HorizontalOptions = LayoutOptions.Center,
                Style = largeLabelStyle,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The quantity label and both buttons share column 2; Start, Center and End alignment
            // place minus, count and plus side by side within that one column.
            Grid.SetColumn(quantityLabel, 2);
            quantityLabel.SetBinding(Label.TextProperty, "Quantity");

            var minusButton = new ImageButton
            {
                StyleId = "Minusbtn",
                BackgroundColor = Color.Transparent,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Start,
                Source = "minus.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 30
            };
            Grid.SetColumn(minusButton, 2);
            minusButton.Clicked += Minusbtn_Clicked;
            // The handlers are wired through Clicked, not Command, so the bound Sku reaches them
            // only if they read it from the sender's CommandParameter.
            minusButton.SetBinding(ImageButton.CommandParameterProperty, "Sku");

            var plusButton = new ImageButton
            {
                StyleId = "Plusbtn",
                BackgroundColor = Color.Transparent,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.End,
                Source = "plus.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = 30
            };
            Grid.SetColumn(plusButton, 2);
            plusButton.Clicked += Plusbtn_Clicked;
            plusButton.SetBinding(ImageButton.CommandParameterProperty, "Sku");

            var quantityGrid = new Grid();
            Grid.SetRow(quantityGrid, 1);
            // These ratios sum to 1.1: price takes about 36%, column 1 stays empty as a spacer of
            // about 18%, and the quantity controls get about 45%.
            quantityGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });
            quantityGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            quantityGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
            quantityGrid.Children.Add(priceLabel);
            quantityGrid.Children.Add(quantityLabel);
            quantityGrid.Children.Add(minusButton);
            quantityGrid.Children.Add(plusButton);

            var detailsGrid = new Grid
            {
                BackgroundColor = Color.Transparent
            };
            Grid.SetRow(detailsGrid, 0);
            Grid.SetColumn(detailsGrid, 1);
            // Fixed heights of 30 and 38 make the details area 68 units tall, close to the 70-unit
            // product image beside it.
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(38) });
            detailsGrid.Children.Add(titleGrid);
            detailsGrid.Children.Add(quantityGrid);

            var itemGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // A 0.2* column beside a 1* column gives the image 0.2/1.2, about one sixth of the
            // width; with only one row defined, the 0.2* row still takes all the height.
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.2, GridUnitType.Star) });
            itemGrid.Children.Add(productImage);
            itemGrid.Children.Add(sliderImage);
            itemGrid.Children.Add(detailsGrid);

            var stack = new StackLayout
            {
                Resources = resources,
                Padding = new Thickness(0, 5, 6, 5),
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal
            };
            stack.Children.Add(itemGrid);

            var cell = new ViewCell
            {
                View = stack
            };

            // Each cell gets a fresh scope, so the same three names can be registered in every
            // cell without clashing, and a name lookup from inside a cell finds that cell's own
            // controls.
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);
            ((INameScope)nameScope).RegisterName("sliderImage", sliderImage);
            ((INameScope)nameScope).RegisterName("Minusbtn", minusButton);
            ((INameScope)nameScope).RegisterName("Plusbtn", plusButton);

            // The caller receives the cell typed as object and must cast or wrap it itself.
            return cell;
        }
    }
}
