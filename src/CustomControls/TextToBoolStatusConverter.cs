/*
 * Two one-way converters that turn a bound value into a bool, each giving true only for null or a
 * blank string and false for any other value. ConvertBack throws in both.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace CalmeTo.CustomControls
{

    /// <summary>
    /// The inverse of TextToBoolConverter: a non-string value gives false, a non-blank string gives
    /// false, and null or blank gives true.
    /// </summary>
    public class TextToBoolConverterTwo : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                if (!(value is string))
                    return false;
            }


            return !string.IsNullOrWhiteSpace((value as string)) ? false : true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    public class TextToBoolStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                if (!(value is string))
                    return false;
            }


            // A non-blank string returns false before the status test. A blank string or null can
            // never equal "2", so it yields true; every case ends up matching
            // TextToBoolConverterTwo.
            return !string.IsNullOrWhiteSpace((value as string)) ? false : value?.ToString() == "2" && value?.ToString() == "0" ? false : true;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
