/*
 * Opens a subcategory page when a category item is selected. It also builds the item template that
 * shows each category's name in a bordered frame, hidden when the category is inactive. The
 * template's converter is looked up by key each time a cell is created, first in the page's
 * resources and then in the application's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalmeTo.Models;
using CalmeTo.Services;
using CalmeTo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalmeTo.Views
{
    public partial class CategoryPage : ContentPage
    {
        /// <summary>
        /// Only the first item of the current selection is used, and the previous selection is
        /// ignored. A selection whose first item is not ChildrenData, or an empty one, causes no
        /// navigation.
        /// </summary>
        private async void UpdateSelectionData(IEnumerable<object> previousSelectedContact, IEnumerable<object> currentSelectedContact)
        {
            if (currentSelectedContact.FirstOrDefault() is ChildrenData)

            {
                // The id and name are turned into strings and passed to SubCategoryPage, with name
                // first.
                string id = (currentSelectedContact.FirstOrDefault() as ChildrenData)?.id.ToString();
                string name = (currentSelectedContact.FirstOrDefault() as ChildrenData)?.name.ToString();

                await Navigation.PushAsync(new SubCategoryPage(name, id));
            }
        }

        private DataTemplate CreateCategoryTemplate()
        {
            return new DataTemplate(() =>
            {
                IValueConverter activeConverter = FindConverter("TextToBoolConverterFrame");

                var grid = new Grid
                {
                    Padding = new Thickness(7)
                };
                // The grid and its frame both bind visibility to is_active through the same
                // converter, so an inactive category hides the whole cell content.
                grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("is_active", converter: activeConverter));
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(80) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var frame = new Frame
                {
                    Margin = new Thickness(0),
                    BackgroundColor = Color.White,
                    BorderColor = Color.FromRgb(105, 153, 0),
                    CornerRadius = 5f
                };
                frame.SetBinding(VisualElement.IsVisibleProperty, new Binding("is_active", converter: activeConverter));

                var label = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = "PTSans-B",
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Center
                };
                label.SetBinding(Label.TextProperty, "name");

                frame.Content = label;
                grid.Children.Add(frame, 0, 0);
                return grid;
            });
        }

        private IValueConverter FindConverter(string key)
        {
            // Page resources take priority over application resources with the same key. If the
            // page holds the key but its value is not a converter, the method returns null rather
            // than checking the application.
            if (Resources != null && Resources.TryGetValue(key, out object pageValue))
                return pageValue as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                return appValue as IValueConverter;
            // Returns null when neither dictionary holds the key, so both bindings are created
            // without a converter.
            return null;
        }
    }
}
