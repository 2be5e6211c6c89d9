/*
 * Handles column-header clicks on paired DataGrids by recording a sort column and direction in
 * ViewModel.RadarInstellingen, then re-sorting from that stored state. Each pair shares one sort
 * index: columns of the first grid keep their own index, and columns of the second grid are offset
 * by the first grid's column count, so one number names a column in either grid. Clicking the
 * stored column again flips the direction, and any other column becomes the new key with direction
 * reset to true. LandGemeentenTabelSorteren orders the rows and gives both land grids copies in
 * the same order so their rows stay aligned.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace ValneMex {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow {
        /// <summary>
        /// Sorting handler for the overview histogram grid; its column index is stored unchanged,
        /// and the re-sort runs through the parameterless HistogramGemeentenOverzichtTabelSorteren.
        /// </summary>
        private void HistogramGemeentenOverzichtTabelSorteren(object sender, DataGridSortingEventArgs e) {
            DataGridColumn Kolom = e.Column;

            // A repeat click on the stored column only toggles the direction, so successive clicks
            // on one header alternate between the two orders.
            if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtSortering.Equals((sender as DataGrid).Columns.IndexOf(Kolom))) {
                ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting = !ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting;
            } else {
                ViewModel.RadarInstellingen.GebeurtenissenOverzichtSortering = (sender as DataGrid).Columns.IndexOf(Kolom);
                // A newly chosen column always starts with direction true.
                ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting = true;
            }

            HistogramGemeentenOverzichtTabelSorteren();
            // Marking the event handled stops the DataGrid from applying its own sort on top of
            // the order set by the re-sort.
            e.Handled = true;
        }

        private void HistogramGemeentenFactorenTabelSorteren(object sender, DataGridSortingEventArgs e) {
            DataGridColumn Kolom = e.Column;

            // The overview grid's column count is added so factor columns share one index space
            // with the overview columns; with, say, 5 overview columns, factor column 2 is stored
            // as 7.
            if (ViewModel.RadarInstellingen.GebeurtenissenOverzichtSortering.Equals((sender as DataGrid).Columns.IndexOf(Kolom) + HistogramGemeentenOverzichtTabel.Columns.Count)) {
                ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting = !ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting;
            } else {
                ViewModel.RadarInstellingen.GebeurtenissenOverzichtSortering = (sender as DataGrid).Columns.IndexOf(Kolom) + HistogramGemeentenOverzichtTabel.Columns.Count;
                ViewModel.RadarInstellingen.GebeurtenissenOverzichtRichting = true;
            }

            // Factor clicks re-sort through the same overview routine, because both grids share
            // one stored index and direction.
            HistogramGemeentenOverzichtTabelSorteren();
            e.Handled = true;
        }

        /// <summary>
        /// Rebuilds the land grids in the order given by LandSortering and LandRichting, and does
        /// nothing when LandGemeentenTabel's ItemsSource is not an
        /// ObservableCollection&lt;Gemeente&gt;.
        /// </summary>
        public void LandGemeentenTabelSorteren() {
            ObservableCollection<Gemeente> Sorteren = LandGemeentenTabel.ItemsSource as ObservableCollection<Gemeente>;

            if (Sorteren != null) {
                // Paired cases (1 and 5, 2 and 6, 3 and 7) map two stored indexes to one key, so a
                // column from either grid can sort by the same field; any index not listed,
                // including 0 and 4, falls to the default branch.
                switch (ViewModel.RadarInstellingen.LandSortering) {
                    case 1:
                    case 5:
                        // Direction true gives ascending order for the text column but descending
                        // order for every numeric column below, so the first click lists names A
                        // to Z and puts the largest values first.
                        if (ViewModel.RadarInstellingen.LandRichting) {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderBy(Parameter => Parameter.Omschrijving));
                        } else {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderByDescending(Parameter => Parameter.Omschrijving));
                        }
                        break;
                    case 2:
                    case 6:
                        if (ViewModel.RadarInstellingen.LandRichting) {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderByDescending(Parameter => Parameter.MaxHerhalingstijd));
                        } else {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderBy(Parameter => Parameter.MaxHerhalingstijd));
                        }
                        break;
                    case 3:
                    case 7:
                        if (ViewModel.RadarInstellingen.LandRichting) {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderByDescending(Parameter => Parameter.MaxOppervlak));
                        } else {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderBy(Parameter => Parameter.MaxOppervlak));
                        }
                        break;
                    case 8:
                        if (ViewModel.RadarInstellingen.LandRichting) {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderByDescending(Parameter => Parameter.OppervlakKort));
                        } else {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderBy(Parameter => Parameter.OppervlakKort));
                        }
                        break;
                    case 9:
                        if (ViewModel.RadarInstellingen.LandRichting) {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderByDescending(Parameter => Parameter.OppervlakMidden));
                        } else {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderBy(Parameter => Parameter.OppervlakMidden));
                        }
                        break;
                    case 10:
                        if (ViewModel.RadarInstellingen.LandRichting) {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderByDescending(Parameter => Parameter.OppervlakLang));
                        } else {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderBy(Parameter => Parameter.OppervlakLang));
                        }
                        break;
                    case 11:
                        if (ViewModel.RadarInstellingen.LandRichting) {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderByDescending(Parameter => Parameter.HerhalingstijdKort));
                        } else {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderBy(Parameter => Parameter.HerhalingstijdKort));
                        }
                        break;
                    case 12:
                        if (ViewModel.RadarInstellingen.LandRichting) {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderByDescending(Parameter => Parameter.HerhalingstijdMidden));
                        } else {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderBy(Parameter => Parameter.HerhalingstijdMidden));
                        }
                        break;
                    case 13:
                        if (ViewModel.RadarInstellingen.LandRichting) {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderByDescending(Parameter => Parameter.HerhalingstijdLang));
                        } else {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderBy(Parameter => Parameter.HerhalingstijdLang));
                        }
                        break;
                    // Unlisted indexes sort by MaxHerhalingstijd, the same key as cases 2 and 6,
                    // so any stored index still yields a defined order.
                    default:
                        if (ViewModel.RadarInstellingen.LandRichting) {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderByDescending(Parameter => Parameter.MaxHerhalingstijd));

                        } else {
                            Sorteren = new ObservableCollection<Gemeente>(Sorteren.OrderBy(Parameter => Parameter.MaxHerhalingstijd));

                        }
                        break;
                }

                // Each grid gets its own new collection built from the same sorted sequence, so
                // rows line up by position while the two grids do not share one collection
                // instance.
                LandGemeentenTabel.ItemsSource = new ObservableCollection<Gemeente>(Sorteren);
                LandFactorenTabel.ItemsSource = new ObservableCollection<Gemeente>(Sorteren);
            }
        }

        /// <summary>
        /// Handler for the land municipality grid, with the same toggle rule as the histogram
        /// handlers but kept in LandSortering and LandRichting.
        /// </summary>
        private void LandGemeentenTabelSorteren(object sender, DataGridSortingEventArgs e) {
            DataGridColumn Kolom = e.Column;

            if (ViewModel.RadarInstellingen.LandSortering.Equals((sender as DataGrid).Columns.IndexOf(Kolom))) {
                ViewModel.RadarInstellingen.LandRichting = !ViewModel.RadarInstellingen.LandRichting;
            } else {
                ViewModel.RadarInstellingen.LandSortering = (sender as DataGrid).Columns.IndexOf(Kolom);
                ViewModel.RadarInstellingen.LandRichting = true;
            }

            LandGemeentenTabelSorteren();
            e.Handled = true;
        }

        private void LandFactorenTabelSorteren(object sender, DataGridSortingEventArgs e) {
            DataGridColumn Kolom = e.Column;

            // Adding the municipality grid's column count keeps factor indexes apart from
            // municipality indexes; with 4 municipality columns, factor column 1 is stored as 5
            // and takes the case 1/5 branch.
            if (ViewModel.RadarInstellingen.LandSortering.Equals((sender as DataGrid).Columns.IndexOf(Kolom) + LandGemeentenTabel.Columns.Count)) {
                ViewModel.RadarInstellingen.LandRichting = !ViewModel.RadarInstellingen.LandRichting;
            } else {
                ViewModel.RadarInstellingen.LandSortering = (sender as DataGrid).Columns.IndexOf(Kolom) + LandGemeentenTabel.Columns.Count;
                ViewModel.RadarInstellingen.LandRichting = true;
            }

            // Both land handlers end in the same re-sort, which refreshes both land grids
            // together.
            LandGemeentenTabelSorteren();
            e.Handled = true;
        }
    }
}
