/*
 * Derives the surface and recurrence-time factors for a municipality's overview events and handles
 * clicks in the municipality table and the three histogram grids. Selecting a municipality keeps
 * at most one municipality active, moves the map, filters the histogram tabs, clears the drawing
 * canvas and, for a loaded municipality, draws radar counts on a BackgroundWorker behind a
 * progress dialog. The histogram handlers set the Zichtbaar and Uitvouwen flags on
 * time-overlapping rows in HistogramOverzicht, HistogramGemeenten and
 * HistogramGebeurtenisOverzicht. They also invert RadarInstellingen.Aanpassing when the matching
 * filter is active, so that flag changes on every selection.
 */
using Itenso.TimePeriod;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Maps.MapControl.WPF;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Media;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.TextFormatting;
using System.Windows.Shapes;
using static System.Net.WebRequestMethods;
using Bmp = System.Drawing.Bitmap;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using Timer = System.Timers.Timer;

namespace ValneMex
{
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// For every overview row of this municipality, in this order: picks the cell-count
        /// divisor, counts reports, resets the derived fields, takes the largest BG value per band
        /// (short BG1–3, middle BG4–5, long BG6–7), divides it by the cell count, computes a
        /// recurrence time per band and then the highest band. MaxHerhalingstijd is never reset
        /// here, so across repeated calls it only rises. MaxOppervlakSub finally caps MaxOppervlak
        /// at 1: 1.3 gives 1 and 0.4 stays 0.4.
        /// </summary>
        private void FactorenBerekenen(Gemeente Gemeente)
        {
            // Door de gebeurtenissen lopen in de overzichtstabel //
            foreach (var OverzichtGebeurtenis in ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht.Where(Parameter => Parameter.Gemeente.Equals(Gemeente.Omschrijving)))
            {
                // The divisor defaults to the municipality's Bebouwd value; a core row instead
                // uses the number of radar cells whose Kern matches, for example 12 cells in that
                // core gives a divisor of 12.
                var BebouwdOfKern = Gemeente.Bebouwd;
                // Kern is compared with Equals, so the match is exact and case-sensitive.
                if (!string.IsNullOrWhiteSpace(OverzichtGebeurtenis.Kern)) { BebouwdOfKern = Gemeente.RadarVakken.Where(Parameter => Parameter.Kern.Equals(OverzichtGebeurtenis.Kern)).Count(); }

                // Het aantal meldingen in de overzichtstabel bepalen //
                var Twitter = 0;
                // A row without a core counts every report whose date lies strictly inside this
                // row's own begin and end.
                if (string.IsNullOrWhiteSpace(OverzichtGebeurtenis.Kern))
                {
                    // The test is open at both ends: a report exactly at the event's begin or end
                    // is not counted.
                    Twitter = ViewModel.Meldingen.Where(Parameter => Parameter.Datum < OverzichtGebeurtenis.DatumEind &&
                        OverzichtGebeurtenis.DatumBegin < Parameter.Datum).Count();
                }
                else
                {
                    // For a core row the reports are counted over the first overview row with the
                    // same start in this municipality. This may be the municipality total rather than
                    // the core itself, so a core shows the same report count as that row.
                    var OverzichtGebeurtenisGemeente = ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht.Where(Parameter => Parameter.DatumBegin.Equals(OverzichtGebeurtenis.DatumBegin) &&
                        Parameter.Gemeente.Equals(Gemeente.Omschrijving)).FirstOrDefault();

                    // The current row itself has the same begin and municipality, so this search
                    // finds at least that row.
                    if (OverzichtGebeurtenisGemeente != null)
                    {
                        // Uses the begin and end of the matched row, not of the core row.
                        Twitter = ViewModel.Meldingen.Where(Parameter => Parameter.Datum < OverzichtGebeurtenisGemeente.DatumEind &&
                            OverzichtGebeurtenisGemeente.DatumBegin < Parameter.Datum).Count();
                    }
                }

                // A count of zero leaves whatever Twitter value the row already holds.
                if (Twitter > 0) { OverzichtGebeurtenis.Twitter ??= 0; OverzichtGebeurtenis.Twitter = Twitter; }

                // Clears all six derived values first, so a band whose inputs are now null or zero
                // shows no result from an earlier run.
                OverzichtGebeurtenis.OppervlakKort = OverzichtGebeurtenis.OppervlakMidden = OverzichtGebeurtenis.OppervlakLang = OverzichtGebeurtenis.HerhalingstijdKort =
                    OverzichtGebeurtenis.HerhalingstijdMidden = OverzichtGebeurtenis.HerhalingstijdLang = null;

                // Takes the largest non-null value of BG1 to BG3. A null comparison is false, so
                // each step checks for null explicitly. Example: BG1 null, BG2 4, BG3 7 gives 7;
                // all three null leaves the value null.
                if (OverzichtGebeurtenis.BG1 != null) { OverzichtGebeurtenis.OppervlakKort = OverzichtGebeurtenis.BG1; }
                // Replaces the current value only when BG2 is strictly larger, or when nothing has
                // been set yet.
                if (OverzichtGebeurtenis.BG2 != null && (OverzichtGebeurtenis.OppervlakKort == null || OverzichtGebeurtenis.BG2 > OverzichtGebeurtenis.OppervlakKort)) { OverzichtGebeurtenis.OppervlakKort = OverzichtGebeurtenis.BG2; }
                // Same rule for BG3, which completes the short band.
                if (OverzichtGebeurtenis.BG3 != null && (OverzichtGebeurtenis.OppervlakKort == null || OverzichtGebeurtenis.BG3 > OverzichtGebeurtenis.OppervlakKort)) { OverzichtGebeurtenis.OppervlakKort = OverzichtGebeurtenis.BG3; }

                // The middle band takes the larger of BG4 and BG5 by the same null-skipping rule.
                if (OverzichtGebeurtenis.BG4 != null) { OverzichtGebeurtenis.OppervlakMidden = OverzichtGebeurtenis.BG4; }
                // Replaces the middle value only when BG5 is strictly larger, or when BG4 was
                // null.
                if (OverzichtGebeurtenis.BG5 != null && (OverzichtGebeurtenis.OppervlakMidden == null || OverzichtGebeurtenis.BG5 > OverzichtGebeurtenis.OppervlakMidden)) { OverzichtGebeurtenis.OppervlakMidden = OverzichtGebeurtenis.BG5; }

                // The long band takes the larger of BG6 and BG7.
                if (OverzichtGebeurtenis.BG6 != null) { OverzichtGebeurtenis.OppervlakLang = OverzichtGebeurtenis.BG6; }
                // Replaces the long value only when BG7 is strictly larger, or when BG6 was null.
                if (OverzichtGebeurtenis.BG7 != null && (OverzichtGebeurtenis.OppervlakLang == null || OverzichtGebeurtenis.BG7 > OverzichtGebeurtenis.OppervlakLang)) { OverzichtGebeurtenis.OppervlakLang = OverzichtGebeurtenis.BG7; }

                // Het oppervlak delen door het aantal vakken van de gemeente of kern //
                OverzichtGebeurtenis.OppervlakKort = OverzichtGebeurtenis.OppervlakKort / BebouwdOfKern;
                // The division is lifted over nullable values, so a band with no BG input stays
                // null rather than becoming zero.
                OverzichtGebeurtenis.OppervlakMidden = OverzichtGebeurtenis.OppervlakMidden / BebouwdOfKern;
                // All three bands use the same divisor chosen at the start of the loop.
                OverzichtGebeurtenis.OppervlakLang = OverzichtGebeurtenis.OppervlakLang / BebouwdOfKern;

                // De herhalingstijden bepalen //
                if (OverzichtGebeurtenis.T1 > 0 || OverzichtGebeurtenis.T2 > 0 || OverzichtGebeurtenis.T3 > 0)
                {
                    // Divides the summed T values by the summed TV values. Example: T1 2, T2 0, T3
                    // 4 with TV1–TV3 each 1 gives 6 / 3 = 2. A null in any term makes the whole
                    // sum null.
                    OverzichtGebeurtenis.HerhalingstijdKort = (OverzichtGebeurtenis.T1 + OverzichtGebeurtenis.T2 + OverzichtGebeurtenis.T3) / (OverzichtGebeurtenis.TV1 + OverzichtGebeurtenis.TV2 + OverzichtGebeurtenis.TV3);
                }

                // Computed only when T4 or T5 is positive; otherwise HerhalingstijdMidden keeps
                // the null set above.
                if (OverzichtGebeurtenis.T4 > 0 || OverzichtGebeurtenis.T5 > 0)
                {
                    // Example: T4 3, T5 5 with TV4 1 and TV5 3 gives 8 / 4 = 2.
                    OverzichtGebeurtenis.HerhalingstijdMidden = (OverzichtGebeurtenis.T4 + OverzichtGebeurtenis.T5) / (OverzichtGebeurtenis.TV4 + OverzichtGebeurtenis.TV5);
                }

                // The long band needs a positive T6 or T7.
                if (OverzichtGebeurtenis.T6 > 0 || OverzichtGebeurtenis.T7 > 0)
                {
                    // Same ratio for the long band: summed T6 and T7 over summed TV6 and TV7.
                    OverzichtGebeurtenis.HerhalingstijdLang = (OverzichtGebeurtenis.T6 + OverzichtGebeurtenis.T7) / (OverzichtGebeurtenis.TV6 + OverzichtGebeurtenis.TV7);
                }

                // Controle op de hoogste herhalingstijd //
                if (OverzichtGebeurtenis.HerhalingstijdKort != null && OverzichtGebeurtenis.HerhalingstijdKort > OverzichtGebeurtenis.MaxHerhalingstijd)
                {
                    // The bands are checked short, middle, long with a strict greater-than, so on
                    // a tie the earlier band keeps the maximum.
                    OverzichtGebeurtenis.MaxHerhalingstijd = OverzichtGebeurtenis.HerhalingstijdKort;
                    // The label pairs the band letter with the value in invariant "F" format,
                    // which has two decimals and a dot, so 2 becomes "K  2.00".
                    OverzichtGebeurtenis.MaxHerhalingstijdSub = "K  " + ((double)OverzichtGebeurtenis.HerhalingstijdKort).ToString("F", CultureInfo.InvariantCulture);
                    // MaxOppervlak follows whichever band last raised the maximum, so the surface
                    // always belongs to the reported recurrence time.
                    OverzichtGebeurtenis.MaxOppervlak = OverzichtGebeurtenis.OppervlakKort;
                }

                // Replaces the short-band result only when the middle value is strictly higher.
                if (OverzichtGebeurtenis.HerhalingstijdMidden != null && OverzichtGebeurtenis.HerhalingstijdMidden > OverzichtGebeurtenis.MaxHerhalingstijd)
                {
                    // Holds the middle recurrence time as the new maximum.
                    OverzichtGebeurtenis.MaxHerhalingstijd = OverzichtGebeurtenis.HerhalingstijdMidden;
                    // Example: a middle value of 3.5 gives "M  3.50".
                    OverzichtGebeurtenis.MaxHerhalingstijdSub = "M  " + ((double)OverzichtGebeurtenis.HerhalingstijdMidden).ToString("F", CultureInfo.InvariantCulture);
                    // Takes the middle band's divided surface along with its recurrence time.
                    OverzichtGebeurtenis.MaxOppervlak = OverzichtGebeurtenis.OppervlakMidden;
                }

                // The long band is checked last, so it wins only with a strictly higher value.
                if (OverzichtGebeurtenis.HerhalingstijdLang != null && OverzichtGebeurtenis.HerhalingstijdLang > OverzichtGebeurtenis.MaxHerhalingstijd)
                {
                    // Holds the long recurrence time as the new maximum.
                    OverzichtGebeurtenis.MaxHerhalingstijd = OverzichtGebeurtenis.HerhalingstijdLang;
                    // Labelled "L", for example 12 gives "L  12.00".
                    OverzichtGebeurtenis.MaxHerhalingstijdSub = "L  " + ((double)OverzichtGebeurtenis.HerhalingstijdLang).ToString("F", CultureInfo.InvariantCulture);
                    // Takes the long band's divided surface along with its recurrence time.
                    OverzichtGebeurtenis.MaxOppervlak = OverzichtGebeurtenis.OppervlakLang;
                }

                // Het maximale oppervlak begrenzen tot 1 //
                if (OverzichtGebeurtenis.MaxOppervlak > 1) { OverzichtGebeurtenis.MaxOppervlakSub = 1; } else { OverzichtGebeurtenis.MaxOppervlakSub = OverzichtGebeurtenis.MaxOppervlak; }
            }
        }
        #region  Eventhandler GemeentenLijstLaden

