using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace ValneMex
{
    /// <summary>
    /// Dash pattern of a station marker from the station (values[0]), the table's selected item
    /// (values[1]) and its Downloaden flag (values[2]): a station marked for download is dashed
    /// unless it is the selected one; every other outline is solid.
    /// </summary>
    public class BuiStrokeArrayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            NetatmoStation _station = values[0] as NetatmoStation;

            if (_station != null && !_station.Equals(values[1]) && values[2] is bool _downloaden && _downloaden)
            {
                return new DoubleCollection() { 1, 1 };
            }
            return new DoubleCollection();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
