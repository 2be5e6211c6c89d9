/*
 * Handles deselection of a histogram grid cell: when the row's event is not Zichtbaar, it toggles
 * Aanpassing under the Overzicht filter, collapses the matching overview entries and empties
 * HerhalingstijdCanvas.
 */
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System;

namespace ValneMex
{
    public partial class MainWindow : MetroWindow
    {
        private void HistogramGemeenteOverzichtDeselecteren(object sender, RoutedEventArgs e)
        {

            // Relies on the sender being a DataGridCell whose row item is a
            // HistogramGemeenteGebeurtenis.
            HistogramGemeenteGebeurtenis GebeurtenisSelectie = ((sender as DataGridCell).BindingGroup.Owner as DataGridRow).Item as ValneMex.HistogramGemeenteGebeurtenis;

            if (!GebeurtenisSelectie.Zichtbaar)
            {

                if (ViewModel.RadarInstellingen.Filter.Equals(Filter.Overzicht))
                {
                    // Inverted rather than set, so each such deselection flips its current value.
                    ViewModel.RadarInstellingen.Aanpassing = !ViewModel.RadarInstellingen.Aanpassing;
                }

                // Collapses only expanded entries with the same GebeurtenisIndex and a non-blank
                // Kern.
                foreach (HistogramGemeenteGebeurtenis Parameter in ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht.Where((Parameter) => Parameter.Uitvouwen && Parameter.GebeurtenisIndex.Equals(GebeurtenisSelectie.GebeurtenisIndex) && !string.IsNullOrWhiteSpace(Parameter.Kern)))
                {
                    Parameter.Uitvouwen = false;
                }

                HerhalingstijdCanvas.Children.Clear();
            }
        }
    }
}
