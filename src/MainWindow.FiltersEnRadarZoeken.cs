/*
 * Handles the main window's histogram filters and radar search inputs. Changes to the date and
 * precipitation filters re-run HistogramTabellenFilteren once the window has loaded. Clicks on
 * histogram table rows copy an event's time window and location into ViewModel.RadarInstellingen,
 * switch Menu to Radarmetingen and queue RadarZoeken. Three TextChanged handlers keep the location
 * in step across latitude/longitude, RD metres and polar stereographic cell numbers, and they
 * share the RadarOverride flag so that writes made by one handler don't start a conversion in
 * another. MiddenVakTekenen outlines the selected cell on RadarZoekLaag, and RadarZoeken validates
 * the request, resets the time slider and canvases, then loads cells on a BackgroundWorker.
 */
using DotSpatial.Projections;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Maps.MapControl.WPF;
using Microsoft.Win32;
using NGif;
using RestSharp;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace ValneMex
{
    public partial class MainWindow
    {
        /// <summary>
        /// When a date picker's selection is cleared (no added items), the matching filter falls
        /// back to the dataset's own bound: FilterBegin to Dataset.DatumBegin, or FilterEind to
        /// Dataset.DatumEind.
        /// </summary>
        private void DatumFilterAanpassen(object sender, SelectionChangedEventArgs e)
        {
            if(e.AddedItems.Count.Equals(0))
            {
                // The sender is compared with the two picker controls themselves, so a sender that
                // is neither leaves both filters untouched.
                if(sender.Equals(FilterBegin))
                {
                    ViewModel.RadarInstellingen.FilterBegin = ViewModel.Instellingen.Dataset.DatumBegin;
                }
                else if(sender.Equals(FilterEind))
                {
                    ViewModel.RadarInstellingen.FilterEind = ViewModel.Instellingen.Dataset.DatumEind;
                }
            }

            // The bindings already set the filters while the view is being built; the tables to
            // filter exist once the window has loaded.
            if(IsLoaded)
            {
                HistogramTabellenFilteren();
            }
        }

        /// <summary>
        /// Every slider value change re-filters the histogram tables, under the same IsLoaded guard
        /// as the date filters.
        /// </summary>
        private void NeerslagFilterAanpassen(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if(IsLoaded)
            {
                HistogramTabellenFilteren();
            }
        }

        /// <summary>
        /// Each wheel event moves NeerslagFilter by 5 in the wheel's direction, clamped to the
        /// slider's Minimum and Maximum. For example, with Maximum 100 a value of 98 scrolled up
        /// gives 103, which is clamped to 100. The result is written to the view model, not to the
        /// slider.
        /// </summary>
        private void NeerslagFilterScroll(object sender, MouseWheelEventArgs e)
        {
            int Waarde = ViewModel.RadarInstellingen.NeerslagFilter;
            // Only the sign of Delta is used, so one wheel event is one step however far the wheel
            // turned.
            if(e.Delta > 0)
            {
                Waarde += 5;
                if(Waarde > NeerslagFilterSlider.Maximum)
                {
                    Waarde = (int)NeerslagFilterSlider.Maximum;
                }
            }
            else
            {
                Waarde -= 5;
                if(Waarde < NeerslagFilterSlider.Minimum)
                {
                    Waarde = (int)NeerslagFilterSlider.Minimum;
                }
            }

            ViewModel.RadarInstellingen.NeerslagFilter = Waarde;
        }

        /// <summary>
        /// Opens the radar view for the selected histogram event. The search window runs from 12
        /// hours before to 12 hours after the event's Datum, so an event at 14:00 gives 02:00 that
        /// day to 02:00 the next. The coordinates of the event's Vak are written as
        /// invariant-culture strings, so the invariant TryParse calls in this class read them back
        /// with a decimal point.
        /// </summary>
        private void HistogramGebeurtenisOpenen(object sender, MouseButtonEventArgs e)
        {
            DataGridRow Sender = (DataGridRow)sender;
            int Index = Sender.GetIndex();
            HistogramGebeurtenis Gebeurtenis = HistogramTabel.SelectedItem as HistogramGebeurtenis;
            ViewModel.RadarInstellingen.DatumBegin = Gebeurtenis.Datum.AddHours(-12);
            ViewModel.RadarInstellingen.DatumEind = Gebeurtenis.Datum.AddHours(12);
            ViewModel.RadarInstellingen.Breedtegraad = Gebeurtenis.Vak.Breedtegraad.ToString(CultureInfo.InvariantCulture);
            ViewModel.RadarInstellingen.Lengtegraad = Gebeurtenis.Vak.Lengtegraad.ToString(CultureInfo.InvariantCulture);
            // Menu is switched to Radarmetingen before the search is queued.
            Menu.SelectedItem = Radarmetingen;

            e.Handled = true;
            // RadarZoeken is queued at Loaded priority rather than called directly, so it runs
            // after the dispatcher has handled pending layout for the newly selected page.
            // RadarZoeken reads the ActualWidth of the ScrollViewers that hold the two canvases.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() => { RadarZoeken(this, new EventArgs()); }));
        }

        /// <summary>
        /// Follows the same flow for a municipality event. The window spans 12 hours before its
        /// DatumBegin to 12 hours after its DatumEind, and the Gemeente is looked up in
        /// ViewModel.Gemeenten by matching Omschrijving against the event's Gemeente text; the
        /// first match is used.
        /// </summary>
        private void HistogramGemeenteGebeurtenisOpenen(object sender, MouseButtonEventArgs e)
        {
            DataGridRow Sender = (DataGridRow)sender;
            int Index = Sender.GetIndex();
            HistogramGemeenteGebeurtenis GemeenteGebeurtenis = HistogramGemeentenTabel.SelectedItem as HistogramGemeenteGebeurtenis;
            Gemeente Gemeente = ViewModel.Gemeenten.Where(Parameter => Parameter.Omschrijving.Equals(GemeenteGebeurtenis.Gemeente)).FirstOrDefault();
            ViewModel.RadarInstellingen.DatumBegin = GemeenteGebeurtenis.DatumBegin.AddHours(-12);
            ViewModel.RadarInstellingen.DatumEind = GemeenteGebeurtenis.DatumEind.AddHours(12);
            // The coordinates are the Gemeente's Breedtegraad and Lengtegraad each divided by its
            // number of RadarVakken. For example, a Breedtegraad of 104.4 over 2 cells gives 52.2.
            ViewModel.RadarInstellingen.Breedtegraad = (Gemeente.Breedtegraad / Gemeente.RadarVakken.Count).ToString(CultureInfo.InvariantCulture);
            ViewModel.RadarInstellingen.Lengtegraad = (Gemeente.Lengtegraad / Gemeente.RadarVakken.Count).ToString(CultureInfo.InvariantCulture);
            Menu.SelectedItem = Radarmetingen;

            e.Handled = true;
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() => { RadarZoeken(this, new EventArgs()); }));
        }

        /// <summary>
        /// For an overview row, the location is the mean Vak coordinate of every HistogramOverzicht
        /// event, taken across all histograms, whose Vak belongs to the row's Gemeente and whose
        /// Datum lies within DatumBegin to DatumEind inclusive. Each matching event counts once, so
        /// a cell with several events in the window weighs more. For example, events at latitudes
        /// 52.0, 52.0 and 52.3 give 52.1.
        /// </summary>
        private void HistogramGemeenteOverzichtGebeurtenisOpenen(object sender, MouseButtonEventArgs e)
        {
            DataGridRow Sender = (DataGridRow)sender;
            int Index = Sender.GetIndex();
            HistogramGemeenteGebeurtenis GemeenteGebeurtenis = HistogramGemeentenOverzichtTabel.SelectedItem as HistogramGemeenteGebeurtenis;
            double Breedtegraad = 0;
            double Lengtegraad = 0;
            int AantalHistogrammen = 0;
            foreach(Histogram Histogram in ViewModel.RadarInstellingen.Histogrammen)
            {
                foreach(HistogramGebeurtenis Gebeurtenis in Histogram.HistogramOverzicht.Where(Parameter => Parameter.Vak.Gemeente.Equals(GemeenteGebeurtenis.Gemeente) && Parameter.Datum >= GemeenteGebeurtenis.DatumBegin && Parameter.Datum <= GemeenteGebeurtenis.DatumEind))
                {
                    Breedtegraad += Gebeurtenis.Vak.Breedtegraad;
                    Lengtegraad += Gebeurtenis.Vak.Lengtegraad;
                    AantalHistogrammen += 1;
                }
            }
            Breedtegraad /= AantalHistogrammen;
            Lengtegraad /= AantalHistogrammen;
            ViewModel.RadarInstellingen.DatumBegin = GemeenteGebeurtenis.DatumBegin.AddHours(-12);
            ViewModel.RadarInstellingen.DatumEind = GemeenteGebeurtenis.DatumEind.AddHours(12);
            ViewModel.RadarInstellingen.Breedtegraad = Breedtegraad.ToString(CultureInfo.InvariantCulture);
            ViewModel.RadarInstellingen.Lengtegraad = Lengtegraad.ToString(CultureInfo.InvariantCulture);
            Menu.SelectedItem = Radarmetingen;

            e.Handled = true;
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() => { RadarZoeken(this, new EventArgs()); }));
        }

        /// <summary>
        /// Each wheel event moves Tijdstip by one slider step, clamped to the slider range. Because
        /// RadarZoeken sets RadarTijdSlider.Maximum in 5-minute frames, one step is one 5-minute
        /// frame.
        /// </summary>
        private void RadarTijdScroll(object sender, MouseWheelEventArgs e)
        {
            int Waarde = ViewModel.RadarInstellingen.Tijdstip;
            if(e.Delta > 0)
            {
                Waarde += 1;
                if(Waarde > RadarTijdSlider.Maximum)
                {
                    Waarde = (int)RadarTijdSlider.Maximum;
                }
            }
            else
            {
                Waarde -= 1;
                if(Waarde < RadarTijdSlider.Minimum)
                {
                    Waarde = (int)RadarTijdSlider.Minimum;
                }
            }

            ViewModel.RadarInstellingen.Tijdstip = Waarde;
        }

        /// <summary>
        /// Converts the typed latitude and longitude into RD metres and into a polar stereographic
        /// cell number. Text that fails to parse counts as 0.
        /// </summary>
        private void RadarWijzigenWGS(object sender, TextChangedEventArgs e)
        {
            // Whichever of the three conversion handlers is writing sets RadarOverride. While it
            // is set, TextChanged events raised by those writes skip their own conversion;
            // otherwise each freshly rounded value would be converted again and bounce between the
            // boxes.
            if(!RadarOverride)
            {
                ProjectionInfo Wgs84 = KnownCoordinateSystems.Geographic.World.WGS1984;
                // Both projections are rebuilt from proj4 strings on each call. RD is an oblique
                // stereographic on the Bessel ellipsoid with a datum shift. Polar is a north-polar
                // stereographic whose ellipsoid axes are given in kilometres, so its coordinates
                // come out in kilometres.
                ProjectionInfo RD = ProjectionInfo.FromProj4String("+proj=sterea +lat_0=52.15616055555555 +lon_0=5.38763888888889 +k=0.9999079 +x_0=155000 +y_0=463000 +ellps=bessel +towgs84=565.4171,50.3319,465.5524,-0.398957,0.343988,-1.87740,4.0725 +units=m +no_defs");
                ProjectionInfo Polar = ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");
                double Latitude;
                double.TryParse(ViewModel.RadarInstellingen.Breedtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out Latitude);
                double Longitude;
                double.TryParse(ViewModel.RadarInstellingen.Lengtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out Longitude);
                // ReprojectPoints converts the single point in place, x first. Longitude therefore
                // goes in slot 0, and after the call the array holds easting then northing.
                double[] XYRD = { Longitude, Latitude };
                Reproject.ReprojectPoints(XYRD, new double[1], Wgs84, RD, 0, 1);
                double[] XYPolar = { Longitude, Latitude };
                Reproject.ReprojectPoints(XYPolar, new double[1], Wgs84, Polar, 0, 1);
                // The flag is raised only after both reprojections, so it covers just the view
                // model writes and the map update below.
                RadarOverride = true;
                // Math.Round rounds halves to even, so an easting of 155000.5 becomes 155000.
                ViewModel.RadarInstellingen.RDX = Convert.ToInt32(Math.Round(XYRD[0])).ToString();
                ViewModel.RadarInstellingen.RDY = Convert.ToInt32(Math.Round(XYRD[1])).ToString();
                // VakX comes from the polar y and VakY from the polar x. VakX is floor(|y + 3650|)
                // and VakY is floor(x). For example, y = -3700.3 gives |-50.3|, so VakX is 50, and
                // x = 120.8 gives a VakY of 120.
                ViewModel.RadarInstellingen.VakX = Convert.ToInt32((Math.Floor(Math.Abs(XYPolar[1] + 3650)))).ToString();
                ViewModel.RadarInstellingen.VakY = Convert.ToInt32(Math.Floor(XYPolar[0])).ToString();
                // The map is recentred on the point only while RadarActief is false.
                if(!RadarActief)
                {
                    RadarZoekKaart.Center = new Location() { Latitude = Latitude, Longitude = Longitude };
                }
                RadarOverride = false;
            }
        }

        /// <summary>
        /// Works as the inverse of the latitude/longitude handler. It parses RDX and RDY as metres
        /// (0 on failure), projects them to WGS84 for latitude and longitude and to Polar for the
        /// cell numbers, and uses the same cell formulas. Latitude and longitude are written
        /// unrounded.
        /// </summary>
        private void RadarWijzigenRD(object sender, TextChangedEventArgs e)
        {
            if(!RadarOverride)
            {
                ProjectionInfo Wgs84 = KnownCoordinateSystems.Geographic.World.WGS1984;
                ProjectionInfo RD = ProjectionInfo.FromProj4String("+proj=sterea +lat_0=52.15616055555555 +lon_0=5.38763888888889 +k=0.9999079 +x_0=155000 +y_0=463000 +ellps=bessel +towgs84=565.4171,50.3319,465.5524,-0.398957,0.343988,-1.87740,4.0725 +units=m +no_defs");
                ProjectionInfo Polar = ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");
                double X;
                double.TryParse(ViewModel.RadarInstellingen.RDX, NumberStyles.Any, CultureInfo.InvariantCulture, out X);
                double Y;
                double.TryParse(ViewModel.RadarInstellingen.RDY, NumberStyles.Any, CultureInfo.InvariantCulture, out Y);
                double[] XYStart = { X, Y };
                Reproject.ReprojectPoints(XYStart, new double[1], RD, Wgs84, 0, 1);
                double[] XYPolar = { X, Y };
                Reproject.ReprojectPoints(XYPolar, new double[1], RD, Polar, 0, 1);
                RadarOverride = true;
                ViewModel.RadarInstellingen.Breedtegraad = XYStart[1].ToString(CultureInfo.InvariantCulture);
                ViewModel.RadarInstellingen.Lengtegraad = XYStart[0].ToString(CultureInfo.InvariantCulture);
                ViewModel.RadarInstellingen.VakX = Convert.ToInt32(Math.Floor(Math.Abs(XYPolar[1] + 3650))).ToString();
                ViewModel.RadarInstellingen.VakY = Convert.ToInt32(Math.Floor(XYPolar[0])).ToString();
                if(!RadarActief)
                {
                    RadarZoekKaart.Center = new Location() { Latitude = XYStart[1], Longitude = XYStart[0] };
                }
                RadarOverride = false;
            }
        }

        private void RadarWijzigenVak(object sender, TextChangedEventArgs e)
        {
            // The outline is cleared and redrawn on every change, before the RadarOverride check.
            // It therefore follows VakX and VakY even when another conversion handler wrote them.
            if(RadarZoekLaag != null)
            {
                RadarZoekLaag.Children.Clear();
                MiddenVakTekenen();
            }

            if(!RadarOverride)
            {
                ProjectionInfo Wgs84 = KnownCoordinateSystems.Geographic.World.WGS1984;
                ProjectionInfo RD = ProjectionInfo.FromProj4String("+proj=sterea +lat_0=52.15616055555555 +lon_0=5.38763888888889 +k=0.9999079 +x_0=155000 +y_0=463000 +ellps=bessel +towgs84=565.4171,50.3319,465.5524,-0.398957,0.343988,-1.87740,4.0725 +units=m +no_defs");
                ProjectionInfo Polar = ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");
                double X;
                double.TryParse(ViewModel.RadarInstellingen.VakX, NumberStyles.Any, CultureInfo.InvariantCulture, out X);
                double Y;
                double.TryParse(ViewModel.RadarInstellingen.VakY, NumberStyles.Any, CultureInfo.InvariantCulture, out Y);
                // Reverses the cell formula to get the cell centre: y = -VakX - 3650.5 and x =
                // VakY + 0.5. For example, VakX 50 and VakY 120 give (120.5, -3700.5), which the
                // forward formula maps back to cell (50, 120).
                X = (X * -1) - 3650.5;
                double[] XYStart = { Y + 0.5, X };
                Reproject.ReprojectPoints(XYStart, new double[1], Polar, Wgs84, 0, 1);
                double[] XYRD = { Y + 0.5, X };
                Reproject.ReprojectPoints(XYRD, new double[1], Polar, RD, 0, 1);
                RadarOverride = true;
                ViewModel.RadarInstellingen.Breedtegraad = XYStart[1].ToString(CultureInfo.InvariantCulture);
                ViewModel.RadarInstellingen.Lengtegraad = XYStart[0].ToString(CultureInfo.InvariantCulture);
                ViewModel.RadarInstellingen.RDX = Convert.ToInt32(Math.Round(XYRD[0])).ToString();
                ViewModel.RadarInstellingen.RDY = Convert.ToInt32(Math.Round(XYRD[1])).ToString();
                if(!RadarActief)
                {
                    RadarZoekKaart.Center = new Location() { Latitude = XYStart[1], Longitude = XYStart[0] };
                }
                RadarOverride = false;
            }
        }

        /// <summary>
        /// Outlines the selected cell on RadarZoekLaag. When RadarVakken holds cells, it draws the
        /// stored corners of the cell whose X and Y match and draws nothing if none matches. With
        /// no cells loaded, it derives the square from the cell numbers.
        /// </summary>
        private void MiddenVakTekenen()
        {
            if(RadarZoekLaag != null)
            {
                int VakX;
                // A failed int.TryParse leaves 0, so an empty or non-integer box selects cell
                // number 0 on that axis.
                int.TryParse(ViewModel.RadarInstellingen.VakX, out VakX);
                int VakY;
                int.TryParse(ViewModel.RadarInstellingen.VakY, out VakY);

                if(ViewModel.RadarInstellingen.RadarVakken.Count > 0)
                {
                    int Raster;
                    int.TryParse(ViewModel.RadarInstellingen.Raster, out Raster);
                    RadarVak RadarVak = ViewModel.RadarInstellingen.RadarVakken.Where(Parameter => Parameter.X.Equals(VakX) && Parameter.Y.Equals(VakY)).FirstOrDefault();
                    if(RadarVak != null)
                    {
                        // Corners are stored as [longitude, latitude]. The ring repeats its first
                        // corner at the end so the polyline closes.
                        LocationCollection Vierkant = new LocationCollection()
                        {
                            new Location() { Longitude = RadarVak.NW[0], Latitude = RadarVak.NW[1] },
                            new Location() { Longitude = RadarVak.SW[0], Latitude = RadarVak.SW[1] },
                            new Location() { Longitude = RadarVak.SE[0], Latitude = RadarVak.SE[1] },
                            new Location() { Longitude = RadarVak.NE[0], Latitude = RadarVak.NE[1] },
                            new Location() { Longitude = RadarVak.NW[0], Latitude = RadarVak.NW[1] },
                        };

                        MapPolyline Vak = new MapPolyline()
                        {
                            Locations = Vierkant,
                            Stroke = Brushes.Black,
                            StrokeThickness = 2,
                        };
                        // A ZIndex of 100 puts the outline above any layer children with a lower
                        // ZIndex.
                        MapLayer.SetZIndex(Vak, 100);
                        RadarZoekLaag.Children.Add(Vak);
                    }
                }
                else
                {
                    ProjectionInfo Wgs84 = KnownCoordinateSystems.Geographic.World.WGS1984;
                    ProjectionInfo Polar = ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");
                    // Noord and Oost give the cell centre, using the same formula as
                    // RadarWijzigenVak. Each corner is the centre shifted half a kilometre on both
                    // axes, which makes a one-kilometre square in polar coordinates. Each corner
                    // is reprojected to WGS84 on its own.
                    double Noord = (VakX * -1) - 3650.5;
                    double Oost = VakY + 0.5;
                    double NW1 = Noord - 0.5;
                    double NW2 = Oost - 0.5;
                    double SW1 = Noord - 0.5;
                    double SW2 = Oost + 0.5;
                    double SE1 = Noord + 0.5;
                    double SE2 = Oost + 0.5;
                    double NE1 = Noord + 0.5;
                    double NE2 = Oost - 0.5;
                    double[] NWStart = { NW2, NW1 };
                    double[] SWStart = { SW2, SW1 };
                    double[] SEStart = { SE2, SE1 };
                    double[] NEStart = { NE2, NE1 };
                    Reproject.ReprojectPoints(NWStart, new double[1], Polar, Wgs84, 0, 1);
                    Reproject.ReprojectPoints(SWStart, new double[1], Polar, Wgs84, 0, 1);
                    Reproject.ReprojectPoints(SEStart, new double[1], Polar, Wgs84, 0, 1);
                    Reproject.ReprojectPoints(NEStart, new double[1], Polar, Wgs84, 0, 1);
                    LocationCollection Vierkant = new LocationCollection() { new Location() { Longitude = NWStart[0], Latitude = NWStart[1] }, new Location() { Longitude = SWStart[0], Latitude = SWStart[1] }, new Location() { Longitude = SEStart[0], Latitude = SEStart[1] }, new Location() { Longitude = NEStart[0], Latitude = NEStart[1] }, new Location() { Longitude = NWStart[0], Latitude = NWStart[1] } };
                    MapPolyline Vak = new MapPolyline()
                    {
                        Locations = Vierkant,
                        Stroke = Brushes.Black,
                        StrokeThickness = 2,
                    };
                    MapLayer.SetZIndex(Vak, 100);
                    RadarZoekLaag.Children.Add(Vak);
                }
            }
        }

        /// <summary>
        /// Validates the requested radar search and starts loading. Being async void, it hands
        /// control back to the dispatcher while a message dialog is awaited. The checks run in
        /// order and only the first failing one shows a message: start before the dataset, end
        /// after Dataset.WebDatumEind, end before start, span too long, then grid too large.
        /// </summary>
        private async void RadarZoeken(object sender, EventArgs e)
        {
            int Raster;
            int.TryParse(ViewModel.RadarInstellingen.Raster, out Raster);
            // The grid limit is 15 cells, raised to 999 when a LokaleDirectory is set.
            int MaximumGrootte = 15;
            if(!string.IsNullOrWhiteSpace(ViewModel.Instellingen.LokaleDirectory))
            {
                MaximumGrootte = 999;
            }
            // An even Raster is raised to the next odd number and written back before the size
            // check, so 4 becomes 5. A value that fails to parse becomes 0 and then 1.
            int Oneven = Raster % 2;
            if(Oneven.Equals(0))
            {
                Raster += 1;
                ViewModel.RadarInstellingen.Raster = Raster.ToString();
            }
            if(ViewModel.RadarInstellingen.DatumBegin < ViewModel.Instellingen.Dataset.DatumBegin)
            {
                await ShowMessage("RADARGEGEVENS INLEZEN", "Radargegevens zijn beschikbaar vanaf " + ViewModel.Instellingen.Dataset.DatumBegin.ToString("dd/MM/yyyy") + ".", MessageDialogStyle.Affirmative);
            }
            else if(ViewModel.RadarInstellingen.DatumEind > ViewModel.Instellingen.Dataset.WebDatumEind)
            {
                await ShowMessage("RADARGEGEVENS INLEZEN", "Radargegevens zijn beschikbaar tot en met " + ViewModel.Instellingen.Dataset.WebDatumEind.ToString("dd/MM/yyyy") + ".", MessageDialogStyle.Affirmative);
            }
            else if(ViewModel.RadarInstellingen.DatumEind < ViewModel.RadarInstellingen.DatumBegin)
            {
                await ShowMessage("RADARGEGEVENS INLEZEN", "Ongeldige begin en eind datum.", MessageDialogStyle.Affirmative);
            }
            else if(((((ViewModel.RadarInstellingen.DatumEind.AddDays(-1).Year * 12) + ViewModel.RadarInstellingen.DatumEind.AddDays(-1).Month) + 1) - ((ViewModel.RadarInstellingen.DatumBegin.Year * 12) + ViewModel.RadarInstellingen.DatumBegin.Month)) > 2 && string.IsNullOrWhiteSpace(ViewModel.Instellingen.LokaleDirectory))
            {
                await ShowMessage("RADARGEGEVENS INLEZEN", "Kies een kortere periode (maximaal 2 kalendermaanden).", MessageDialogStyle.Affirmative);
            }
            else if(Raster > MaximumGrootte)
            {
                await ShowMessage("RADARGEGEVENS INLEZEN", "Kies een kleinere rastergrootte (maximaal " + MaximumGrootte.ToString() + ").", MessageDialogStyle.Affirmative);
            }
            else
            {
                Properties.Settings.Default.AantalMetingen += 1;
                int TijdsafstandMinuten = 5;
                // The slider counts 5-minute frames from DatumBegin to DatumEind plus one day,
                // minus one so that it runs from index 0. When both dates are midnight of the same
                // day, 1440 / 5 = 288 frames give indices 0 to 287.
                RadarTijdSlider.Maximum = ((ViewModel.RadarInstellingen.DatumEind.AddDays(1) - ViewModel.RadarInstellingen.DatumBegin).TotalMinutes / TijdsafstandMinuten) - 1;
                RadarVergrendelen(sender, e);
                ViewModel.RadarInstellingen.Tijdstip = 0;
                RadarTijd.Content = ViewModel.RadarInstellingen.DatumBegin.ToString("yyyy-MM-dd HH:mm") + " UTC";
                // RadarVakken is emptied before the worker starts, so MiddenVakTekenen uses the
                // computed outline until the list is filled again.
                ViewModel.RadarInstellingen.RadarVakken.Clear();
                // Each 12 hours of the period gets one visible width of the surrounding
                // ScrollViewer. A 48-hour period makes both canvases four viewport widths wide,
                // while 12 hours or less fits exactly one width.
                if((ViewModel.RadarInstellingen.DatumEind.AddDays(1) - ViewModel.RadarInstellingen.DatumBegin).TotalHours > 12)
                {
                    RadarVerloopCanvas.Width = (RadarVerloopCanvas.Parent as ScrollViewer).ActualWidth * (ViewModel.RadarInstellingen.DatumEind.AddDays(1) - ViewModel.RadarInstellingen.DatumBegin).TotalHours / 12;
                    RegenmeterVerloopCanvas.Width = (RegenmeterVerloopCanvas.Parent as ScrollViewer).ActualWidth * (ViewModel.RadarInstellingen.DatumEind.AddDays(1) - ViewModel.RadarInstellingen.DatumBegin).TotalHours / 12;
                }
                else
                {
                    RadarVerloopCanvas.Width = (RadarVerloopCanvas.Parent as ScrollViewer).ActualWidth;
                    RegenmeterVerloopCanvas.Width = (RegenmeterVerloopCanvas.Parent as ScrollViewer).ActualWidth;
                }

                // File.AppendText creates the log file if it is absent. The using block closes it
                // before the worker starts.
                using(StreamWriter Logbestand = File.AppendText(LogPad))
                {
                    Logbestand.WriteLine("radergegevens inlezen gestart");
                }
                // The progress dialog is kept in the VoortgangsDialoog field so it stays reachable
                // after this method returns.
                VoortgangsDialoog = await ShowProgressMessage("RADARGEGEVENS INLEZEN", "Bezig met het inlezen van radargegevens.");
                // RadarVakkenLaden runs on a thread-pool thread. Because the worker is created on
                // the UI thread, RunWorkerCompleted raises RadarVakkenLadenCompleet back on that
                // thread. Both handlers are attached before RunWorkerAsync is called.
                BackgroundWorker RadarVakkenLadenThread = new BackgroundWorker() { WorkerReportsProgress = false };
                RadarVakkenLadenThread.DoWork += new DoWorkEventHandler(RadarVakkenLaden);
                RadarVakkenLadenThread.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RadarVakkenLadenCompleet);
                RadarVakkenLadenThread.RunWorkerAsync();
            }
        }
    }
}
