/*
 * Builds one product row for a list on the landing page entirely in code, as a view cell whose
 * labels, buttons and stepper bind by property name to whatever item becomes the cell's binding
 * context. The row shows an image, name and code, a set of price labels toggled by a special-price
 * flag, a wishlist button, a quantity stepper that swaps with an out-of-stock label, and a tier
 * message. Visibility converters are found by key, first in the page's resources and then in the
 * application's. The template class below creates a fresh cell for each request and hands it the
 * page's resource dictionary for that lookup.
 */
namespace CalmeTo.Views
{
    using Newtonsoft.Json;
    using Plugin.FirebasePushNotification;
    using PanCardView;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using CalmeTo.CustomControls;

    using CalmeTo.ViewModels;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Landing page.
    /// </summary>
    public partial class LandingPage : ContentPage
    {
        #region Templates

        /// <summary>
        /// Product row with image, name, code, prices, wishlist button, quantity stepper and tier message.
        /// </summary>
        private sealed class LandingProductCell : ViewCell
        {
            /// <summary>
            /// Page-level dictionary that FindConverter searches first; when it is null, only the
            /// application's resources are searched.
            /// </summary>
            readonly ResourceDictionary pageResources;

            /// <summary>
            /// Builds the whole view tree once in the constructor; every binding below is a path
            /// resolved later against the cell's BindingContext, so nothing here reads item data
            /// directly.
            /// </summary>
            public LandingProductCell(ResourceDictionary pageResources)
            {
                this.pageResources = pageResources;

                // Both styles are built per cell and assigned straight to each label's Style
                // property rather than looked up by key.
                var largeLabelStyle = new Style(typeof(Label))
                {
                    Setters =
                    {
                        new Setter { Property = View.MarginProperty, Value = new Thickness(10, 5) },
                        new Setter { Property = Label.FontSizeProperty, Value = 15d },
                        new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None },
                        new Setter { Property = Label.TextColorProperty, Value = Color.Black }
                    }
                };

                var mediumLabelStyle = new Style(typeof(Label))
                {
                    Setters =
                    {
                        new Setter { Property = View.MarginProperty, Value = new Thickness(10, 5) },
                        new Setter { Property = Label.FontFamilyProperty, Value = "Arial" },
                        new Setter { Property = Label.FontSizeProperty, Value = 13d },
                        new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None },
                        new Setter { Property = Label.TextColorProperty, Value = Color.Black }
                    }
                };

                var rootStack = new StackLayout
                {
                    Padding = new Thickness(0, 5, 6, 5),
                    HorizontalOptions = LayoutOptions.Fill,
                    Orientation = StackOrientation.Horizontal
                };
                // The labels below set these styles directly, so the keyed entries here matter
                // only to lookups made by key inside this row's subtree.
                rootStack.Resources = new ResourceDictionary();
                rootStack.Resources.Add("LargeLabelStyle", largeLabelStyle);
                rootStack.Resources.Add("MediumLabelStyle", mediumLabelStyle);

