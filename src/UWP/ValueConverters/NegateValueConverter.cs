/*
 * Inverts a bool for XAML bindings in both directions, so true displays as false and edits write
 * the inverse back.
 */
using Windows.UI.Xaml.Data;
using System;
using Windows.UI.Xaml;

namespace CalmeTo.UWP.ValueConverters
{
    class NegateValueConverter : DependencyObject, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Value must be a non-null bool, or the cast throws.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Non-bool values pass through unchanged instead of throwing.
            return value is bool flag ? !flag : value; // Need for two way binding
        }
    }
}