        /// <summary>
        /// Increments the counter in the application settings and then reloads the histograms.
        /// Nothing here saves the settings.
        /// </summary>
        private void GemeenteHistogramLaden(object sender, EventArgs e)
        {
            // De teller met het aantal keren het histogram laden verhogen //
            ValneMex.Properties.Settings.Default.AantalTellingen++;

            // Het histogram laden //
            HistogrammenLaden();
        }

        #endregion
        #region Eventhandler GemeenteSelecteren

        /// <summary>
        /// Reacts only while the cell is loaded and under the mouse pointer, so cell events raised
        /// without the pointer over the cell select nothing.
        /// </summary>
        private void GemeenteSelecteren(object sender, EventArgs e)
        {
            // De gemeente selecteren indien er in de tabel op de cel wordt geklikt //
            if ((sender as DataGridCell).IsLoaded && (sender as DataGridCell).IsMouseOver) { Gemeente Gemeente = (sender as DataGridCell).DataContext as Gemeente; GemeenteSelecteren(Gemeente); }
        }

        /// <summary>
        /// Reads Gemeente.Actief as it already stands and does not change it. The method is async
        /// void because it awaits the progress dialog before starting the background drawing.
        /// </summary>
        private async void GemeenteSelecteren(Gemeente Gemeente)
        {
            // De overige gemeenten deselecteren //
            if (Gemeente.Actief)
            {
                // Municipalities are matched on Omschrijving, so after this loop no other
                // municipality stays active.
                foreach (var GemeenteDeselecteren in ViewModel.Gemeenten.Where(Parameter => !Parameter.Omschrijving.Equals(Gemeente.Omschrijving) && Parameter.Actief))
                {
                    GemeenteDeselecteren.Actief = false;
                }
            }

            // De kaart naar een gemeente of naar heel Nederland zoomen en de laadknop omschakelen //
            if (Gemeente.Actief)
            {
                // The map centre is the stored latitude and longitude divided by the number of
                // radar cells of the municipality.
                RadarKaart.Center = new Location() { Latitude = Gemeente.Breedtegraad / Gemeente.RadarVakken.Count, Longitude = Gemeente.Lengtegraad / Gemeente.RadarVakken.Count };

                // The X extent of the radar cells in grid units. For example, X from 100 to 125
                // gives 25.
                var XMinMax = Math.Abs(Gemeente.RadarVakken.Min(Parameter => Parameter.X) - Gemeente.RadarVakken.Max(Parameter => Parameter.X));
                // The Y extent, measured the same way as X.
                var YMinMax = Math.Abs(Gemeente.RadarVakken.Min(Parameter => Parameter.Y) - Gemeente.RadarVakken.Max(Parameter => Parameter.Y));
                // The larger extent picks the zoom: above 30 gives 9.75, above 20 gives 10.75,
                // otherwise 11.75. An extent of 25 therefore gives 10.75.
                if (XMinMax > 30 || YMinMax > 30) { RadarKaart.ZoomLevel = 9.75; }
                else if (XMinMax > 20 || YMinMax > 20) { RadarKaart.ZoomLevel = 10.75; }
                else { RadarKaart.ZoomLevel = 11.75; }

                // The load button is enabled only while a municipality is active.
                GemeenteLadenKnop.IsEnabled = true;
            }
            else
            {
                // With no active municipality, the map returns to the fixed Nederland location at
                // zoom 7.25.
                RadarKaart.Center = new Location() { Latitude = Nederland.Latitude, Longitude = Nederland.Longitude };
                // Fixed national zoom level used whenever no municipality is active.
                RadarKaart.ZoomLevel = 7.25;

                // The load button is disabled again so nothing can be loaded without an active
                // municipality.
                GemeenteLadenKnop.IsEnabled = false;
            }

            // De tabelrij in beeld brengen en de tabellen op de histogramtabs filteren //
            GemeentenTabel.ScrollIntoView(Gemeente);
            // Filters the histogram tabs after the active flags above are final.
            HistogramTabellenFilteren();

            // Het tekenvlak leegmaken //
            HerhalingstijdCanvas.Children.Clear();

            // De radartellingen tekenen bij een geladen gemeente //
            if (Gemeente.Actief && Gemeente.Geladen)
            {
                // De voortgangsdialoog inschakelen //
                VoortgangsDialoog = await ShowProgressMessage("RADARTELLINGEN TEKENEN", "Bezig met het tekenen van de radartellingen.");

                // De achtergrondtaak inschakelen //
                BackgroundWorker AchtergrondTaak = new BackgroundWorker() { WorkerReportsProgress = true };
                // Both handlers are attached before RunWorkerAsync, so the completion event cannot
                // be missed. RadarVakkenTekenen runs on a worker thread.
                AchtergrondTaak.DoWork += RadarVakkenTekenen;
                // The progress dialog is stored in VoortgangsDialoog before the worker starts, so
                // the completion handler can reach it.
                AchtergrondTaak.RunWorkerCompleted += RadarVakkenTekenenCompleet; AchtergrondTaak.RunWorkerAsync();
            }
        }

