/*
 * Reads any value as an integer through its string form and returns false for zero, true
 * otherwise. It is one-way.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace ValneMex
{
    public class IndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Int32 _getal = 0;
            // Text that is not an integer, such as "abc", leaves 0 and gives false. Negative
            // numbers give true.
            Int32.TryParse(value.ToString(), out _getal);
            Boolean _waar = true;
            if (_getal.Equals(0))
            {
                _waar = false;
            }
            return _waar;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
