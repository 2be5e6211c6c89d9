/*
 * Reorders the rows of the municipality event overview grid and its factors grid by the sort key
 * and direction in ViewModel.RadarInstellingen. A first pass sorts the overview grid's current
 * rows by the chosen measure to rank the event rows, which are the rows with a blank Kern. That
 * rank is written into each row's Index and SubIndex, so area rows (non-blank Kern) take the Index
 * of the event row with the same GebeurtenisIndex. A second pass sorts by Index, SubIndex, the
 * same measure and Kern, and its result becomes the ItemsSource of both grids.
 */
using Microsoft.Maps.MapControl.WPF;
using Microsoft.Win32;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Shapes;
using Color = System.Drawing.Color;
using Cursors = System.Windows.Input.Cursors;
using Directory = System.IO.Directory;
using File = System.IO.File;
using Path = System.IO.Path;
using ProgressBar = System.Windows.Controls.ProgressBar;

namespace ValneMex
{
    public partial class MainWindow
    {
        #region Plaatselijk

        /// <summary>
        /// Takes no arguments and returns nothing. It reads the current rows, the sort key
        /// GebeurtenissenOverzichtSortering and the direction flag GebeurtenissenOverzichtRichting.
        /// Its effects are new Index and SubIndex values on the row objects themselves and, for
        /// most keys, a new ItemsSource on both grids. Every ordering is built with LINQ
        /// OrderBy/ThenBy, which is stable, so rows that are equal on all keys keep their incoming
        /// relative order.
        /// </summary>
        private void HistogramGemeentenOverzichtTabelSorteren()
        {
            // The pattern binds Tabel only when ItemsSource is an ObservableCollection of
            // HistogramGemeenteGebeurtenis. When ItemsSource is null or of another type, the
            // method does nothing: no row and neither grid is touched. Later, Tabel is reassigned
            // to new sorted collections, but the grid keeps holding the old collection until the
            // second switch assigns.
            if (HistogramGemeentenOverzichtTabel.ItemsSource is ObservableCollection<HistogramGemeenteGebeurtenis> Tabel)
            {
                // The first pass decides only the order of the event rows, because the Index loop
                // below turns that order into group ranks. The order it gives to area rows is
                // discarded, since the second pass reorders them inside each group. Its result
                // stays in the local Tabel and is not shown in either grid.
                switch (ViewModel.RadarInstellingen.GebeurtenissenOverzichtSortering)
                {
                    // Date keys use the opposite convention to the other keys in this switch. A
                    // direction flag of true sorts DatumBegin ascending, oldest first, while for
                    // the measures below true means descending, largest first. The second switch
                    // mirrors this, so a change to one switch must be matched in the other.
                    case 1:
                    case 30:
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.DatumBegin));
                        else
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderByDescending(Parameter => Parameter.DatumBegin));
                        break;
                    // Keys 3, 5 and 31 all sort by MaxHerhalingstijd, and true puts the largest
                    // value first. The same three labels share one branch in the second switch
                    // too, and the two groupings must stay alike.
                    case 3:
                    case 5:
                    case 31:
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderByDescending(Parameter => Parameter.MaxHerhalingstijd));
                        else
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.MaxHerhalingstijd));
                        break;
                    // Keys 4, 7 and 32 sort by MaxOppervlak. For instance, with event rows of
                    // MaxOppervlak 5 and 9 and direction true, the row with 9 comes first and so
                    // receives Index 0 in the loop below.
                    case 4:
                    case 7:
                    case 32:
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderByDescending(Parameter => Parameter.MaxOppervlak));
                        else
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.MaxOppervlak));
                        break;
                    // Key 6 sorts by the Twitter value, largest first when the direction flag is
                    // true.
                    case 6:
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderByDescending(Parameter => Parameter.Twitter));
                        else
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Twitter));
                        break;
                    // Keys 33, 34 and 35 sort by OppervlakKort, OppervlakMidden and OppervlakLang
                    // respectively, each descending when the direction flag is true.
                    case 33:
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderByDescending(Parameter => Parameter.OppervlakKort));
                        else
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.OppervlakKort));
                        break;
                    case 34:
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderByDescending(Parameter => Parameter.OppervlakMidden));
                        else
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.OppervlakMidden));
                        break;
                    case 35:
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderByDescending(Parameter => Parameter.OppervlakLang));
                        else
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.OppervlakLang));
                        break;
                    // Keys 36, 37 and 38 sort by HerhalingstijdKort, HerhalingstijdMidden and
                    // HerhalingstijdLang respectively, with the same direction rule as the other
                    // measures.
                    case 36:
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderByDescending(Parameter => Parameter.HerhalingstijdKort));
                        else
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.HerhalingstijdKort));
                        break;
                    case 37:
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderByDescending(Parameter => Parameter.HerhalingstijdMidden));
                        else
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.HerhalingstijdMidden));
                        break;
                    case 38:
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderByDescending(Parameter => Parameter.HerhalingstijdLang));
                        else
                            Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.HerhalingstijdLang));
                        break;
                    // Key 2 keeps the rows in the order they already have. The Index loop still
                    // runs on that order, but the second switch assigns nothing for this key. The
                    // grids therefore keep their current collections while the rows' Index and
                    // SubIndex are rewritten.
                    case 2:
                        break;
                    // Any key not listed sorts by seven class counts, class 7 first and class 1
                    // last. Rows are compared on their highest class, and lower classes only break
                    // ties. Example with direction true: a row with 0 in class 7 and 3 in class 6
                    // ranks above one with 0 and 2, whatever their lower classes hold.
                    default:
                        // When both Bebouwd and Onbebouwd are set, the NG counts are used. Bebouwd
                        // alone selects BG and Onbebouwd alone selects OG. The checks run in this
                        // order, so the combined case must stay first or the Bebouwd branch would
                        // catch it.
                        if (ViewModel.RadarInstellingen.Bebouwd.Equals(true) && ViewModel.RadarInstellingen.Onbebouwd.Equals(true))
                        {
                            // Descending on all seven counts puts the row with the most class 7
                            // entries first. Rows equal on all seven counts keep their incoming
                            // order.
                            if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                                Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderByDescending(Parameter => Parameter.NG7).ThenByDescending(Parameter => Parameter.NG6).ThenByDescending(Parameter => Parameter.NG5).ThenByDescending(Parameter => Parameter.NG4).ThenByDescending(Parameter => Parameter.NG3).ThenByDescending(Parameter => Parameter.NG2).ThenByDescending(Parameter => Parameter.NG1));
                            else
                                Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.NG7).ThenBy(Parameter => Parameter.NG6).ThenBy(Parameter => Parameter.NG5).ThenBy(Parameter => Parameter.NG4).ThenBy(Parameter => Parameter.NG3).ThenBy(Parameter => Parameter.NG2).ThenBy(Parameter => Parameter.NG1));
                        }
                        else if (ViewModel.RadarInstellingen.Bebouwd.Equals(true))
                        {
                            // Only Bebouwd is set here, so the BG counts rank the rows.
                            if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                                Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderByDescending(Parameter => Parameter.BG7).ThenByDescending(Parameter => Parameter.BG6).ThenByDescending(Parameter => Parameter.BG5).ThenByDescending(Parameter => Parameter.BG4).ThenByDescending(Parameter => Parameter.BG3).ThenByDescending(Parameter => Parameter.BG2).ThenByDescending(Parameter => Parameter.BG1));
                            else
                                Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.BG7).ThenBy(Parameter => Parameter.BG6).ThenBy(Parameter => Parameter.BG5).ThenBy(Parameter => Parameter.BG4).ThenBy(Parameter => Parameter.BG3).ThenBy(Parameter => Parameter.BG2).ThenBy(Parameter => Parameter.BG1));
                        }
                        else if (ViewModel.RadarInstellingen.Onbebouwd.Equals(true))
                        {
                            // Only Onbebouwd is set here, so the OG counts rank the rows.
                            if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                                Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderByDescending(Parameter => Parameter.OG7).ThenByDescending(Parameter => Parameter.OG6).ThenByDescending(Parameter => Parameter.OG5).ThenByDescending(Parameter => Parameter.OG4).ThenByDescending(Parameter => Parameter.OG3).ThenByDescending(Parameter => Parameter.OG2).ThenByDescending(Parameter => Parameter.OG1));
                            else
                                Tabel = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.OG7).ThenBy(Parameter => Parameter.OG6).ThenBy(Parameter => Parameter.OG5).ThenBy(Parameter => Parameter.OG4).ThenBy(Parameter => Parameter.OG3).ThenBy(Parameter => Parameter.OG2).ThenBy(Parameter => Parameter.OG1));
                        }
                        // If neither flag is set, no branch runs and Tabel keeps its incoming
                        // order, which the Index loop then uses as the ranking.
                        break;
                }

                // Sorteren naar indeling
                int TargetIndex = 0;
                // Rows with a null, empty or whitespace Kern are the event rows. They are visited
                // in the order the first pass produced, so each one's position among the event
                // rows becomes its Index. Area rows are not counted, so Index values run 0, 1, 2
                // and so on across event rows without gaps.
                foreach (HistogramGemeenteGebeurtenis OverzichtGebeurtenis in Tabel.Where(Parameter => string.IsNullOrWhiteSpace(Parameter.Kern)))
                {
                    // Example: if the first pass yields event B and then event A, B gets Index 0
                    // and A gets Index 1, both with SubIndex 0.
                    OverzichtGebeurtenis.Index = TargetIndex;
                    // SubIndex is reset to 0 for every event row, so a value left from an earlier
                    // call cannot move it below its own area rows.
                    OverzichtGebeurtenis.SubIndex = 0;

                    // For each event row, the whole of Tabel is scanned again for area rows with
                    // the same GebeurtenisIndex, so the work grows with the number of event rows
                    // times the number of rows. An area row whose GebeurtenisIndex matches no
                    // event row is not touched and keeps its previous Index and SubIndex. If two
                    // event rows share a GebeurtenisIndex, the later one's Index overwrites the
                    // earlier one's on those area rows.
                    foreach (HistogramGemeenteGebeurtenis SubOverzichtGebeurtenis in Tabel.Where(Parameter => !string.IsNullOrWhiteSpace(Parameter.Kern) && Parameter.GebeurtenisIndex.Equals(OverzichtGebeurtenis.GebeurtenisIndex)))
                    {
                        // Area rows take the Index of their event row, which is what keeps them
                        // next to it after the second sort.
                        SubOverzichtGebeurtenis.Index = TargetIndex;
                        // SubIndex 1 places area rows after their event row, which has SubIndex 0,
                        // once the second pass sorts by Index and then SubIndex.
                        SubOverzichtGebeurtenis.SubIndex = 1;
                    }

                    // TargetIndex advances once per event row, so all area rows of one event share
                    // that event's Index.
                    TargetIndex++;
                }

                // The second pass builds the order that is shown. Index keeps the event ranking
                // from above, and SubIndex puts each event row over its area rows. The same
                // measure and direction then order the area rows inside a group, and Kern breaks
                // remaining ties with the default string ordering. Each key here must select the
                // same measure as in the first switch, or groups would be ranked by one measure
                // and filled by another.
                switch (ViewModel.RadarInstellingen.GebeurtenissenOverzichtSortering)
                {
                    // No new collection is assigned for key 2, so both grids keep their existing
                    // ItemsSource even though Index and SubIndex were rewritten above.
                    case 2:
                        break;
                    case 1:
                    case 30:
                        // Direction true gives ascending DatumBegin within each group, the same
                        // inverted rule the first pass applies to date keys.
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                        {
                            // The overview grid and the factors grid each get a collection of
                            // their own, built by the same query from Tabel. They show the same
                            // row objects in the same order, but adding or removing rows in one
                            // collection does not affect the other.
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.DatumBegin).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.DatumBegin).ThenBy(Parameter => Parameter.Kern));
                        }
                        else
                        {
                            // With direction false, the area rows in each group are listed newest
                            // DatumBegin first.
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.DatumBegin).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.DatumBegin).ThenBy(Parameter => Parameter.Kern));
                        }
                        break;
                    case 3:
                    case 5:
                    case 31:
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                        {
                            // Within an event group, area rows with the highest MaxHerhalingstijd
                            // come first, and Kern orders those with equal values.
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.MaxHerhalingstijd).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.MaxHerhalingstijd).ThenBy(Parameter => Parameter.Kern));
                        }
                        else
                        {
                            // With direction false, area rows are listed from the lowest
                            // MaxHerhalingstijd up.
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.MaxHerhalingstijd).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.MaxHerhalingstijd).ThenBy(Parameter => Parameter.Kern));
                        }
                        break;
                    case 4:
                    case 7:
                    case 32:
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                        {
                            // Worked case for key 4 with direction true: event A has MaxOppervlak
                            // 5 and event B has 9, and area rows A1 (2) and A2 (4) belong to A.
                            // The first pass ranks B before A, so B gets Index 0 while A, A1 and
                            // A2 get Index 1. Sorting by Index, SubIndex, then MaxOppervlak
                            // descending yields B, A, A2, A1.
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.MaxOppervlak).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.MaxOppervlak).ThenBy(Parameter => Parameter.Kern));
                        }
                        else
                        {
                            // With the same rows and direction false, the first pass sees A before
                            // B, so A gets Index 0 and B gets Index 1. The shown order becomes A,
                            // A1, A2, B.
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.MaxOppervlak).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.MaxOppervlak).ThenBy(Parameter => Parameter.Kern));
                        }
                        break;
                    case 6:
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                        {
                            // Key 6 orders area rows within a group by Twitter, largest first for
                            // direction true.
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.Twitter).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.Twitter).ThenBy(Parameter => Parameter.Kern));
                        }
                        else
                        {
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.Twitter).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.Twitter).ThenBy(Parameter => Parameter.Kern));
                        }
                        break;
                    case 33:
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                        {
                            // Keys 33 to 38 follow the same four-key pattern, each with its own
                            // measure as the third key and Kern last.
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.OppervlakKort).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.OppervlakKort).ThenBy(Parameter => Parameter.Kern));
                        }
                        else
                        {
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.OppervlakKort).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.OppervlakKort).ThenBy(Parameter => Parameter.Kern));
                        }
                        break;
                    case 34:
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                        {
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.OppervlakMidden).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.OppervlakMidden).ThenBy(Parameter => Parameter.Kern));
                        }
                        else
                        {
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.OppervlakMidden).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.OppervlakMidden).ThenBy(Parameter => Parameter.Kern));
                        }
                        break;
                    case 35:
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                        {
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.OppervlakLang).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.OppervlakLang).ThenBy(Parameter => Parameter.Kern));
                        }
                        else
                        {
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.OppervlakLang).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.OppervlakLang).ThenBy(Parameter => Parameter.Kern));
                        }
                        break;
                    case 36:
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                        {
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.HerhalingstijdKort).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.HerhalingstijdKort).ThenBy(Parameter => Parameter.Kern));
                        }
                        else
                        {
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.HerhalingstijdKort).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.HerhalingstijdKort).ThenBy(Parameter => Parameter.Kern));
                        }
                        break;
                    case 37:
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                        {
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.HerhalingstijdMidden).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.HerhalingstijdMidden).ThenBy(Parameter => Parameter.Kern));
                        }
                        else
                        {
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.HerhalingstijdMidden).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.HerhalingstijdMidden).ThenBy(Parameter => Parameter.Kern));
                        }
                        break;
                    case 38:
                        if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                        {
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.HerhalingstijdLang).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.HerhalingstijdLang).ThenBy(Parameter => Parameter.Kern));
                        }
                        else
                        {
                            HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.HerhalingstijdLang).ThenBy(Parameter => Parameter.Kern));
                            HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.HerhalingstijdLang).ThenBy(Parameter => Parameter.Kern));
                        }
                        break;
                    // The default ordering sorts by Index, SubIndex and then the class counts from
                    // class 7 down, with Kern last, using the same land-use flag selection as the
                    // first pass. If neither Bebouwd nor Onbebouwd is set, no ItemsSource is assigned
                    // and both grids stay as they were.
                    default:
                        // With both flags set, rows inside a group are compared on the NG counts
                        // from class 7 down. Rows tied on all seven counts fall back to Kern.
                        if (ViewModel.RadarInstellingen.Bebouwd.Equals(true) && ViewModel.RadarInstellingen.Onbebouwd.Equals(true))
                        {
                            if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                            {
                                // Index and SubIndex come first, so the event groups keep the
                                // rank from the first pass with each event above its area rows.
                                HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.NG7).ThenByDescending(Parameter => Parameter.NG6).ThenByDescending(Parameter => Parameter.NG5).ThenByDescending(Parameter => Parameter.NG4).ThenByDescending(Parameter => Parameter.NG3).ThenByDescending(Parameter => Parameter.NG2).ThenByDescending(Parameter => Parameter.NG1).ThenBy(Parameter => Parameter.Kern));
                                HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.NG7).ThenByDescending(Parameter => Parameter.NG6).ThenByDescending(Parameter => Parameter.NG5).ThenByDescending(Parameter => Parameter.NG4).ThenByDescending(Parameter => Parameter.NG3).ThenByDescending(Parameter => Parameter.NG2).ThenByDescending(Parameter => Parameter.NG1).ThenBy(Parameter => Parameter.Kern));
                            }
                            else
                            {
                                // Ascending direction lists the area rows with the fewest class 7
                                // entries first inside each group, then compares class 6 and so
                                // on.
                                HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.NG7).ThenBy(Parameter => Parameter.NG6).ThenBy(Parameter => Parameter.NG5).ThenBy(Parameter => Parameter.NG4).ThenBy(Parameter => Parameter.NG3).ThenBy(Parameter => Parameter.NG2).ThenBy(Parameter => Parameter.NG1).ThenBy(Parameter => Parameter.Kern));
                                HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.NG7).ThenBy(Parameter => Parameter.NG6).ThenBy(Parameter => Parameter.NG5).ThenBy(Parameter => Parameter.NG4).ThenBy(Parameter => Parameter.NG3).ThenBy(Parameter => Parameter.NG2).ThenBy(Parameter => Parameter.NG1).ThenBy(Parameter => Parameter.Kern));
                            }
                        }
                        else if (ViewModel.RadarInstellingen.Bebouwd.Equals(true))
                        {
                            // With Bebouwd alone, the BG counts order the rows within groups,
                            // matching the BG ranking of the first pass.
                            if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                            {
                                HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.BG7).ThenByDescending(Parameter => Parameter.BG6).ThenByDescending(Parameter => Parameter.BG5).ThenByDescending(Parameter => Parameter.BG4).ThenByDescending(Parameter => Parameter.BG3).ThenByDescending(Parameter => Parameter.BG2).ThenByDescending(Parameter => Parameter.BG1).ThenBy(Parameter => Parameter.Kern));
                                HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.BG7).ThenByDescending(Parameter => Parameter.BG6).ThenByDescending(Parameter => Parameter.BG5).ThenByDescending(Parameter => Parameter.BG4).ThenByDescending(Parameter => Parameter.BG3).ThenByDescending(Parameter => Parameter.BG2).ThenByDescending(Parameter => Parameter.BG1).ThenBy(Parameter => Parameter.Kern));
                            }
                            else
                            {
                                // With direction false, BG counts ascend, so the area rows with
                                // the fewest high-class entries come first inside each group.
                                HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.BG7).ThenBy(Parameter => Parameter.BG6).ThenBy(Parameter => Parameter.BG5).ThenBy(Parameter => Parameter.BG4).ThenBy(Parameter => Parameter.BG3).ThenBy(Parameter => Parameter.BG2).ThenBy(Parameter => Parameter.BG1).ThenBy(Parameter => Parameter.Kern));
                                HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.BG7).ThenBy(Parameter => Parameter.BG6).ThenBy(Parameter => Parameter.BG5).ThenBy(Parameter => Parameter.BG4).ThenBy(Parameter => Parameter.BG3).ThenBy(Parameter => Parameter.BG2).ThenBy(Parameter => Parameter.BG1).ThenBy(Parameter => Parameter.Kern));
                            }
                        }
                        else if (ViewModel.RadarInstellingen.Onbebouwd.Equals(true))
                        {
                            // With Onbebouwd alone, the OG counts are used, matching the OG
                            // ranking of the first pass.
                            if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting.Equals(true))
                            {
                                HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.OG7).ThenByDescending(Parameter => Parameter.OG6).ThenByDescending(Parameter => Parameter.OG5).ThenByDescending(Parameter => Parameter.OG4).ThenByDescending(Parameter => Parameter.OG3).ThenByDescending(Parameter => Parameter.OG2).ThenByDescending(Parameter => Parameter.OG1).ThenBy(Parameter => Parameter.Kern));
                                HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.OG7).ThenByDescending(Parameter => Parameter.OG6).ThenByDescending(Parameter => Parameter.OG5).ThenByDescending(Parameter => Parameter.OG4).ThenByDescending(Parameter => Parameter.OG3).ThenByDescending(Parameter => Parameter.OG2).ThenByDescending(Parameter => Parameter.OG1).ThenBy(Parameter => Parameter.Kern));
                            }
                            else
                            {
                                HistogramGemeentenOverzichtTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.OG7).ThenBy(Parameter => Parameter.OG6).ThenBy(Parameter => Parameter.OG5).ThenBy(Parameter => Parameter.OG4).ThenBy(Parameter => Parameter.OG3).ThenBy(Parameter => Parameter.OG2).ThenBy(Parameter => Parameter.OG1).ThenBy(Parameter => Parameter.Kern));
                                HistogramGemeentenFactorenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(Tabel.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.OG7).ThenBy(Parameter => Parameter.OG6).ThenBy(Parameter => Parameter.OG5).ThenBy(Parameter => Parameter.OG4).ThenBy(Parameter => Parameter.OG3).ThenBy(Parameter => Parameter.OG2).ThenBy(Parameter => Parameter.OG1).ThenBy(Parameter => Parameter.Kern));
                            }
                        }
                        break;
                }
            }
        }

        #endregion
    }
}
