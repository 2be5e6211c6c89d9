/*
 * Reorders the rows of the municipality histogram table so that each row without a kern keeps its
 * rank, with the kern rows sharing its GebeurtenisIndex placed directly beneath it. The work runs
 * in three passes over the table's current collection. A first sort ranks all rows by the chosen
 * key. A numbering pass turns that ranking into Index and SubIndex values written onto the row
 * objects. A second sort groups rows by those values and then applies the key again inside each
 * group, using the key and direction that RadarInstellingen in the view model holds at each read.
 */
namespace ValneMex
{
    using MahApps.Metro.Controls;
    using System.Collections.ObjectModel;
    using System.Linq;

    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Takes no arguments and returns nothing; its only effects are the Index and SubIndex
        /// written on each row and, in the sorting modes, a new collection assigned to
        /// HistogramGemeentenTabel.ItemsSource.
        /// </summary>
        private void HistogramGemeentenTabelSorteren()
        {
            // When the table holds no collection, or one of another type, the method does nothing
            // at all. The pattern variable is reassigned below, so the first sort changes only
            // this local, and the table keeps its old collection until the second switch.
            if (HistogramGemeentenTabel.ItemsSource is ObservableCollection<HistogramGemeenteGebeurtenis> ItemsSource)
            {
                // The first pass orders gemeente rows and kern rows together, but only the
                // relative order of the rows without a kern matters, because the numbering loop
                // reads that order to set Index.
                switch (this.ViewModel.RadarInstellingen.GebeurtenissenGemeenteSortering)
                {
                    case 1: // Gebeurtenissen.
                        // Here a true direction means ascending by start date, the reverse of the
                        // table columns below, where true means descending.
                        if (this.ViewModel.RadarInstellingen.GebeurtenissenGemeenteRichting)
                        {
                            ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(ItemsSource.OrderBy(Parameter => Parameter.DatumBegin));
                        }
                        else
                        {
                            ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(ItemsSource.OrderByDescending(Parameter => Parameter.DatumBegin));
                        }
                        break;
                    // Kern mode leaves the order untouched, so Index below follows the table's
                    // current row order, and the second switch also skips reassignment.
                    case 2: // Kern.
                        break;
                    default:
                        // Tabel.
                        if (this.ViewModel.RadarInstellingen.Bebouwd && this.ViewModel.RadarInstellingen.Onbebouwd)
                        {
                            // With both Bebouwd and Onbebouwd set, the N columns are compared from
                            // 90 down to 15, each lower column only breaking ties in the ones
                            // above it.
                            if (this.ViewModel.RadarInstellingen.GebeurtenissenGemeenteRichting)
                            {
                                ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(ItemsSource.OrderByDescending(Parameter => Parameter.N90).ThenByDescending(Parameter => Parameter.N80).ThenByDescending(Parameter => Parameter.N70).ThenByDescending(Parameter => Parameter.N60).ThenByDescending(Parameter => Parameter.N50).ThenByDescending(Parameter => Parameter.N40).ThenByDescending(Parameter => Parameter.N30).ThenByDescending(Parameter => Parameter.N20).ThenByDescending(Parameter => Parameter.N15));
                            }
                            else
                            {
                                ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(ItemsSource.OrderBy(Parameter => Parameter.N90).ThenBy(Parameter => Parameter.N80).ThenBy(Parameter => Parameter.N70).ThenBy(Parameter => Parameter.N60).ThenBy(Parameter => Parameter.N50).ThenBy(Parameter => Parameter.N40).ThenBy(Parameter => Parameter.N30).ThenBy(Parameter => Parameter.N20).ThenBy(Parameter => Parameter.N15));
                            }
                        }
                        else if (this.ViewModel.RadarInstellingen.Bebouwd)
                        {
                            // With only Bebouwd set, the B columns are compared in the same
                            // 90-to-15 order.
                            if (this.ViewModel.RadarInstellingen.GebeurtenissenGemeenteRichting)
                            {
                                ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(ItemsSource.OrderByDescending(Parameter => Parameter.B90).ThenByDescending(Parameter => Parameter.B80).ThenByDescending(Parameter => Parameter.B70).ThenByDescending(Parameter => Parameter.B60).ThenByDescending(Parameter => Parameter.B50).ThenByDescending(Parameter => Parameter.B40).ThenByDescending(Parameter => Parameter.B30).ThenByDescending(Parameter => Parameter.B20).ThenByDescending(Parameter => Parameter.B15));
                            }
                            else
                            {
                                ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(ItemsSource.OrderBy(Parameter => Parameter.B90).ThenBy(Parameter => Parameter.B80).ThenBy(Parameter => Parameter.B70).ThenBy(Parameter => Parameter.B60).ThenBy(Parameter => Parameter.B50).ThenBy(Parameter => Parameter.B40).ThenBy(Parameter => Parameter.B30).ThenBy(Parameter => Parameter.B20).ThenBy(Parameter => Parameter.B15));
                            }
                        }
                        else if (this.ViewModel.RadarInstellingen.Onbebouwd)
                        {
                            // With only Onbebouwd set, the O columns are used; with neither flag
                            // set, no branch runs and the rows stay in their current order.
                            if (this.ViewModel.RadarInstellingen.GebeurtenissenGemeenteRichting)
                            {
                                ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(ItemsSource.OrderByDescending(Parameter => Parameter.O90).ThenByDescending(Parameter => Parameter.O80).ThenByDescending(Parameter => Parameter.O70).ThenByDescending(Parameter => Parameter.O60).ThenByDescending(Parameter => Parameter.O50).ThenByDescending(Parameter => Parameter.O40).ThenByDescending(Parameter => Parameter.O30).ThenByDescending(Parameter => Parameter.O20).ThenByDescending(Parameter => Parameter.O15));
                            }
                            else
                            {
                                ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(ItemsSource.OrderBy(Parameter => Parameter.O90).ThenBy(Parameter => Parameter.O80).ThenBy(Parameter => Parameter.O70).ThenBy(Parameter => Parameter.O60).ThenBy(Parameter => Parameter.O50).ThenBy(Parameter => Parameter.O40).ThenBy(Parameter => Parameter.O30).ThenBy(Parameter => Parameter.O20).ThenBy(Parameter => Parameter.O15));
                            }
                        }
                        break;
                }
                // Index for subsorting kern.
                var Index = 0;
                // Rows with a null, empty or whitespace Kern act as group heads and are numbered
                // 0, 1, 2 and so on, in the order the first pass left them. LINQ ordering is
                // stable, so heads with equal keys keep their previous relative order.
                foreach (var GemeenteGebeurtenis in ItemsSource.Where(Parameter => string.IsNullOrWhiteSpace(Parameter.Kern)))
                {
                    GemeenteGebeurtenis.Index = Index;
                    // SubIndex 0 places the head before its kern rows, which all get 1.
                    GemeenteGebeurtenis.SubIndex = 0;
                    // Every kern row whose GebeurtenisIndex equals the head's gets the head's
                    // Index, which pulls it under that head in the second sort. This rescans the
                    // whole list for every head, so the cost grows with heads times rows. If two
                    // heads share a GebeurtenisIndex, their kern rows end up with the Index of the
                    // later head. Kern rows that match no head keep whatever Index and SubIndex
                    // they held before.
                    foreach (var DorpGebeurtenis in ItemsSource.Where(Parameter => { return !string.IsNullOrWhiteSpace(Parameter.Kern) && Parameter.GebeurtenisIndex.Equals(GemeenteGebeurtenis.GebeurtenisIndex); }))
                    {
                        DorpGebeurtenis.Index = Index;
                        DorpGebeurtenis.SubIndex = 1;
                    }
                    // Example: a descending N sort puts head G2 (N90 9) before head G1 (N90 5). G2
                    // gets Index 0 and G1 gets Index 1, and a kern row sharing G1's
                    // GebeurtenisIndex gets Index 1, SubIndex 1. The final order is G2, G1, then
                    // that kern row.
                    Index++;
                }
                // Sort kern.
                switch (this.ViewModel.RadarInstellingen.GebeurtenissenGemeenteSortering)
                {
                    // The second pass sorts by Index and SubIndex first, so groups keep the head
                    // ranking and each head comes before its kern rows. The original key then
                    // orders the kern rows within one group, with Kern as the last tie-breaker.
                    case 1: // Gebeurtenissen.
                        if (this.ViewModel.RadarInstellingen.GebeurtenissenGemeenteRichting)
                        {
                            // Assigning a new collection replaces the table's items rather than
                            // moving rows within the old collection.
                            this.HistogramGemeentenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(ItemsSource.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.DatumBegin).ThenBy(Parameter => Parameter.Kern));
                        }
                        else
                        {
                            this.HistogramGemeentenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(ItemsSource.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.DatumBegin).ThenBy(Parameter => Parameter.Kern));
                        }
                        break;
                    // In kern mode the table is not reassigned, so only the Index and SubIndex
                    // values on the existing rows change.
                    case 2: // Kern.
                        break;
                    default:
                        // Tabel.
                        if (this.ViewModel.RadarInstellingen.Bebouwd && this.ViewModel.RadarInstellingen.Onbebouwd)
                        {
                            // Same key and direction as the first pass. Inside a group the head
                            // already stands apart by SubIndex, so these column comparisons only
                            // rank kern rows of the same head.
                            if (this.ViewModel.RadarInstellingen.GebeurtenissenGemeenteRichting)
                            {
                                this.HistogramGemeentenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(ItemsSource.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.N90).ThenByDescending(Parameter => Parameter.N80).ThenByDescending(Parameter => Parameter.N70).ThenByDescending(Parameter => Parameter.N60).ThenByDescending(Parameter => Parameter.N50).ThenByDescending(Parameter => Parameter.N40).ThenByDescending(Parameter => Parameter.N30).ThenByDescending(Parameter => Parameter.N20).ThenByDescending(Parameter => Parameter.N15).ThenBy(Parameter => Parameter.Kern));
                            }
                            else
                            {
                                this.HistogramGemeentenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(ItemsSource.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.N90).ThenBy(Parameter => Parameter.N80).ThenBy(Parameter => Parameter.N70).ThenBy(Parameter => Parameter.N60).ThenBy(Parameter => Parameter.N50).ThenBy(Parameter => Parameter.N40).ThenBy(Parameter => Parameter.N30).ThenBy(Parameter => Parameter.N20).ThenBy(Parameter => Parameter.N15).ThenBy(Parameter => Parameter.Kern));
                            }
                        }
                        else if (this.ViewModel.RadarInstellingen.Bebouwd)
                        {
                            if (this.ViewModel.RadarInstellingen.GebeurtenissenGemeenteRichting)
                            {
                                this.HistogramGemeentenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(ItemsSource.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.B90).ThenByDescending(Parameter => Parameter.B80).ThenByDescending(Parameter => Parameter.B70).ThenByDescending(Parameter => Parameter.B60).ThenByDescending(Parameter => Parameter.B50).ThenByDescending(Parameter => Parameter.B40).ThenByDescending(Parameter => Parameter.B30).ThenByDescending(Parameter => Parameter.B20).ThenByDescending(Parameter => Parameter.B15).ThenBy(Parameter => Parameter.Kern));
                            }
                            else
                            {
                                this.HistogramGemeentenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(ItemsSource.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.B90).ThenBy(Parameter => Parameter.B80).ThenBy(Parameter => Parameter.B70).ThenBy(Parameter => Parameter.B60).ThenBy(Parameter => Parameter.B50).ThenBy(Parameter => Parameter.B40).ThenBy(Parameter => Parameter.B30).ThenBy(Parameter => Parameter.B20).ThenBy(Parameter => Parameter.B15).ThenBy(Parameter => Parameter.Kern));
                            }
                        }
                        else if (this.ViewModel.RadarInstellingen.Onbebouwd)
                        {
                            if (this.ViewModel.RadarInstellingen.GebeurtenissenGemeenteRichting)
                            {
                                this.HistogramGemeentenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(ItemsSource.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenByDescending(Parameter => Parameter.O90).ThenByDescending(Parameter => Parameter.O80).ThenByDescending(Parameter => Parameter.O70).ThenByDescending(Parameter => Parameter.O60).ThenByDescending(Parameter => Parameter.O50).ThenByDescending(Parameter => Parameter.O40).ThenByDescending(Parameter => Parameter.O30).ThenByDescending(Parameter => Parameter.O20).ThenByDescending(Parameter => Parameter.O15).ThenBy(Parameter => Parameter.Kern));
                            }
                            else
                            {
                                this.HistogramGemeentenTabel.ItemsSource = new ObservableCollection<HistogramGemeenteGebeurtenis>(ItemsSource.OrderBy(Parameter => Parameter.Index).ThenBy(Parameter => Parameter.SubIndex).ThenBy(Parameter => Parameter.O90).ThenBy(Parameter => Parameter.O80).ThenBy(Parameter => Parameter.O70).ThenBy(Parameter => Parameter.O60).ThenBy(Parameter => Parameter.O50).ThenBy(Parameter => Parameter.O40).ThenBy(Parameter => Parameter.O30).ThenBy(Parameter => Parameter.O20).ThenBy(Parameter => Parameter.O15).ThenBy(Parameter => Parameter.Kern));
                            }
                        }
                        // With neither Bebouwd nor Onbebouwd set, this mode also leaves the
                        // table's collection untouched.
                        break;
                }
            }
        }
    }
} // ValneMex
