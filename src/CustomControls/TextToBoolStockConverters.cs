using System;
using System.Globalization;
using Xamarin.Forms;

namespace CalmeTo.CustomControls
{
    /// <summary>
    /// True for a product in stock (HasItemInStock) or an active category (is_active): a bool as it
    /// is, text when it reads "true" (any case) or "1".
    /// </summary>
    public class TextToBoolConverterIsStock : IValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool flag)
                return flag;
            return bool.TryParse(value as string, out flag) ? flag : (value as string) == "1";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// The inverse: true for a product out of stock (shows "Out of stock").
    /// </summary>
    public class TextToBoolConverterIsNotStock : TextToBoolConverterIsStock
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)base.Convert(value, targetType, parameter, culture);
        }
    }

    /// <summary>
    /// Shows a category's frame while the category is active.
    /// </summary>
    public class TextToBoolConverterFrame : TextToBoolConverterIsStock
    {
    }

    public class TextToBoolStockConverter : TextToBoolConverterIsStock
    {
    }
}
