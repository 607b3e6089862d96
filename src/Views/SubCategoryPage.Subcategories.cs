/*
 * Handles selection in this page's list and builds two item templates in code. Selecting a child
 * item opens another SubCategoryPage for that child, one level deeper each time. Both templates
 * bind their label to an item's "name". The second template also ties visibility to "is_active"
 * through a converter that FindResource looks up, first in the page's resources and then in the
 * application's.
 */
using DLToolkit.Forms.Controls;

using System;
using System.Linq;

using CalmeTo.Models;
using CalmeTo.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views {
    public partial class SubCategoryPage : ContentPage {
        private async void CollectionViewListSelectionChanged(object sender, SelectionChangedEventArgs e) {
            // If the selection is cleared or holds something other than ChildrenData, Id and name
            // both become null and nothing opens.
            string Id = (e.CurrentSelection.FirstOrDefault() as ChildrenData)?.id.ToString();
            string name = (e.CurrentSelection.FirstOrDefault() as ChildrenData)?.name.ToString();
            if (Id == null) return;
            // Passes the selected child's name and id to a new SubCategoryPage and awaits the push
            // onto the navigation stack.
            await Navigation.PushAsync(new SubCategoryPage(name, Id));
        }

        /// <summary>
        /// Returns the page-level entry when both dictionaries hold the key, so a page resource
        /// shadows an application one. Returns null when neither has it or when there is no current
        /// Application.
        /// </summary>
        private object FindResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out object value)) {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value)) {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Wraps each item in a StackLayout with margin 3, holding a white, yellow-bordered frame
        /// 160 high whose centred label shows the item's name.
        /// </summary>
        private DataTemplate CreateCategoryCardTemplate() {
            // The factory runs once per item the template realizes, so every item gets its own set
            // of controls.
            return new DataTemplate(() => {
                var nameLabel = new Label {
                    Padding = new Thickness(0, 0, 0, 0),
                    FontFamily = "PTSans-R",
                    HorizontalOptions = LayoutOptions.Fill,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Fill,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                nameLabel.SetBinding(Label.TextProperty, "name");

                var frame = new Frame {
                    Margin = new Thickness(2),
                    BackgroundColor = Color.White,
                    BorderColor = Color.Yellow,
                    CornerRadius = 10f,
                    HeightRequest = 160,
                    Content = nameLabel
                };

                var layout = new StackLayout {
                    Margin = new Thickness(3)
                };
                layout.Children.Add(frame);
                return layout;
            });
        }

        private DataTemplate CreateActiveCategoryTemplate() {
            return new DataTemplate(() => {
                var grid = new Grid {
                    Padding = new Thickness(5)
                };
                // The converter is looked up each time the factory runs. If the key is missing,
                // the cast yields null and the binding uses no converter.
                grid.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("is_active", converter: FindResource("TextToBoolConverterFrame") as IValueConverter));
                // A single row 80 high and one star-width column, so the frame fills the grid's
                // width.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var nameLabel = new Label {
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = "PTSans-B",
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalTextAlignment = TextAlignment.Center
                };
                nameLabel.SetBinding(Label.TextProperty, "name");

                var frame = new Frame {
                    Margin = new Thickness(0),
                    BackgroundColor = Color.White,
                    BorderColor = Color.FromRgb(105, 153, 0),
                    CornerRadius = 5f,
                    Content = nameLabel
                };
                // The frame repeats the grid's is_active binding, so both are hidden by the same
                // value.
                frame.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("is_active", converter: FindResource("TextToBoolConverterFrame") as IValueConverter));

                grid.Children.Add(frame, 0, 0);
                return grid;
            });
        }
    }
}
