using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace ValneMex
{
    /// <summary>
    /// Outline colour of a station marker from the station (values[0]), the table's selected item
    /// (values[1]), its Downloaden flag (values[2]) and the rainfall legend (values[3]). A station
    /// that is selected or marked for download is outlined black; any other takes the legend
    /// colour of its rainfall, or gray when the legend gives none.
    /// </summary>
    public class BuiStrokeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            NetatmoStation _station = values[0] as NetatmoStation;

            if (_station == null)
            {
                return Brushes.Gray;
            }
            if (_station.Equals(values[1]) || (values[2] is bool _downloaden && _downloaden))
            {
                return Brushes.Black;
            }

            Brush _kleur = BuiKleurConverter.Kleur(values[3] as Legenda, _station.Neerslag);
            if (_kleur == Brushes.Transparent)
            {
                _kleur = Brushes.Gray;
            }
            return _kleur;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