        #endregion

        #region Eventhandlers HistogramGebeurtenisLijst

        /// <summary>
        /// Runs when an event cell reports selection. It acts only if the row's item is now
        /// Zichtbaar and the filter is 2, and then inverts Aanpassing so that its value changes.
        /// </summary>
        private void HistogramGebeurtenisSelecteren(object sender, RoutedEventArgs e)
        {
            // Het filtercheckbokje omschakelen //
            if ((((sender as DataGridCell).BindingGroup.Owner as DataGridRow).Item as HistogramGebeurtenis).Zichtbaar)
            {
                // Inverts Aanpassing instead of setting it, so each qualifying selection changes
                // its value.
                if (ViewModel.RadarInstellingen.Filter.Equals(2)) { ViewModel.RadarInstellingen.Aanpassing = !ViewModel.RadarInstellingen.Aanpassing; }
            }
        }

        /// <summary>
        /// Mirror of the select handler. It acts only when the row is no longer Zichtbaar.
        /// </summary>
        private void HistogramGebeurtenisDeselecteren(object sender, RoutedEventArgs e)
        {
            // Het filtercheckbokje omschakelen //
            if (!(((sender as DataGridCell).BindingGroup.Owner as DataGridRow).Item as HistogramGebeurtenis).Zichtbaar)
            {
                // Inverts Aanpassing as the select handler does, so deselecting also changes its
                // value.
                if (ViewModel.RadarInstellingen.Filter.Equals(2)) { ViewModel.RadarInstellingen.Aanpassing = !ViewModel.RadarInstellingen.Aanpassing; }
            }
        }

