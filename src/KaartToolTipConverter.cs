using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ValneMex
{
    /// <summary>
    /// Tooltip of a map cell, read by position as KaartKleurConverter reads its values: the cell,
    /// the rainfall threshold, the selected histogram and whether the cell's kind is shown. Below
    /// the cell name come the cell's maximum and its count above the threshold in that histogram.
    /// </summary>
    public class KaartToolTipConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            RadarVak _vak = values[0] as RadarVak;
            double _neerslagFilter;
            double.TryParse(values[1].ToString().Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out _neerslagFilter);
            Histogram _selectie = values[2] as Histogram;
            bool _inclusief;
            bool.TryParse(values[3].ToString(), out _inclusief);

            string Plaats = _vak.XY;
            if (!string.IsNullOrWhiteSpace(_vak.Kern))
            {
                Plaats = Plaats + " (" + _vak.Kern + ")";
            }

            StackPanel ToolTip = new StackPanel() { Orientation = Orientation.Vertical };
            ToolTip.Children.Add(new TextBlock() { FontWeight = FontWeights.SemiBold, Text = Plaats });

            if (_selectie != null && _inclusief)
            {
                HistogramGebeurtenis Gebeurtenis = _selectie.HistogramVakken.Where(Parameter => Parameter.Vak.Equals(_vak)).FirstOrDefault();
                if (Gebeurtenis != null)
                {
                    // The same column as the fill: a threshold of 20 mm gives (20 - 5) / 5 = 3.
                    ToolTip.Children.Add(new TextBlock() { Text = "maxima: " + Gebeurtenis.Neerslag.ToString("F", CultureInfo.InvariantCulture) + " mm (" + Gebeurtenis.Datum.ToString("yyyyMMdd HH:mm") + ")" });
                    ToolTip.Children.Add(new TextBlock() { Text = "frequentie: " + Gebeurtenis.Aantal[(int)((_neerslagFilter - 5) / 5d)].ToString() + "x >" + _neerslagFilter.ToString(CultureInfo.InvariantCulture) + " mm in " + _selectie.Code });
                }
            }
            return ToolTip;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
