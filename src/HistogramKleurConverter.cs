/*
 * Chooses the fill brush for one radar cell in a rainfall histogram view, as a WPF multi-binding
 * converter. Convert reads bound values by position: the cell, a colouring mode, two legends, the
 * active tab, a rainfall threshold, a date range, a selected histogram, built-up flags and all
 * reports. These are followed by a run of area events, ended by the string "histogrammen", and
 * then by histograms. The active tab decides which rainfall record and which report count apply to
 * the cell. The mode then maps either that record's rainfall or the count onto the legend's colour
 * bands, and cells with no data come back as faded white.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace ValneMex
{
    /// <summary>
    /// The class has no fields, so each call works only from its bound values and one instance can
    /// serve every cell.
    /// </summary>
    public class HistogramKleurConverter : IMultiValueConverter
    {
        /// <summary>
        /// The binding order must match these positions: 0 cell, 1 mode, 2 rainfall legend, 3 count
        /// legend, 4 tab, 5 threshold, 6 and 7 date range, 8 selected histogram, 9 and 10 built-up
        /// flags, 11 reports, and from 13 the area events and histograms.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The default result is opaque white, returned as is when the mode is 2 or higher, the
            // legend is missing, or no legend threshold is reached. A new brush is made on each
            // call, so lowering its opacity further down affects no other cell.
            SolidColorBrush _kleur = new SolidColorBrush(Colors.White);

            RadarVak _vak = values[0] as RadarVak;
            int _type;
            // A value that does not parse leaves _type at 0, so colouring falls back to rainfall.
            int.TryParse(values[1].ToString(), out _type);

            if (_type < 2)
            {
                // The mode picks its legend: mode 0 reads values[2] and mode 1 reads values[3].
                Legenda _legenda = values[2 + _type] as Legenda;
                if (_legenda != null)
                {
                    int _tabActief;
                    int.TryParse(values[4].ToString(), out _tabActief);

                    double _neerslagFilter;
                    // The threshold is parsed with the invariant culture, so the bound text needs
                    // a dot as decimal separator. Text that does not parse gives a threshold of 0.
                    double.TryParse(values[5].ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out _neerslagFilter);

                    DateTime _filterBegin;
                    // Dates are parsed with the current culture. A failed parse leaves
                    // DateTime.MinValue.
                    DateTime.TryParse(values[6].ToString(), out _filterBegin);

                    DateTime _filterEind;
                    DateTime.TryParse(values[7].ToString(), out _filterEind);

                    // This may be null; tabs 1 and 2 then break early and the cell fades.
                    Histogram _selectie = values[8] as Histogram;

                    bool _bebouwd;
                    bool.TryParse(values[9].ToString(), out _bebouwd);

                    bool _onbebouwd;
                    bool.TryParse(values[10].ToString(), out _onbebouwd);

                    ObservableCollection<Melding> _alleMeldingen = values[11] as ObservableCollection<Melding>;

                    ObservableCollection<HistogramGemeenteGebeurtenis> _gemeenteLijst = new ObservableCollection<HistogramGemeenteGebeurtenis>();

                    // Area events are collected from index 13 until the marker string.
                    // _histogramStart then points just past the marker, where the histograms read
                    // by the overview tab begin.
                    int _histogramStart = 13;
                    for (int i = _histogramStart; i < values.Length; i++)
                    {
                        if (values[i].Equals("histogrammen")) { _histogramStart = i + 1; break; }
                        _gemeenteLijst.Add(values[i] as HistogramGemeenteGebeurtenis);
                    }

                    // Both stay empty unless a tab branch below fills them. A null record or a
                    // count of 0 makes the cell fade.
                    HistogramGebeurtenis _gebeurtenis = null;
                    int _aantalObservaties = 0;

                    // Tabs other than 0, 1 and 2 match nothing, so the cell fades in either mode.
                    switch (_tabActief)
                    {
                        case 2:
                            #region Single Gebeurtenis
                            // Without a selected histogram nothing matches and the cell fades.
                            if (_selectie == null) { break; }
                            // The built-up flags choose which cells can match. Both set takes any
                            // cell, one set takes only built-up or only non-built-up cells, and
                            // neither set finds no record.
                            if (_bebouwd && _onbebouwd)
                            {
                                // A record matches when it belongs to this cell, is visible,
                                // reaches the threshold and overlaps the date range. AddDays(1)
                                // makes the end date inclusive, and the record's Minuten span
                                // counts toward the start: with a begin of 09:30, a record at
                                // 09:00 lasting 60 minutes ends at 10:00 and matches. Of all
                                // matches, the one with the most rainfall is kept.
                                if (_selectie.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Zichtbaar && Parameter.Neerslag >= _neerslagFilter && Parameter.Datum < _filterEind.AddDays(1) && Parameter.Datum.AddMinutes(_selectie.Minuten) > _filterBegin).Count() > 0)
                                {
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
                                // This counts reports for the cell from the record's start to one
                                // day past its end. With Datum 09:00 and Minuten 60, the window
                                // closes at 10:00 the next day.
                                _aantalObservaties = _alleMeldingen.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _gebeurtenis.Datum && Parameter.Datum < _gebeurtenis.Datum.AddMinutes(_selectie.Minuten).AddDays(1)).Count();
                            }
                            break;
                        #endregion
                        #region Gemeente Gebeurtenis
                        case 1:
                            if (_selectie == null) { break; }
                            // This takes the first visible event of the selected histogram for the
                            // cell's municipality that overlaps the date range. When several
                            // overlap, list order decides.
                            HistogramGemeenteGebeurtenis _gemeenteGebeurtenis = _selectie.HistogramGemeenten.Where(Parameter => Parameter.Gemeente.Equals(_vak.Gemeente) && Parameter.Zichtbaar && Parameter.DatumBegin < _filterEind.AddDays(1) && Parameter.DatumEind > _filterBegin).FirstOrDefault();
                            if (_gemeenteGebeurtenis != null)
                            {
                                // Unlike the single-event tab, records here are not tested for
                                // visibility or against the rainfall threshold. Only the cell, the
                                // event window and the built-up flags apply.
                                if (_bebouwd && _onbebouwd)
                                {
                                    // Within an area event the end is exclusive for rainfall
                                    // records, but the report count below runs up to one day
                                    // after DatumEind. The two windows differ as written.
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
                                // The count is taken whenever the area event exists, even if no
                                // rainfall record was found for the cell.
                                _aantalObservaties = _alleMeldingen.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _gemeenteGebeurtenis.DatumBegin && Parameter.Datum < _gemeenteGebeurtenis.DatumEind.AddDays(1)).Count();
                            }
                            break;
                        #endregion
                        #region Overzicht
                        case 0:
                            // The area event comes from the bound list gathered above rather than
                            // from the selected histogram, so this tab works when nothing is
                            // selected.
                            HistogramGemeenteGebeurtenis _overzichtGebeurtenis = _gemeenteLijst.Where(Parameter => Parameter.Gemeente.Equals(_vak.Gemeente) && Parameter.Zichtbaar && Parameter.DatumBegin < _filterEind.AddDays(1) && Parameter.DatumEind > _filterBegin).FirstOrDefault();
                            if (_overzichtGebeurtenis != null)
                            {
                                // The histograms after the marker are walked in order. The walk
                                // stops at the first one that holds a record for this cell in the
                                // event window, so later histograms are not consulted even if they
                                // hold more rainfall.
                                for (int j = _histogramStart; j < values.Length; j++)
                                {
                                    Histogram _overzicht = values[j] as Histogram;
                                    if (_bebouwd && _onbebouwd)
                                    {
                                        if (_overzicht.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _overzichtGebeurtenis.DatumBegin && Parameter.Datum < _overzichtGebeurtenis.DatumEind).Count() > 0)
                                        {
                                            _gebeurtenis = _overzicht.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _overzichtGebeurtenis.DatumBegin && Parameter.Datum < _overzichtGebeurtenis.DatumEind).OrderByDescending(Parameter => Parameter.Neerslag).FirstOrDefault();
                                        }
                                    }
                                    else if (_bebouwd)
                                    {
                                        if (_overzicht.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _overzichtGebeurtenis.DatumBegin && Parameter.Datum < _overzichtGebeurtenis.DatumEind && Parameter.Vak.Bebouwd).Count() > 0)
                                        {
                                            _gebeurtenis = _overzicht.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _overzichtGebeurtenis.DatumBegin && Parameter.Datum < _overzichtGebeurtenis.DatumEind && Parameter.Vak.Bebouwd).OrderByDescending(Parameter => Parameter.Neerslag).FirstOrDefault();
                                        }
                                    }
                                    else if (_onbebouwd)
                                    {
                                        if (_overzicht.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _overzichtGebeurtenis.DatumBegin && Parameter.Datum < _overzichtGebeurtenis.DatumEind && !Parameter.Vak.Bebouwd).Count() > 0)
                                        {
                                            _gebeurtenis = _overzicht.HistogramOverzicht.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _overzichtGebeurtenis.DatumBegin && Parameter.Datum < _overzichtGebeurtenis.DatumEind && !Parameter.Vak.Bebouwd).OrderByDescending(Parameter => Parameter.Neerslag).FirstOrDefault();
                                        }
                                    }

                                    // _gebeurtenis is not reset inside the loop, so the first
                                    // histogram that yields a record ends the search.
                                    if (_gebeurtenis!=null)
                                    {
                                        break;
                                    }
                                }

                                // The count window is the same as in the area tab and does not
                                // depend on which histogram supplied the record.
                                _aantalObservaties = _alleMeldingen.Where(Parameter => Parameter.Vak.Equals(_vak) && Parameter.Datum >= _overzichtGebeurtenis.DatumBegin && Parameter.Datum < _overzichtGebeurtenis.DatumEind.AddDays(1)).Count();
                            }
                            break;
                            #endregion
                    }

                    // This maps the result onto the chosen legend. Mode 1 uses only the count,
                    // even when a rainfall record exists, and mode 0 uses only the record.
                    switch (_type)
                    {
                        case 0:
                            #region Neerslag
                            if (_gebeurtenis != null)
                            {
                                // Each colour whose threshold is met overwrites the previous one,
                                // so the last qualifying entry in Kleuren order wins. With
                                // thresholds 0.1, 1 and 5 and rainfall 3, the brush takes the
                                // colour of 1.
                                foreach (RadarKleur _kleurItem in _legenda.Kleuren)
                                {
                                    if (_gebeurtenis.Neerslag >= _kleurItem.Grenswaarde)
                                    {
                                        _kleur = new SolidColorBrush(_kleurItem.Kleur);
                                    }
                                }
                            }
                            else
                            {
                                // With no record, white at 30% opacity marks the cell as having no
                                // matching data.
                                _kleur.Opacity = 0.3;
                            }
                            break;
                        #endregion
                        #region Aantal
                        case 1:
                            // With zero reports the cell fades. Otherwise the same last-match rule
                            // applies: thresholds 1, 5 and 10 with 7 reports pick the colour of 5.
                            if (_aantalObservaties > 0)
                            {
                                foreach (RadarKleur _kleurItem in _legenda.Kleuren)
                                {
                                    if (_aantalObservaties >= _kleurItem.Grenswaarde)
                                    {
                                        _kleur = new SolidColorBrush(_kleurItem.Kleur);
                                    }
                                }
                            }
                            else
                            {
                                // With zero reports the cell gets the same faded white as a cell
                                // with no rainfall record.
                                _kleur.Opacity = 0.3;
                            }
                            break;
                            #endregion
                    }
                }
            }

            return _kleur;
        }

        /// <summary>
        /// Conversion is one-way only; any binding that tries to write back gets
        /// NotSupportedException.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
