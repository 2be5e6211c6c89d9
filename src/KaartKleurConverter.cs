/*
 * Picks the fill brush for one radar cell from a multi-binding: values[0] is the cell, values[1]
 * the mode, values[2 + mode] the legend, values[4] the precipitation filter, values[5] the
 * selected Histogram and values[6] an include flag. The cell's value comes from the histogram's
 * first HistogramVakken entry for that cell and is then matched against the legend colours.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Media;
using System.Linq;

namespace ValneMex
{
    public class KaartKleurConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            RadarVak _vak = values[0] as RadarVak;
            int _weergave;
            Int32.TryParse(values[1].ToString().Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out _weergave);
            // Mode 0 takes its legend from values[2], mode 1 from values[3].
            Legenda _legenda = values[2 + _weergave] as Legenda;
            double _neerslagFilter;
            Double.TryParse(values[4].ToString().Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out _neerslagFilter);
            Histogram _selectie = values[5] as Histogram;
            Boolean _inclusief;
            Boolean.TryParse(values[6].ToString(), out _inclusief);

            // Transparent white, alpha 00, is returned when the legend or histogram is missing or
            // when no threshold is reached.
            SolidColorBrush _kleur = (SolidColorBrush)(new BrushConverter().ConvertFrom("#00FFFFFF"));
            // The value stays -1 when the flag is off, when no entry exists, when the amount is
            // below the filter, or for another mode. It then reaches only thresholds of -1 or
            // lower.
            double _neerslagWaarde = -1;

            if (_legenda != null && _selectie != null)
            {
                if (_inclusief)
                {
                    var _gebeurtenis = _selectie.HistogramVakken.Where(Parameter => Parameter.Vak.Equals(_vak)).FirstOrDefault();
                    if (_gebeurtenis != null)
                    {
                        switch (_weergave)
                        {
                            case 0:
                                if (_gebeurtenis.Neerslag >= _neerslagFilter)
                                {
                                    _neerslagWaarde = _gebeurtenis.Neerslag;
                                }
                                break;
                            case 1:
                                // The filter picks the slot: 5 gives 0, 10 gives 1, and 12 gives 1
                                // because 7/5 truncates.
                                _neerslagWaarde = _gebeurtenis.Aantal[(int)((_neerslagFilter - 5) / 5d)];
                                break;
                            default:
                                break;
                        }
                    }
                }

                // Each threshold reached overwrites the brush, so the last matching colour in
                // legend order wins.
                foreach (RadarKleur _kleurItem in _legenda.Kleuren)
                {
                    if (_neerslagWaarde >= _kleurItem.Grenswaarde)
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
