/*
 * Maps an int to true when it is zero or more and false when it is negative, and maps back true to
 * 1 and false to 0.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace ValneMex
{
    public class IndexBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int _index = (int)value;
            bool _bool = false;
            if (_index >= 0)
            {
                _bool = true;
            }
            return _bool;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The round trip is not exact: 5 gives true, which converts back to 1.
            bool _bool = (bool)value;
            int _index = 0;
            if (_bool)
            {
                _index = 1;
            }
            return _index;
        }
    }
}
