/*
 * Binding converter that returns the negation of a bool; a null or non-bool value throws, and
 * ConvertBack is not supported, so use it only in one-way bindings.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
    public class BoolInvertConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