        #endregion
        #region Eventhandlers HistogramGemeentenLijst

        /// <summary>
        /// Selecting a municipality-event row clears and then remarks the overview bars, keeps only
        /// this row selected and expands its core rows.
        /// </summary>
        private void HistogramGemeenteSelecteren(object sender, RoutedEventArgs e)
        {
            // De rij met de geselecteerde gemeente overzichtsgebeurtenis ophalen //
            HistogramGemeenteGebeurtenis GebeurtenisSelectie = ((sender as DataGridCell).BindingGroup.Owner as DataGridRow).Item as HistogramGemeenteGebeurtenis;

            // In het overzicht kunnen kernen en totalen worden geselecteerd, in Histogram hele overzichtsgebeurtenissen //
            if (GebeurtenisSelectie.Zichtbaar)
            {
                // Eerst alles deselecteren //
                if (ViewModel.RadarInstellingen.Filter.Equals(1)) { ViewModel.RadarInstellingen.Aanpassing = !ViewModel.RadarInstellingen.Aanpassing; }
                // The next loop marks every overview bar whose Minuten-wide slot overlaps the
                // event. Example: Minuten 10, event 12:05 to 12:30, bar 12:00: 12:00 < 12:30 and
                // 12:05 < 12:10, so it is marked.
                foreach (var Selecteren in ViewModel.RadarInstellingen.HistogramSelectie.HistogramOverzicht.Where(Parameter => Parameter.Zichtbaar)) { Selecteren.Zichtbaar = false; }

                // De gemeenten opzoeken en selecteren //
                foreach (var Selecteren in ViewModel.RadarInstellingen.HistogramSelectie.HistogramOverzicht.Where(Parameter => Parameter.Datum < GebeurtenisSelectie.DatumEind &&
                    GebeurtenisSelectie.DatumBegin < Parameter.Datum.AddMinutes(ViewModel.RadarInstellingen.HistogramSelectie.Minuten))) { Selecteren.Zichtbaar = true; }

                // Alle kernen deselecteren en daarna weer selecteren bij de geselecteerde gebeurtenis //
                foreach (var Selecteren in ViewModel.RadarInstellingen.HistogramSelectie.HistogramGemeenten.Where(Parameter => Parameter.Zichtbaar))
                {
                    // Every other visible row is cleared, so only the clicked row stays selected.
                    if (!Selecteren.Equals(GebeurtenisSelectie)) { Selecteren.Zichtbaar = false; }
                }

                // Rows with a non-blank Kern are the event's core rows; rows sharing the
                // GebeurtenisIndex are expanded.
                foreach (var Selecteren in ViewModel.RadarInstellingen.HistogramSelectie.HistogramGemeenten.Where(Parameter => Parameter.GebeurtenisIndex.Equals(GebeurtenisSelectie.GebeurtenisIndex) &&
                    !string.IsNullOrWhiteSpace(Parameter.Kern))) { Selecteren.Uitvouwen = true; }
            }
        }

