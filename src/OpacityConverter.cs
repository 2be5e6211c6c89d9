using System;
using System.Globalization;
using System.Windows.Data;

namespace ValneMex
{
    /// <summary>
    /// Picks the opacity of the active legend: values are the filter (0 amount, 1 frequency) and
    /// the opacities of the amount and frequency legends.
    /// </summary>
    public class OpacityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            int _filter;
            int.TryParse(values[0].ToString(), out _filter);

            return System.Convert.ToDouble(values[1 + _filter]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
