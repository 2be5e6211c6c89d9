using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace ValneMex
{
    /// <summary>
    /// Colours a shape from a legend (values[0]) and a value (values[1]).
    /// </summary>
    public class BuiKleurConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double _waarde = values[1] is IConvertible ? System.Convert.ToDouble(values[1], CultureInfo.InvariantCulture) : 0;

            return Kleur(values[0] as Legenda, _waarde);
        }

        /// <summary>
        /// The last legend colour whose threshold the value reaches, as the legend reads it: a
        /// threshold of 0 means above 0, any other means at least that much. Transparent when none
        /// is reached.
        /// </summary>
        public static Brush Kleur(Legenda Legenda, double Waarde)
        {
            Brush _kleur = Brushes.Transparent;
            if (Legenda != null && Waarde > 0)
            {
                foreach (RadarKleur _kleurItem in Legenda.Kleuren)
                {
                    if (Waarde >= _kleurItem.Grenswaarde)
                    {
                        _kleur = new SolidColorBrush(_kleurItem.Kleur);
                    }
                }
            }
            return _kleur;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