        /// <summary>
        /// Deselecting only collapses the core rows of this event. Zichtbaar flags on other rows
        /// and on the overview bars are left as they are.
        /// </summary>
        private void HistogramGemeenteDeselecteren(object sender, RoutedEventArgs e)
        {
            // De rij met de geselecteerde gemeente overzichtsgebeurtenis ophalen //
            HistogramGemeenteGebeurtenis GebeurtenisSelectie = ((sender as DataGridCell).BindingGroup.Owner as DataGridRow).Item as HistogramGemeenteGebeurtenis;

            // Alle gebeurtenissen deselecteren //
            if (!GebeurtenisSelectie.Zichtbaar)
            {
                // Inverts Aanpassing only under filter 1, as the select handler does.
                if (ViewModel.RadarInstellingen.Filter.Equals(1)) { ViewModel.RadarInstellingen.Aanpassing = !ViewModel.RadarInstellingen.Aanpassing; }

                foreach (var Deselecteren in ViewModel.RadarInstellingen.HistogramSelectie.HistogramGemeenten.Where(Parameter => Parameter.Uitvouwen && Parameter.GebeurtenisIndex.Equals(GebeurtenisSelectie.GebeurtenisIndex) &&
                    !string.IsNullOrWhiteSpace(Parameter.Kern))) { Deselecteren.Uitvouwen = false; }
            }
        }

