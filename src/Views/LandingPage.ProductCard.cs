/*
 * Builds, in code, the view for one product card: an image beside a detail area holding the name
 * and SKU, price labels, a wishlist button, a quantity stepper and a tier message.
 * LoadDataTemplate creates each element and binds it by property name, so the card shows whatever
 * item object becomes its binding context. Styles and converters come from FindResource, which
 * searches parentValues before the application resources. parentValues must therefore be set
 * before LoadDataTemplate runs if any key lives only in an ancestor's resources.
 */
using System.Collections.Generic;
using System.ComponentModel;
using CalmeTo.CustomControls;
using Xamarin.Forms;

namespace CalmeTo.Views
{
    public partial class LandingPage : ContentPage, INotifyPropertyChanged
    {
        private sealed partial class ProductCardTemplate
        {
            internal LandingPage root;
            /// <summary>
            /// FindResource searches these in array order and skips entries that are not
            /// VisualElements. A null array means only the application resources are searched.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Returns the outer Grid typed as object. No binding sets a Source, so each one
            /// resolves against the BindingContext the returned view inherits. A missing resource
            /// key throws out of this method, so no partial card is returned.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var itemGrid = new Grid
                {
                    Padding = new Thickness(10),
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The star widths split the width left after the 10-unit padding in a 0.2 : 1
                // ratio, so the image column gets one sixth. For example, a 360-wide card leaves
                // 340, which splits into about 57 and 283.
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // This is the only row, so as a star row it takes all the available height
                // whatever its 0.2 factor.
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.2, GridUnitType.Star) });

                // Column 1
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
                productImage.SetBinding(Image.SourceProperty, new Binding("fullImage"));
                itemGrid.Children.Add(productImage);

