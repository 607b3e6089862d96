/*
 * Builds the visual card for one product in a list, made entirely in code instead of XAML. Every
 * value on the card comes from a binding by property-name string, such as name, sku, price,
 * specialPrice, quantity and tier_message, so each card shows whatever item is later set as its
 * binding context. The card is a two-column grid: the image sits on the left, and a nested details
 * grid on the right stacks three rows for the title, the prices and controls, and the tier
 * message. Styles and the converter are looked up with FindResource and cast, so those resource
 * keys must resolve when the template is built.
 */
using CalmeTo.CustomControls;
using CalmeTo.Models;
using CalmeTo.Services;
using CalmeTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    public partial class SubCategoryPage : ContentPage
    {
        /// <summary>
        /// Returns a new, unbound view tree on each call, so every list row gets its own controls;
        /// nothing is shared between cards except the looked-up styles and converter.
        /// </summary>
        View CreateProductTemplate()
        {
            var itemGrid = new Grid
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Star widths are relative: 0.2* and 1* split the width 0.2/1.2, so on a 360-unit-wide
            // card the image column gets about 60 units and the details about 300.
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.2, GridUnitType.Star) });

            var productImage = new Image
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 70,
                HorizontalOptions = LayoutOptions.End,
                IsVisible = true,
                WidthRequest = 70
            };
            // Binding paths are plain strings resolved against the item at runtime, so renaming a
            // model property will not raise a compile error here.
            productImage.SetBinding(Image.SourceProperty, "fullImage");
            Grid.SetRow(productImage, 0);
            Grid.SetColumn(productImage, 0);
            itemGrid.Children.Add(productImage);

            var detailsGrid = new Grid { BackgroundColor = Color.Transparent };
            Grid.SetRow(detailsGrid, 0);
            Grid.SetColumn(detailsGrid, 1);
            // The title and price rows have fixed heights of 40 and 38, while the tier row is Auto
            // and grows or shrinks with its content.
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(38) });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var titleGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
            Grid.SetRow(titleGrid, 0);
            // The title columns split 0.8 to 0.3 of 1.1, about 73% for the name and 27% for the
            // sku.
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });

            var nameLabel = new Label
            {
                Padding = new Thickness(0, 0, 0, 0),
                FontFamily = "PTSans-R",
                HorizontalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 5,
                Style = (Style)FindResource("MediumLabelStyle"),
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            nameLabel.SetBinding(Label.TextProperty, "name");
            Grid.SetColumn(nameLabel, 0);
            titleGrid.Children.Add(nameLabel);

            var skuLabel = new Label
            {
                FontFamily = "PTSans-R",
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Style = (Style)FindResource("MediumLabelStyle"),
                VerticalOptions = LayoutOptions.Start
            };
            skuLabel.SetBinding(Label.TextProperty, "sku");
            Grid.SetColumn(skuLabel, 1);
            titleGrid.Children.Add(skuLabel);

            detailsGrid.Children.Add(titleGrid);

            var priceGrid = new Grid();
            Grid.SetRow(priceGrid, 1);
            // The price columns split 0.4, 0.2 and 0.5 of 1.1, giving about 36% for prices, 18%
            // for the wish-list button and 45% for the stepper.
            priceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });
            priceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
            priceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });

            var priceLabel = new Label
            {
                FontFamily = "PTSans-R",
                Style = (Style)FindResource("LargeLabelStyle")
            };
            priceLabel.SetBinding(VisualElement.IsVisibleProperty, "HideItemPrice");
            // The F2 format always shows two decimals, so a price of 120.5 displays as "৳ 120.50".
            priceLabel.SetBinding(Label.TextProperty, "price", stringFormat: "৳ {0:F2}");
            Grid.SetColumn(priceLabel, 0);
            priceGrid.Children.Add(priceLabel);

            var oldPriceLabel = new Label
            {
                FontFamily = "PTSans-R",
                HorizontalOptions = LayoutOptions.Start,
                Style = (Style)FindResource("MediumLabelStyle"),
                TextDecorations = TextDecorations.Strikethrough
            };
            // The struck-through old price and the special price both go in column 0 and turn
            // visible from the same HasSpecialPrice value, so they are shown or hidden together.
            oldPriceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasSpecialPrice", converter: (IValueConverter)FindResource("TextToBoolConverter")));
            oldPriceLabel.SetBinding(Label.TextProperty, "price", stringFormat: "৳ {0:F2}");
            Grid.SetColumn(oldPriceLabel, 0);
            priceGrid.Children.Add(oldPriceLabel);

            // The top margin of 5 and the End vertical alignment push the red special price below
            // the struck-through price that shares its cell.
            var specialPriceLabel = new Label
            {
                Margin = new Thickness(8, 5, 0, 0),
                FontFamily = "PTSans-R",
                HorizontalOptions = LayoutOptions.Start,
                Style = (Style)FindResource("LargeLabelStyle"),
                TextColor = Color.Red,
                VerticalOptions = LayoutOptions.End
            };
            specialPriceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasSpecialPrice", converter: (IValueConverter)FindResource("TextToBoolConverter")));
            specialPriceLabel.SetBinding(Label.TextProperty, "specialPrice", stringFormat: "৳ {0:F2}");
            Grid.SetColumn(specialPriceLabel, 0);
            priceGrid.Children.Add(specialPriceLabel);

            var wishListButton = new CustomWishListButton
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            // The button receives the same sku value that skuLabel displays.
            wishListButton.SetBinding(CustomWishListButton.skuProperty, "sku");
            Grid.SetColumn(wishListButton, 1);
            priceGrid.Children.Add(wishListButton);

            var quantityStepper = new CustomStepper
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                IsVisible = true,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The quantity is formatted with two decimals, so a quantity of 3 reaches the
            // stepper's text as "3.00".
            quantityStepper.SetBinding(CustomStepper.TextProperty, "quantity", stringFormat: "{0:F2}");
            // The range of 0 to 50 is a fixed value set directly, not bound, so it is the same on
            // every card.
            quantityStepper.SetValue(CustomStepper._MaxmumProperty, 50);
            quantityStepper.SetValue(CustomStepper._MinimumProperty, 0);
            quantityStepper.SetBinding(CustomStepper.skuProperty, "sku");
            Grid.SetColumn(quantityStepper, 2);
            priceGrid.Children.Add(quantityStepper);

            detailsGrid.Children.Add(priceGrid);

            // Because the tier row is Auto-sized, this layout's content decides how tall the
            // bottom of the card is.
            var tierLayout = new StackLayout { BackgroundColor = Color.AliceBlue };
            Grid.SetRow(tierLayout, 2);

            var tierLabel = new Label
            {
                BackgroundColor = Color.Transparent,
                FontAttributes = FontAttributes.Bold,
                FontFamily = "PTSans-B",
                HorizontalOptions = LayoutOptions.Center,
                Style = (Style)FindResource("LargeLabelStyle"),
                TextColor = Color.Red
            };
            tierLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("tier_value", converter: (IValueConverter)FindResource("TextToBoolConverter")));
            tierLabel.SetBinding(Label.TextProperty, "tier_message");
            Grid.SetColumn(tierLabel, 2);
            tierLayout.Children.Add(tierLabel);

            detailsGrid.Children.Add(tierLayout);

            // The details grid is added last, after all of its rows are filled, and the finished
            // root grid is the view that the method returns.
            itemGrid.Children.Add(detailsGrid);
            return itemGrid;
        }
    }
}
