using System;
using System.Globalization;
using System.Windows.Data;

namespace ValneMex
{
    /// <summary>
    /// Opacity of a station marker from the legend opacity (values[0]) and the station's
    /// Betrouwbaar flag (values[1]): an unreliable station is drawn at half the legend opacity.
    /// </summary>
    public class BuiOpacityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double _opacity;
            double.TryParse(values[0].ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out _opacity);

            if (values[1] is bool _betrouwbaar && !_betrouwbaar)
            {
                _opacity = _opacity / 2;
            }
            return _opacity;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
