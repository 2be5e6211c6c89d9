/*
 * Handles two events of the main window: header clicks in the municipality table under the
 * histogram, and a selection change that limits the data filter. Sort column and direction are
 * kept in ViewModel.RadarInstellingen and then applied by the parameterless overload. The
 * selection handler switches the data filter from Factoren to Neerslag when the filter is not
 * Overzicht.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using DotSpatial.Projections;
using MahApps.Metro.Controls;
using Microsoft.Maps.MapControl.WPF;
using Newtonsoft.Json.Linq;
using Path = System.IO.Path;
using Point = System.Windows.Point;

namespace ValneMex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        #region Histogram
        /// <summary>
        /// De gemeentetabel onder het histogram sorteren
        /// </summary>
        private void HistogramGemeentenTabelSorteren(object sender, DataGridSortingEventArgs e)
        {
            DataGridColumn column = e.Column;


            // Clicking the stored column again flips the direction, and a new column starts at
            // true. Example: two clicks on column 2 give index 2 and true, then false.
            if (ViewModel.RadarInstellingen.GebeurtenissenGemeenteSortering.Equals((sender as DataGrid).Columns.IndexOf(column)))
            {
                ViewModel.RadarInstellingen.GebeurtenissenGemeenteRichting = !ViewModel.RadarInstellingen.GebeurtenissenGemeenteRichting;
            }
            else
            {
                ViewModel.RadarInstellingen.GebeurtenissenGemeenteSortering = (sender as DataGrid).Columns.IndexOf(column);
                ViewModel.RadarInstellingen.GebeurtenissenGemeenteRichting = true;
            }

            // Reapplies the sort from the stored index and direction.
            HistogramGemeentenTabelSorteren();

            // Marking the event handled stops the grid's own sorting, so only the stored settings
            // decide the order.
            e.Handled = true;
        }
        #endregion

        #region Overige controls
        private void FactorenCheck(object sender, SelectionChangedEventArgs e)
        {

            // With any tab other than Overzicht, the Factoren data filter is replaced by the
            // rainfall view.
            if (!ViewModel.RadarInstellingen.Filter.Equals(Filter.Overzicht))
            {
                // Any other data filter is left as it is.
                if (ViewModel.RadarInstellingen.DataFilter.Equals(DataFilter.Factoren))
                {
                    ViewModel.RadarInstellingen.DataFilter = DataFilter.Neerslag;
                }
            }

        }
        #endregion
    }
}