        #endregion
        #region Eventhandlers HistogramOverzichtLijst

        /// <summary>
        /// Same pattern as HistogramGemeenteSelecteren, but it keeps selection and expansion in
        /// HistogramGebeurtenisOverzicht, redraws the recurrence-time chart and syncs two tables.
        /// </summary>
        private void HistogramGemeenteOverzichtSelecteren(object sender, RoutedEventArgs e)
        {
            // De rij met de geselecteerde gemeente overzichtsgebeurtenis ophalen //
            HistogramGemeenteGebeurtenis GebeurtenisSelectie = ((sender as DataGridCell).BindingGroup.Owner as DataGridRow).Item as HistogramGemeenteGebeurtenis;

            // In het overzicht kunnen kernen en totalen worden geselecteerd, in Histogram hele overzichtsgebeurtenissen //
            if (GebeurtenisSelectie.Zichtbaar)
            {
                // Eerst alles deselecteren //
                if (ViewModel.RadarInstellingen.Filter.Equals(Filter.Overzicht)) { ViewModel.RadarInstellingen.Aanpassing = !ViewModel.RadarInstellingen.Aanpassing; }
                // Clears every visible row in HistogramGemeenten before a single overlapping row
                // is marked.
                foreach (var Selecteren in ViewModel.RadarInstellingen.HistogramSelectie.HistogramGemeenten.Where(Parameter => Parameter.Zichtbaar)) { Selecteren.Zichtbaar = false; }

                // De gebeurtenissen opzoeken en selecteren //
                foreach (var Selecteren in ViewModel.RadarInstellingen.HistogramSelectie.HistogramGemeenten.Where(Parameter => Parameter.DatumBegin < GebeurtenisSelectie.DatumEind && GebeurtenisSelectie.DatumBegin < Parameter.DatumEind))
                {
                    // Two ranges overlap when each begins before the other ends. Only the first
                    // overlapping row in collection order is marked.
                    Selecteren.Zichtbaar = true;

                    // Let op!!!: break zodat er bij verschillende kernen niet meerdere gebeurtenissen worden geselecteerd //
                    break;
                }

                // Alleen wanneer de gemeentetabel niet geladen is omdat er dan geen kern of gemeente geselecteerd kan worden //
                if (!HistogramGemeentenTabel.IsLoaded)
                {
                    // Alle gemeenten deselecteren //
                    foreach (var Selecteren in ViewModel.RadarInstellingen.HistogramSelectie.HistogramOverzicht.Where(Parameter => Parameter.Zichtbaar)) { Selecteren.Zichtbaar = false; }

                    // De gemeenten opzoeken en selecteren //
                    foreach (var Selecteren in ViewModel.RadarInstellingen.HistogramSelectie.HistogramOverzicht.Where(Parameter => Parameter.Datum < GebeurtenisSelectie.DatumEind &&
                        GebeurtenisSelectie.DatumBegin < Parameter.Datum.AddMinutes(ViewModel.RadarInstellingen.HistogramSelectie.Minuten))) { Selecteren.Zichtbaar = true; }
                }

                // Alle kernen deselecteren en daarna weer selecteren bij de geselecteerde gebeurtenis //
                foreach (var Selecteren in ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht.Where(Parameter => Parameter.Zichtbaar))
                {
                    // Keeps only the clicked row visible in HistogramGebeurtenisOverzicht.
                    if (!Selecteren.Equals(GebeurtenisSelectie)) { Selecteren.Zichtbaar = false; }
                }

                // Expands the core rows of the clicked event, matched on GebeurtenisIndex.
                foreach (var Selecteren in ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht.Where(Parameter => Parameter.GebeurtenisIndex.Equals(GebeurtenisSelectie.GebeurtenisIndex) &&
                    !string.IsNullOrWhiteSpace(Parameter.Kern))) { Selecteren.Uitvouwen = true; }

                // De herhalingstijdgrafiek tekenen //
                HerhalingstijdGrafiekTekenen(GebeurtenisSelectie);

                // De geselecteerde overzichtsgebeurtenis vastleggen //
                HistogramGemeentenOverzichtTabel.SelectedItem = GebeurtenisSelectie;
                // Both tables get the same item, so the overview and factor tables show the same
                // selection.
                HistogramGemeentenFactorenTabel.SelectedItem = GebeurtenisSelectie;
            }
        }

        #endregion
    }
}
