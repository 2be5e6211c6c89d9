/*
 * Builds the tooltip panel for one radar cell from a multi-binding. values[0] is the cell, 1 the
 * display mode, 2 the precipitation filter, 3 and 4 the filter begin and end dates, 5 the selected
 * Histogram, 6 and 7 the built-up and non-built-up flags, and 8 the reports. From index 10 comes a
 * run of municipality events closed by the string "histogrammen", followed by Histograms. Mode 2
 * shows the heaviest matching event of the selected histogram, mode 1 goes through the selected
 * histogram's municipality event, and mode 0 goes through the bound municipality events and writes
 * one line per histogram. The result is always a vertical StackPanel of TextBlocks, left empty
 * when nothing matches.
 */
using System;
using System.Collections.ObjectModel;   //new ObservableCollection
using System.ComponentModel;            //INotifyPropertyChanged
using System.Windows;                   //MessageBox
using System.Windows.Media;             //Path
using System.Windows.Media.Animation;   //DoubleAnimation
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows.Shapes;
using System.Windows.Ink;

namespace ValneMex
{
    public class HistogramTooltipConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cell label is XY, with Kern appended in parentheses when Kern is not blank: XY
            // "A1" with Kern "K" gives "A1 (K)".
            RadarVak _vak = values[0] as RadarVak;
            String _vakTekst = _vak.XY;
            if (!String.IsNullOrWhiteSpace(_vak.Kern))
            {
                _vakTekst = _vakTekst + " (" + _vak.Kern + ")";
            }

            int _weergave;
            // A mode that fails to parse leaves 0, so it falls into mode 0.
            Int32.TryParse(values[1].ToString(), out _weergave);
            double _neerslagFilter;
            // The filter is parsed with the invariant culture, so "2.5" reads as 2.5. On failure
            // it stays 0 and lets every amount pass.
            Double.TryParse(values[2].ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out _neerslagFilter);
            DateTime _filterBegin;
            // The dates are parsed with the current culture. A value that fails to parse leaves
            // DateTime.MinValue.
            DateTime.TryParse(values[3].ToString(), out _filterBegin);
            DateTime _filterEind;
            DateTime.TryParse(values[4].ToString(), out _filterEind);
            Histogram _selectie = values[5] as Histogram;
            Boolean _bebouwd;
            // The flags come from their string form, "True" or "False". Anything else gives false.
            Boolean.TryParse(values[6].ToString(), out _bebouwd);
            Boolean _onbebouwd;
            Boolean.TryParse(values[7].ToString(), out _onbebouwd);
            ObservableCollection<Melding> _meldingen = values[8] as ObservableCollection<Melding>;

            // Holds the municipality events that sit between index 10 and the marker. Mode 0 is
            // the only mode that reads them.
            ObservableCollection<HistogramGemeenteGebeurtenis> _overzichtGemeenten = new ObservableCollection<HistogramGemeenteGebeurtenis>();
            Int32 _histogramStart = 10;
            for (int i = _histogramStart; i < values.Length; i++)
            {
                if (values[i].Equals("histogrammen"))
                {
                    // Without a marker _histogramStart stays 10, and the mode 0 loop then reads
                    // every municipality entry as a Histogram.
                    _histogramStart = i + 1;
                    break;
                }
                // The as cast turns any entry that is not a HistogramGemeenteGebeurtenis into null
                // rather than throwing.
                _overzichtGemeenten.Add(values[i] as HistogramGemeenteGebeurtenis);
            }
            // In mode 0 this is reused for each histogram in turn.
            HistogramGebeurtenis _gebeurtenis = null;
            Int32 _meldingenAantal = 0;
            StackPanel _tooltip = new StackPanel();
            _tooltip.Orientation = Orientation.Vertical;