                var mainGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Columns split the width 0.2 to 1, so the image column gets one sixth: for 300
                // units of grid width that is 50 for the image and 250 for the details.
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // A single star row takes the grid's full height, so image and details share one
                // row.
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.2, GridUnitType.Star) });

                var productImage = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 70,
                    WidthRequest = 70,
                    HorizontalOptions = LayoutOptions.End,
                    IsVisible = true
                };
                productImage.SetBinding(Image.SourceProperty, "fullImage");
                Grid.SetRow(productImage, 0);
                Grid.SetColumn(productImage, 0);
                mainGrid.Children.Add(productImage);

                var detailGrid = new Grid { BackgroundColor = Color.Transparent };
                // The name and price rows have fixed heights of 40 and 38; the third row is Auto
                // so it sizes to the tier message.
                detailGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                detailGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(38) });
                detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                Grid.SetRow(detailGrid, 0);
                Grid.SetColumn(detailGrid, 1);

                var titleGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
                // Star widths 0.8 and 0.3 give the name 8/11 of the title width (about 73%) and
                // the code 3/11.
                titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });
                titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
                Grid.SetRow(titleGrid, 0);

                // The explicit FontFamily is a local value and takes precedence over the Arial
                // setter in the medium style; long names are cut with an ellipsis after two lines.
                var nameLabel = new Label
                {
                    Padding = new Thickness(0),
                    FontFamily = "PTSans-R",
                    HorizontalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    MaxLines = 2,
                    Style = mediumLabelStyle,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                nameLabel.SetBinding(Label.TextProperty, "name");
                Grid.SetColumn(nameLabel, 0);
                titleGrid.Children.Add(nameLabel);

                var skuLabel = new Label
                {
                    FontFamily = "PTSans-R",
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Style = mediumLabelStyle,
                    VerticalOptions = LayoutOptions.Start
                };
                skuLabel.SetBinding(Label.TextProperty, "sku");
                Grid.SetColumn(skuLabel, 1);
                titleGrid.Children.Add(skuLabel);

                detailGrid.Children.Add(titleGrid);

                // Star widths 0.4, 0.2 and 0.5 give the price area 4/11, the wishlist button 2/11
                // and the stepper or stock label 5/11 of the row width.
                var priceGrid = new Grid();
                priceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });
                priceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
                priceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
                Grid.SetRow(priceGrid, 1);

                // Three price labels share column 0 and overlap; which ones show depends on their
                // IsVisible bindings. This one uses a different converter key from the other two,
                // which share one key and so always show or hide together.
                var priceLabel = new Label
                {
                    FontFamily = "PTSans-R",
                    Style = largeLabelStyle
                };
                // If FindConverter finds no converter under this key, the binding is created with
                // no converter.
                priceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasSpecialPrice", converter: FindConverter("TextToBoolConverterTwo")));
                // For a numeric price of 120.5 the format gives "৳ 120.50".
                priceLabel.SetBinding(Label.TextProperty, new Binding("price", stringFormat: "৳ {0:F2}"));
                Grid.SetColumn(priceLabel, 0);
                priceGrid.Children.Add(priceLabel);

                var oldPriceLabel = new Label
                {
                    FontFamily = "PTSans-R",
                    HorizontalOptions = LayoutOptions.Start,
                    Style = mediumLabelStyle,
                    TextDecorations = TextDecorations.Strikethrough
                };
                oldPriceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasSpecialPrice", converter: FindConverter("TextToBoolConverter")));
                oldPriceLabel.SetBinding(Label.TextProperty, new Binding("price", stringFormat: "৳ {0:F2}"));
                Grid.SetColumn(oldPriceLabel, 0);
                priceGrid.Children.Add(oldPriceLabel);

                // The left and top margin offset the red special price from the struck-through old
                // price that sits in the same column.
                var specialPriceLabel = new Label
                {
                    Margin = new Thickness(8, 5, 0, 0),
                    FontFamily = "PTSans-R",
                    HorizontalOptions = LayoutOptions.Start,
                    Style = largeLabelStyle,
                    TextColor = Color.Red,
                    VerticalOptions = LayoutOptions.End
                };
                specialPriceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasSpecialPrice", converter: FindConverter("TextToBoolConverter")));
                specialPriceLabel.SetBinding(Label.TextProperty, new Binding("specialPrice", stringFormat: "৳ {0:F2}"));
                Grid.SetColumn(specialPriceLabel, 0);
                priceGrid.Children.Add(specialPriceLabel);

                // The button receives the item's code through its own sku bindable property.
                var wishListButton = new CustomWishListButton
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };
                wishListButton.SetBinding(CustomWishListButton.skuProperty, "sku");
                Grid.SetColumn(wishListButton, 1);
                priceGrid.Children.Add(wishListButton);

                var quantityStepper = new CustomStepper
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The stepper binds HasItemInStock straight to IsVisible, while the out-of-stock
                // label in the same column reads the same value through a converter.
                quantityStepper.SetBinding(VisualElement.IsVisibleProperty, "HasItemInStock");
                // Quantity is shown with two decimals, so 3 is displayed as "3.00".
                quantityStepper.SetBinding(CustomStepper.TextProperty, new Binding("quantity", stringFormat: "{0:F2}"));
                // Limits are fixed values rather than bindings, so every row allows quantities
                // from 0 to 50.
                quantityStepper.SetValue(CustomStepper._MaxmumProperty, 50);
                quantityStepper.SetValue(CustomStepper._MinimumProperty, 0);
                quantityStepper.SetBinding(CustomStepper.skuProperty, "sku");
                Grid.SetColumn(quantityStepper, 2);
                priceGrid.Children.Add(quantityStepper);

                // The text is fixed, so only the visibility binding below changes per item.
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
                outOfStockLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasItemInStock", converter: FindConverter("TextToBoolConverterIsNotStock")));
                Grid.SetColumn(outOfStockLabel, 2);
                priceGrid.Children.Add(outOfStockLabel);

                detailGrid.Children.Add(priceGrid);

                // Placed in the Auto-height third row, this tinted strip holds the tier message.
                var tierStack = new StackLayout { BackgroundColor = Color.AliceBlue };
                Grid.SetRow(tierStack, 2);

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
                // Visibility follows tier_value through the converter while the text comes from
                // tier_message, so the two fields are read independently.
                tierLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("tier_value", converter: FindConverter("TextToBoolConverter")));
                tierLabel.SetBinding(Label.TextProperty, "tier_message");
                tierStack.Children.Add(tierLabel);

                detailGrid.Children.Add(tierStack);
                mainGrid.Children.Add(detailGrid);
                rootStack.Children.Add(mainGrid);

                // Assigning View last makes the fully built root stack the cell's content.
                View = rootStack;
            }

            /// <summary>
            /// Returns the converter stored under the key, checking the page dictionary before the
            /// application dictionary; returns null when the key is absent in both or when the
            /// stored value is not an IValueConverter, because of the as cast.
            /// </summary>
            IValueConverter FindConverter(string key)
            {
                object value;
                if (pageResources != null && pageResources.TryGetValue(key, out value))
                {
                    return value as IValueConverter;
                }

                // Application.Current may be null, in which case the null-conditional yields null
                // and the application lookup is skipped.
                var appResources = Application.Current?.Resources;
                if (appResources != null && appResources.TryGetValue(key, out value))
                {
                    return value as IValueConverter;
                }

                return null;
            }
        }

        /// <summary>
        /// The popular list's row template that InitializeComponent names: a LandingProductCell
        /// styled from the page's resources.
        /// </summary>
        private sealed class ProductRowTemplate
        {
            /// <summary>
            /// The page whose Resources feed each new cell; it must be set before LoadDataTemplate
            /// runs, because that method dereferences it.
            /// </summary>
            internal LandingPage root;
            internal object[] parentValues;

            /// <summary>
            /// Each call builds and returns a new cell, so no view instances are shared between
            /// rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                return new LandingProductCell(root.Resources);
            }
        }

        #endregion


    }
}
