using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace ValneMex
{
    /// <summary>
    /// Colours a radar cell from the legend: values are the filter, unit, time step, legend and
    /// then the cell's series (Neerslagen, N10, N15, ...), one per filter index.
    /// </summary>
    public class RadarKleurConverter : IMultiValueConverter
    {
        /// <summary>
        /// Minutes covered by each filter index, as in the radar search map.
        /// </summary>
        private static readonly double[] NeerslagFactor = { 5, 10, 15, 30, 60, 180, 360, 720, 1440 };

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return BuiKleurConverter.Kleur(values[3] as Legenda, Neerslag(values, 4));
        }

        /// <summary>
        /// The value of the filter's series (from index Reeksen on) at the time step. Stored
        /// values are 1/10000 mm; unit 1 turns the amount over the span into mm/h. A cell without
        /// series gives 0.
        /// </summary>
        public static double Neerslag(object[] values, int Reeksen)
        {
            int Filter;
            int.TryParse(values[0].ToString(), out Filter);
            int Eenheid;
            int.TryParse(values[1].ToString(), out Eenheid);
            int Tijdstip;
            int.TryParse(values[2].ToString(), out Tijdstip);

            double Waarde = 0;
            if (values[Reeksen + Filter] is List<double> Reeks)
            {
                Waarde = Reeks[Tijdstip] / 10000;
            }
            if (Eenheid.Equals(1))
            {
                Waarde = Waarde * (60 / NeerslagFactor[Filter]);
            }
            return Waarde;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