            // Without a selected histogram the panel stays empty, even in mode 0, which takes its
            // events from the binding.
            if (_selectie != null)
            {
                switch (_weergave)
                {
                    case 2:
                        // Both flags accept every cell, one flag accepts only cells whose
                        // Vak.Bebouwd matches it, and neither flag finds no event and leaves the
                        // tooltip empty.
                        if (_bebouwd && _onbebouwd)
                        {
                            // Datum < filter end + 1 day keeps the whole end day, up to 23:59.
                            // Datum + Minuten > filter begin keeps an event that started earlier
                            // but runs past the begin: with Minuten 60, an entry at 23:30 the
                            // evening before ends at 00:30 and still counts.
                            if (_selectie.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Zichtbaar && Parameter.Neerslag >= _neerslagFilter && Parameter.Datum < _filterEind.AddDays(1) && Parameter.Datum.AddMinutes(_selectie.Minuten) > _filterBegin).Count() > 0)
                            {
                                // The highest Neerslag wins. OrderByDescending is stable, so among
                                // equal amounts the first in collection order is kept.
                                _gebeurtenis = _selectie.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Zichtbaar && Parameter.Neerslag >= _neerslagFilter && Parameter.Datum < _filterEind.AddDays(1) && Parameter.Datum.AddMinutes(_selectie.Minuten) > _filterBegin).OrderByDescending(Parameter => Parameter.Neerslag).FirstOrDefault();
                            }
                        }
                        else if (_bebouwd)
                        {
                            if (_selectie.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Zichtbaar && Parameter.Vak.Bebouwd && Parameter.Neerslag >= _neerslagFilter && Parameter.Datum < _filterEind.AddDays(1) && Parameter.Datum.AddMinutes(_selectie.Minuten) > _filterBegin).Count() > 0)
                            {
                                _gebeurtenis = _selectie.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Zichtbaar && Parameter.Vak.Bebouwd && Parameter.Neerslag >= _neerslagFilter && Parameter.Datum < _filterEind.AddDays(1) && Parameter.Datum.AddMinutes(_selectie.Minuten) > _filterBegin).OrderByDescending(Parameter => Parameter.Neerslag).FirstOrDefault();
                            }
                        }
                        else if (_onbebouwd)
                        {
                            if (_selectie.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Zichtbaar && !Parameter.Vak.Bebouwd && Parameter.Neerslag >= _neerslagFilter && Parameter.Datum < _filterEind.AddDays(1) && Parameter.Datum.AddMinutes(_selectie.Minuten) > _filterBegin).Count() > 0)
                            {
                                _gebeurtenis = _selectie.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Zichtbaar && !Parameter.Vak.Bebouwd && Parameter.Neerslag >= _neerslagFilter && Parameter.Datum < _filterEind.AddDays(1) && Parameter.Datum.AddMinutes(_selectie.Minuten) > _filterBegin).OrderByDescending(Parameter => Parameter.Neerslag).FirstOrDefault();
                            }
                        }
                        if (_gebeurtenis != null)
                        {
                            _tooltip.Children.Add(new TextBlock { Text = _vakTekst, FontWeight = FontWeights.SemiBold });
                            _tooltip.Children.Add(new TextBlock { Text = _gebeurtenis.Datum.ToString("yyyyMMdd HH:mm"), FontWeight = FontWeights.SemiBold });
                            // "F" with the invariant culture prints two decimals with a dot, so
                            // 12.5 becomes "12.50". The T value comes from
                            // Formules.HerhalingstijdBerekenen, given the amount and the
                            // histogram's duration in minutes.
                            _tooltip.Children.Add(new TextBlock { Text = _gebeurtenis.Neerslag.ToString("F", System.Globalization.CultureInfo.InvariantCulture) + " mm in " + _selectie.Code + " (T=" + Formules.HerhalingstijdBerekenen(_gebeurtenis.Neerslag, _selectie.Minuten).ToString() + " jaar)" });

                            // Counts this cell's reports from the event start until one day after
                            // the event ends: with Minuten 60, an event at 14:00 counts reports
                            // before 15:00 the next day.
                            _tooltip.Children.Add(new TextBlock { Text = _meldingen.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _gebeurtenis.Datum && Parameter.Datum < _gebeurtenis.Datum.AddMinutes(_selectie.Minuten).AddDays(1)).Count().ToString() + " twitter melding(en)" });
                        }
                        break;
                    case 1:
                        {
                            // Takes the first visible municipality event for the cell's
                            // municipality that overlaps the filter window. The begin bound is
                            // exclusive here: DatumEind must be later than the filter begin.
                            HistogramGemeenteGebeurtenis _gemeenteGebeurtenis = _selectie.HistogramGemeenten.Where(Parameter => Parameter.Gemeente.Equals(_vak.Gemeente) && Parameter.Zichtbaar && Parameter.DatumBegin < _filterEind.AddDays(1) && Parameter.DatumEind > _filterBegin).FirstOrDefault();
                            if (_gemeenteGebeurtenis != null)
                            {
                                // Reports are counted from DatumBegin until one day after
                                // DatumEind, whether or not a precipitation entry is found below.
                                _meldingenAantal = _meldingen.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _gemeenteGebeurtenis.DatumBegin && Parameter.Datum < _gemeenteGebeurtenis.DatumEind.AddDays(1)).Count();

                                if (_bebouwd && _onbebouwd)
                                {
                                    // Inside the municipality event the search keeps entries in
                                    // [DatumBegin, DatumEind) and applies neither Zichtbaar nor
                                    // the precipitation filter.
                                    if (_selectie.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _gemeenteGebeurtenis.DatumBegin && Parameter.Datum < _gemeenteGebeurtenis.DatumEind).Count() > 0)
                                    {
                                        _gebeurtenis = _selectie.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _gemeenteGebeurtenis.DatumBegin && Parameter.Datum < _gemeenteGebeurtenis.DatumEind).OrderByDescending(Parameter => Parameter.Neerslag).FirstOrDefault();
                                    }
                                }
                                else if (_bebouwd)
                                {
                                    if (_selectie.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _gemeenteGebeurtenis.DatumBegin && Parameter.Datum < _gemeenteGebeurtenis.DatumEind && Parameter.Vak.Bebouwd).Count() > 0)
                                    {
                                        _gebeurtenis = _selectie.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _gemeenteGebeurtenis.DatumBegin && Parameter.Datum < _gemeenteGebeurtenis.DatumEind && Parameter.Vak.Bebouwd).OrderByDescending(Parameter => Parameter.Neerslag).FirstOrDefault();
                                    }
                                }
                                else if (_onbebouwd)
                                {
                                    if (_selectie.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _gemeenteGebeurtenis.DatumBegin && Parameter.Datum < _gemeenteGebeurtenis.DatumEind && !Parameter.Vak.Bebouwd).Count() > 0)
                                    {
                                        _gebeurtenis = _selectie.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _gemeenteGebeurtenis.DatumBegin && Parameter.Datum < _gemeenteGebeurtenis.DatumEind && !Parameter.Vak.Bebouwd).OrderByDescending(Parameter => Parameter.Neerslag).FirstOrDefault();
                                    }
                                }
                            }

                            // The panel shows when there is an event or any report. Once shown,
                            // the report line is always added, and it can read "0 twitter
                            // melding(en)".
                            if (_gebeurtenis != null || _meldingenAantal > 0)
                            {
                                _tooltip.Children.Add(new TextBlock { Text = _vakTekst, FontWeight = FontWeights.SemiBold });
                                if (_gebeurtenis != null)
                                {
                                    _tooltip.Children.Add(new TextBlock { Text = _gebeurtenis.Datum.ToString("yyyyMMdd HH:mm"), FontWeight = FontWeights.SemiBold });
                                    _tooltip.Children.Add(new TextBlock { Text = _gebeurtenis.Neerslag.ToString("F", System.Globalization.CultureInfo.InvariantCulture) + " mm in " + _selectie.Code + " (T=" + Formules.HerhalingstijdBerekenen(_gebeurtenis.Neerslag, _selectie.Minuten).ToString() + " jaar)" });
                                }
                                _tooltip.Children.Add(new TextBlock { Text = _meldingenAantal.ToString() + " twitter melding(en)" });
                            }
                        }
                        break;
                    case 0:
                        {
                            // The same lookup as mode 1, but in the municipality events taken from
                            // the binding instead of the selected histogram.
                            HistogramGemeenteGebeurtenis _overzichtGebeurtenis = _overzichtGemeenten.Where(Parameter => Parameter.Gemeente.Equals(_vak.Gemeente) && Parameter.Zichtbaar && Parameter.DatumBegin < _filterEind.AddDays(1) && Parameter.DatumEind > _filterBegin).FirstOrDefault();
                            if (_overzichtGebeurtenis != null)
                            {
                                _meldingenAantal = _meldingen.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _overzichtGebeurtenis.DatumBegin && Parameter.Datum < _overzichtGebeurtenis.DatumEind.AddDays(1)).Count();

                                // Walks every Histogram after the marker, so each one can add its
                                // own amount line.
                                for (int i = _histogramStart; i < values.Length; i++)
                                {
                                    Histogram _histogram = values[i] as Histogram;
                                    // The reset keeps a hit from an earlier histogram from being
                                    // printed again for this one.
                                    _gebeurtenis = null;
                                    if (_bebouwd && _onbebouwd)
                                    {
                                        if (_histogram.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _overzichtGebeurtenis.DatumBegin && Parameter.Datum < _overzichtGebeurtenis.DatumEind).Count() > 0)
                                        {
                                            _gebeurtenis = _histogram.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _overzichtGebeurtenis.DatumBegin && Parameter.Datum < _overzichtGebeurtenis.DatumEind).OrderByDescending(Parameter => Parameter.Neerslag).FirstOrDefault();
                                        }
                                    }
                                    else if (_bebouwd)
                                    {
                                        if (_histogram.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _overzichtGebeurtenis.DatumBegin && Parameter.Datum < _overzichtGebeurtenis.DatumEind && Parameter.Vak.Bebouwd).Count() > 0)
                                        {
                                            _gebeurtenis = _histogram.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _overzichtGebeurtenis.DatumBegin && Parameter.Datum < _overzichtGebeurtenis.DatumEind && Parameter.Vak.Bebouwd).OrderByDescending(Parameter => Parameter.Neerslag).FirstOrDefault();
                                        }
                                    }
                                    else if (_onbebouwd)
                                    {
                                        if (_histogram.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _overzichtGebeurtenis.DatumBegin && Parameter.Datum < _overzichtGebeurtenis.DatumEind && !Parameter.Vak.Bebouwd).Count() > 0)
                                        {
                                            _gebeurtenis = _histogram.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _overzichtGebeurtenis.DatumBegin && Parameter.Datum < _overzichtGebeurtenis.DatumEind && !Parameter.Vak.Bebouwd).OrderByDescending(Parameter => Parameter.Neerslag).FirstOrDefault();
                                        }
                                    }
                                    if (_gebeurtenis != null || _meldingenAantal > 0)
                                    {
                                        // The header and date are written only once; the date by the
                                        // first histogram with a hit, so the date shown belongs to that
                                        // histogram's event.
                                        if (_tooltip.Children.Count.Equals(0))
                                        {
                                            _tooltip.Children.Add(new TextBlock { Text = _vakTekst, FontWeight = FontWeights.SemiBold });
                                        }
                                        // A count of 1 means only the header exists yet. After any
                                        // later line, no further histogram adds a date.
                                        if (_gebeurtenis != null && _tooltip.Children.Count.Equals(1))
                                        {
                                            _tooltip.Children.Add(new TextBlock { Text = _gebeurtenis.Datum.ToString("yyyyMMdd HH:mm"), FontWeight = FontWeights.SemiBold });
                                        }
                                        if (_gebeurtenis != null)
                                        {
                                            // Each line uses this histogram's own Code and
                                            // Minuten, so amounts for different durations appear
                                            // one under another.
                                            _tooltip.Children.Add(new TextBlock { Text = _gebeurtenis.Neerslag.ToString("F", System.Globalization.CultureInfo.InvariantCulture) + " mm in " + _histogram.Code + " (T=" + Formules.HerhalingstijdBerekenen(_gebeurtenis.Neerslag, _histogram.Minuten).ToString() + " jaar)" });
                                        }
                                    }
                                }
                                // Unlike mode 1, the report line appears only for a nonzero count,
                                // and it comes after all histogram lines.
                                if (_meldingenAantal > 0)
                                {
                                    _tooltip.Children.Add(new TextBlock { Text = _meldingenAantal.ToString() + " twitter melding(en)" });
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            return _tooltip;
        }

        /// <summary>
        /// The converter is one-way. Writing back is not supported.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
