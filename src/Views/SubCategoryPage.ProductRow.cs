/*
 * Builds in code the row template for this page's product list. Each row is a ViewCell whose
 * controls bind by name to a product item's properties: image, name, sku, price, special price,
 * stock, quantity and tier message. The factory lambda runs each time the template is
 * instantiated, so every row gets its own styles, grids and controls. FindConverter is called
 * inside that lambda, so the converter keys only have to be registered by the time a row is built,
 * not when the template is created.
 */
using CalmeTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using DLToolkit.Forms.Controls;
using Newtonsoft.Json;
using CalmeTo.CustomControls;
using System.Net.Http;

namespace CalmeTo.Views
{
    public partial class SubCategoryPage : ContentPage
    {
        /// <summary>
        /// Looks up a converter by key, preferring the page's own resource dictionary over the
        /// application-wide one. The cast throws if the entry found is not an IValueConverter. The
        /// application dictionary's indexer throws if the key is absent there too.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            // A page with no resources defined may have a null Resources, so that case falls
            // straight through to the application lookup.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (IValueConverter)value;
            return (IValueConverter)Application.Current.Resources[key];
        }

        private DataTemplate CreateProductItemTemplate()
        {
            // Everything inside this lambda, including the converter lookups, runs once per
            // created cell rather than once per template.
            return new DataTemplate(() =>
            {
                // These styles are assigned directly to controls through their Style property, so
                // the dictionary keys below are not what links them. Values set in a control's own
                // initializer, such as FontFamily or TextColor, take precedence over the style's
                // setters.
                var largeLabelStyle = new Style(typeof(Label))
                {
                    Setters =
                    {
                        new Setter { Property = View.MarginProperty, Value = new Thickness(10d, 5d) },
                        new Setter { Property = Label.FontSizeProperty, Value = 15d },
                        new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None },
                        new Setter { Property = Label.TextColorProperty, Value = Color.Black }
                    }
                };

                var mediumLabelStyle = new Style(typeof(Label))
                {
                    Setters =
                    {
                        new Setter { Property = View.MarginProperty, Value = new Thickness(10d, 5d) },
                        new Setter { Property = Label.FontFamilyProperty, Value = "Arial" },
                        new Setter { Property = Label.FontSizeProperty, Value = 13d },
                        new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None },
                        new Setter { Property = Label.TextColorProperty, Value = Color.Black }
                    }
                };

                // The dictionary is attached to the row's root layout, so the keys are visible
                // only inside this row's visual tree.
                var resources = new ResourceDictionary();
                resources.Add("LargeLabelStyle", largeLabelStyle);
                resources.Add("MediumLabelStyle", mediumLabelStyle);

                var rootLayout = new StackLayout
                {
                    Resources = resources,
                    Padding = new Thickness(0d, 5d, 6d, 5d),
                    HorizontalOptions = LayoutOptions.Fill,
                    Orientation = StackOrientation.Horizontal
                };

                var itemGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Star widths split the row in a 0.2 : 1 ratio. For example, with 360 units of
                // width the image column gets 60 and the detail column gets 300, before padding.
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.2, GridUnitType.Star) });

                // The fixed 70×70 size is end-aligned so the image hugs the detail column
                // regardless of how wide its star column is.
                var productImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 70d,
                    HorizontalOptions = LayoutOptions.End,
                    IsVisible = true,
                    WidthRequest = 70d
                };
                Grid.SetRow(productImage, 0);
                Grid.SetColumn(productImage, 0);
                productImage.SetBinding(Image.SourceProperty, new Binding("fullImage"));
                itemGrid.Children.Add(productImage);

                var detailGrid = new Grid
                {
                    BackgroundColor = Color.Transparent
                };
                Grid.SetRow(detailGrid, 0);
                Grid.SetColumn(detailGrid, 1);
                // The title row is 40 units and the price row 38 units. The tier row sizes to its
                // content and collapses when its label is hidden.
                detailGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                detailGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(38) });
                detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var titleGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(titleGrid, 0);
                // Name and sku share the title row in a 0.9 : 0.3 ratio, giving the name 75% and
                // the sku 25% of the width.
                titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.9, GridUnitType.Star) });
                titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });

                // FontFamily here overrides the Arial set by mediumLabelStyle. Names longer than
                // two lines are cut with a trailing ellipsis.
                var nameLabel = new Label
                {
                    Padding = new Thickness(0d),
                    FontFamily = "PTSans-R",
                    HorizontalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 2,
                    Style = mediumLabelStyle,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                Grid.SetColumn(nameLabel, 0);
                nameLabel.SetBinding(Label.TextProperty, new Binding("name"));
                titleGrid.Children.Add(nameLabel);

                var skuLabel = new Label
                {
                    FontFamily = "PTSans-R",
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Style = mediumLabelStyle,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetColumn(skuLabel, 1);
                skuLabel.SetBinding(Label.TextProperty, new Binding("sku"));
                titleGrid.Children.Add(skuLabel);

                detailGrid.Children.Add(titleGrid);

                var priceGrid = new Grid();
                Grid.SetRow(priceGrid, 1);
                // The three price-row columns are in the ratio 0.4 : 0.2 : 0.5, a total of 1.1.
                // That gives about 36% to prices, 18% to the wishlist button and 45% to the
                // stepper or the stock label.
                priceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });
                priceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
                priceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });

                // The regular, old and special price labels all occupy column 0 and overlap. Only
                // their IsVisible bindings, through two different converters on HasSpecialPrice,
                // decide which of them show.
                var regularPriceLabel = new Label
                {
                    FontFamily = "PTSans-R",
                    Style = largeLabelStyle
                };
                Grid.SetColumn(regularPriceLabel, 0);
                regularPriceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasSpecialPrice", converter: FindConverter("TextToBoolConverterTwo")));
                // F2 applies only when the bound value is numeric. For example, 120.5 renders as
                // "৳ 120.50". A string value is inserted unchanged because the format specifier is
                // ignored.
                regularPriceLabel.SetBinding(Label.TextProperty, new Binding("price", stringFormat: "৳ {0:F2}"));
                priceGrid.Children.Add(regularPriceLabel);

                var oldPriceLabel = new Label
                {
                    FontFamily = "PTSans-R",
                    HorizontalOptions = LayoutOptions.Start,
                    Style = mediumLabelStyle,
                    TextDecorations = TextDecorations.Strikethrough
                };
                Grid.SetColumn(oldPriceLabel, 0);
                oldPriceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasSpecialPrice", converter: FindConverter("TextToBoolConverter")));
                oldPriceLabel.SetBinding(Label.TextProperty, new Binding("price", stringFormat: "৳ {0:F2}"));
                priceGrid.Children.Add(oldPriceLabel);

                // The left and top margin plus bottom alignment offset the special price from the
                // struck-through old price, which sits in the same cell.
                var specialPriceLabel = new Label
                {
                    Margin = new Thickness(8d, 5d, 0d, 0d),
                    FontFamily = "PTSans-R",
                    HorizontalOptions = LayoutOptions.Start,
                    Style = largeLabelStyle,
                    TextColor = Color.Red,
                    VerticalOptions = LayoutOptions.End
                };
                Grid.SetColumn(specialPriceLabel, 0);
                specialPriceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasSpecialPrice", converter: FindConverter("TextToBoolConverter")));
                specialPriceLabel.SetBinding(Label.TextProperty, new Binding("specialPrice", stringFormat: "৳ {0:F2}"));
                priceGrid.Children.Add(specialPriceLabel);

                // Binding sku gives each wishlist button the identity of the product in its row.
                var wishListButton = new CustomWishListButton
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(wishListButton, 1);
                wishListButton.SetBinding(CustomWishListButton.skuProperty, new Binding("sku"));
                priceGrid.Children.Add(wishListButton);

                var quantityStepper = new CustomStepper
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(quantityStepper, 2);
                // This binds HasItemInStock directly, with no converter, so the value must already
                // be a bool for the stepper's visibility to follow it.
                quantityStepper.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasItemInStock"));
                // For a numeric quantity of 3, the stepper text becomes "3.00".
                quantityStepper.SetBinding(CustomStepper.TextProperty, new Binding("quantity", stringFormat: "{0:F2}"));
                // The bounds 0 and 50 are fixed values, identical for every row, rather than bound
                // from the item.
                quantityStepper.SetValue(CustomStepper._MaxmumProperty, 50);
                quantityStepper.SetValue(CustomStepper._MinimumProperty, 0);
                quantityStepper.SetBinding(CustomStepper.skuProperty, new Binding("sku"));
                priceGrid.Children.Add(quantityStepper);

                // This label shares column 2 with the stepper. Its visibility comes from
                // HasItemInStock through a separate converter, while the stepper uses the raw
                // value.
                var outOfStockLabel = new Label
                {
                    BackgroundColor = Color.Transparent,
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = "PTSans-B",
                    HorizontalOptions = LayoutOptions.End,
                    Style = largeLabelStyle,
                    Text = "Out of stock",
                    TextColor = Color.Red
                };
                Grid.SetColumn(outOfStockLabel, 2);
                outOfStockLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasItemInStock", converter: FindConverter("TextToBoolConverterIsNotStock")));
                priceGrid.Children.Add(outOfStockLabel);

                detailGrid.Children.Add(priceGrid);

                // This layout fills the auto-height third row of the detail grid and carries only
                // the tier message.
                var tierLayout = new StackLayout
                {
                    BackgroundColor = Color.AliceBlue
                };
                Grid.SetRow(tierLayout, 2);

                var tierLabel = new Label
                {
                    BackgroundColor = Color.Transparent,
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = "PTSans-B",
                    HorizontalOptions = LayoutOptions.Center,
                    Style = largeLabelStyle,
                    TextColor = Color.Red
                };
                Grid.SetColumn(tierLabel, 2);
                // Visibility depends on tier_value while the text comes from tier_message, so the
                // two fields must be set together for the message to appear.
                tierLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("tier_value", converter: FindConverter("TextToBoolConverter")));
                tierLabel.SetBinding(Label.TextProperty, new Binding("tier_message"));
                tierLayout.Children.Add(tierLabel);

                detailGrid.Children.Add(tierLayout);
                // The views nest as title and price grids plus tier layout inside the detail grid,
                // the detail grid in column 1 of the item grid, and the item grid inside the root
                // layout.
                itemGrid.Children.Add(detailGrid);
                rootLayout.Children.Add(itemGrid);

                // A new ViewCell wraps the freshly built layout on each call, so no views are
                // shared between rows.
                return new ViewCell { View = rootLayout };
            });
        }
    }
}
