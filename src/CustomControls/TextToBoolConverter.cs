/*
 * Turns a bound value into a bool for one-way bindings. A non-null value that is not a string
 * gives true, a string gives true only if it has a non-whitespace character, and null gives false.
 * ConvertBack throws.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace CalmeTo.CustomControls
{
    public class TextToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                if (!(value is string))
                    return true;
            }

            return !string.IsNullOrWhiteSpace((value as string)) ? true : false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