                // Column 2
                var detailGrid = new Grid
                {
                    BackgroundColor = Color.Transparent
                };
                Grid.SetRow(detailGrid, 0);
                Grid.SetColumn(detailGrid, 1);
                detailGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                detailGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(38) });
                detailGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var titleGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(titleGrid, 0);
                // A 0.8 : 0.3 ratio gives the name about 73% of the title width and the SKU about
                // 27%.
                titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) });
                titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });

                // MaxLines 5 with tail truncation caps long names, but the text still sits inside
                // the 40-unit title row.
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
                Grid.SetColumn(nameLabel, 0);
                nameLabel.SetBinding(Label.TextProperty, new Binding("name"));
                titleGrid.Children.Add(nameLabel);

                var skuLabel = new Label
                {
                    FontFamily = "PTSans-R",
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Style = (Style)FindResource("MediumLabelStyle"),
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetColumn(skuLabel, 1);
                // The same sku is also bound into the wishlist button and the stepper below, so
                // all three refer to one product.
                skuLabel.SetBinding(Label.TextProperty, new Binding("sku"));
                titleGrid.Children.Add(skuLabel);

                detailGrid.Children.Add(titleGrid);

                var priceGrid = new Grid();
                Grid.SetRow(priceGrid, 1);
                // The 0.4 : 0.2 : 0.5 ratios out of 1.1 give the prices about 36% of the row, the
                // wishlist button about 18% and the stepper about 45%.
                priceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });
                priceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) });
                priceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });

                // Discount Price
                var priceLabel = new Label
                {
                    FontFamily = "PTSans-R"
                };
                // All three price labels share column 0, so only their IsVisible bindings decide
                // which ones are seen.
                Grid.SetColumn(priceLabel, 0);
                // HideItemPrice is used directly as the visibility flag, so a true value makes
                // this plain price visible.
                priceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HideItemPrice"));
                priceLabel.Style = (Style)FindResource("LargeLabelStyle");
                // F2 always prints two decimals after the prefix, so a price of 125.5 reads "৳
                // 125.50".
                priceLabel.SetBinding(Label.TextProperty, new Binding("price", stringFormat: "৳ {0:F2}"));
                priceGrid.Children.Add(priceLabel);

                // Actual Price
                var actualPriceLabel = new Label
                {
                    FontFamily = "PTSans-R",
                    HorizontalOptions = LayoutOptions.Start
                };
                Grid.SetColumn(actualPriceLabel, 0);
                // Shows the regular price struck through, beside the special price, only for items
                // with an active special price (HasSpecialPrice holds it, else "").
                actualPriceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasSpecialPrice", converter: (IValueConverter)FindResource("TextToBoolConverter")));
                actualPriceLabel.Style = (Style)FindResource("MediumLabelStyle");
                // This label binds the same price as priceLabel; the strikethrough set below marks
                // it as the regular price.
                actualPriceLabel.SetBinding(Label.TextProperty, new Binding("price", stringFormat: "৳ {0:F2}"));
                actualPriceLabel.TextDecorations = TextDecorations.Strikethrough;
                priceGrid.Children.Add(actualPriceLabel);

                // Offset 8 to the right and 5 down, and anchored to the bottom of the cell, it
                // sits apart from the struck-through price that shares column 0.
                var specialPriceLabel = new Label
                {
                    Margin = new Thickness(8, 5, 0, 0),
                    FontFamily = "PTSans-R",
                    HorizontalOptions = LayoutOptions.Start
                };
                Grid.SetColumn(specialPriceLabel, 0);
                specialPriceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasSpecialPrice", converter: (IValueConverter)FindResource("TextToBoolConverter")));
                specialPriceLabel.Style = (Style)FindResource("LargeLabelStyle");
                // The text comes from specialPrice, while HasSpecialPrice only drives visibility.
                specialPriceLabel.SetBinding(Label.TextProperty, new Binding("specialPrice", stringFormat: "৳ {0:F2}"));
                specialPriceLabel.TextColor = Color.Red;
                specialPriceLabel.VerticalOptions = LayoutOptions.End;
                priceGrid.Children.Add(specialPriceLabel);

                var wishListButton = new CustomWishListButton
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(wishListButton, 1);
                // sku is the only item value the wishlist button receives.
                wishListButton.SetBinding(CustomWishListButton.skuProperty, new Binding("sku"));
                priceGrid.Children.Add(wishListButton);

                var stepper = new CustomStepper
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.End,
                    IsVisible = true
                };
                Grid.SetColumn(stepper, 2);
                // quantity is formatted with F2, so 3 shows as "3.00" in the stepper text.
                stepper.SetBinding(CustomStepper.TextProperty, new Binding("quantity", stringFormat: "{0:F2}"));
                stepper.VerticalOptions = LayoutOptions.CenterAndExpand;
                // These limits are the same constants for every card, 0 to 50, and are not bound
                // from the item.
                stepper.SetValue(CustomStepper._MaxmumProperty, 50);
                stepper.SetValue(CustomStepper._MinimumProperty, 0);
                stepper.SetBinding(CustomStepper.skuProperty, new Binding("sku"));
                priceGrid.Children.Add(stepper);

                detailGrid.Children.Add(priceGrid);

                var tierLayout = new StackLayout
                {
                    BackgroundColor = Color.AliceBlue
                };
                // Row 2 is the Auto row, so this strip takes the height of its content.
                Grid.SetRow(tierLayout, 2);

                var tierLabel = new Label
                {
                    BackgroundColor = Color.Transparent,
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = "PTSans-B",
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(tierLabel, 2);
                // Visibility depends on tier_value passed through TextToBoolConverter, while the
                // text comes from a separate field, tier_message.
                tierLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("tier_value", converter: (IValueConverter)FindResource("TextToBoolConverter")));
                tierLabel.Style = (Style)FindResource("LargeLabelStyle");
                tierLabel.SetBinding(Label.TextProperty, new Binding("tier_message"));
                tierLabel.TextColor = Color.Red;
                tierLayout.Children.Add(tierLabel);

                detailGrid.Children.Add(tierLayout);
                itemGrid.Children.Add(detailGrid);

                return itemGrid;
            }

            /// <summary>
            /// Resolves a key in StaticResource style. The first parent whose Resources contain the
            /// key wins, so earlier-listed elements shadow later ones and the application
            /// dictionary. Callers cast the result directly, so a key that holds the wrong type
            /// fails with InvalidCastException at that call.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null
                            && element.Resources.TryGetValue(key, out object value))
                        {
                            return value;
                        }
                    }
                }

                // The null-conditional covers a missing Application.Current or a null dictionary
                // and falls through to the exception.
                if (Application.Current?.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out object applicationValue))
                {
                    return applicationValue;
                }

                // No dictionary had the key, so the whole card build aborts.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
