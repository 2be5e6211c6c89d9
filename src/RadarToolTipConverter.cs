using System;
using System.Globalization;
using System.Windows.Data;

namespace ValneMex
{
    /// <summary>
    /// Tooltip of a radar cell, e.g. "2.50 mm" or "5.00 mm/h": values as for RadarKleurConverter
    /// without the legend.
    /// </summary>
    public class RadarToolTipConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string ToolTip = RadarKleurConverter.Neerslag(values, 3).ToString("F", CultureInfo.InvariantCulture) + " mm";
            if (values[1].ToString().Equals("1"))
            {
                ToolTip = ToolTip + "/h";
            }
            return ToolTip;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
