using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace ValneMex
{
    /// <summary>
    /// Colours a map cell from the legend: values are the filter (0 amount, 1 frequency), the
    /// legend, the amount and the count. Transparent when no threshold is reached.
    /// </summary>
    public class KleurConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            int _filter;
            int.TryParse(values[0].ToString(), out _filter);
            Legenda _legenda = values[1] as Legenda;
            double _waarde = values[2 + _filter] is IConvertible ? System.Convert.ToDouble(values[2 + _filter], CultureInfo.InvariantCulture) : 0;

            return BuiKleurConverter.Kleur(_legenda, _waarde);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
