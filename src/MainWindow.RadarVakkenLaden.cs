/*
 * Loads a square block of 1 km radar cells around a configured point and turns each cell's
 * 5-minute rainfall values into series that can be drawn and coloured on the map. RadarVakkenLaden
 * has the signature of a background-worker DoWork handler: it reads each cell's monthly text files
 * from a local folder, a temp cache or the web, builds forward rolling sums for ten durations and
 * appends a RadarVak per cell. RadarVakkenLadenCompleet closes the progress dialog and handles
 * start-up state, then calls RadarZoekenTekenen. RadarZoekenTekenen rebuilds the map layer from
 * ViewModel.RadarInstellingen.RadarVakken, the list the loader fills.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Maps.MapControl.WPF;
using MahApps.Metro.Controls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Data;
using RestSharp;
using MahApps.Metro.Controls.Dialogs;
using System.Runtime.InteropServices;
using ValneMex.Properties;
using Control = System.Windows.Forms.Control;
using Form = System.Windows.Forms.Form;
using Path = System.IO.Path;
using Binding = System.Windows.Data.Binding;
using DotSpatial.Projections;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Media;
using Newtonsoft.Json;
using System.Data;
using NGif;
using Microsoft.Win32;
using System.Management;
using System.Timers;

namespace ValneMex
{
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Walks the cells row by row and appends one RadarVak per cell to RadarVakken, without
        /// clearing that list here; progress goes to VoortgangsDialoog.
        /// </summary>
        private void RadarVakkenLaden(object sender, DoWorkEventArgs e)
        {
            // Only the space character separates values; RemoveEmptyEntries drops the empty pieces
            // that repeated spaces leave.
            var rasterdelers = new[] { ' ' };

            var wgs84 = KnownCoordinateSystems.Geographic.World.WGS1984;
            // Polar stereographic grid with the ellipsoid axes given in kilometres, so projected
            // coordinates are in km and one grid unit is one km.
            var polar = ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");

            // Invariant culture means a decimal point is expected; a value that fails to parse
            // leaves 0.
            double.TryParse(ViewModel.RadarInstellingen.Breedtegraad, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var breedtegraad);
            double.TryParse(ViewModel.RadarInstellingen.Lengtegraad, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var lengtegraad);
            // Stored as [x, y] = [longitude, latitude] for ReprojectPoints; after reprojection
            // lokatie[0] is the polar easting and lokatie[1] the northing, both in km, and the
            // one-element array is the z value.
            var lokatie = new double[2];
            lokatie[0] = lengtegraad;
            lokatie[1] = breedtegraad;
            Reproject.ReprojectPoints(lokatie, new double[1], wgs84, polar, 0, 1);

            // An unparseable Raster becomes 0; (0 − 1) / 2 truncates to 0 in C#, so the loops
            // still visit one cell.
            int.TryParse(ViewModel.RadarInstellingen.Raster, out var raster);

            var voortgangStap = 0;
            // Usage counters: the span is rounded up to whole days, so 1 Jan to 3 Jan 12:00 (2.5
            // days) adds 3.
            Settings.Default.DownloadDagen += (int)Math.Ceiling((ViewModel.RadarInstellingen.DatumEind - ViewModel.RadarInstellingen.DatumBegin).TotalDays);
            Settings.Default.DownloadKM += raster * raster;

            // Row index x is the distance in km below northing −3650; e.g. northing −4200.3 gives
            // |−550.3| = 550.3, floor 550, and with raster 3 the rows 549..551.
            for (var x = (int)Math.Floor(Math.Abs(lokatie[1] + 3650)) - (raster - 1) / 2; x <= Math.Floor(Math.Abs(lokatie[1] + 3650)) + (raster - 1) / 2; x++)
            {
                // Column index y is the floored easting, with the same half-width, so raster 5
                // gives five columns from y − 2 to y + 2.
                for (var y = (int)Math.Floor(lokatie[0]) - (raster - 1) / 2; y <= Math.Floor(lokatie[0]) + (raster - 1) / 2; y++)
                {
                    // Fraction of cells done before this one, from 0 up to (n − 1)/n.
                    VoortgangsDialoog.SetProgress((double)voortgangStap / (raster * raster));

                    // neerslagen keeps the raw 5-minute values; each Nxx list gets a rolling sum
                    // over xx minutes.
                    var neerslagen = new List<double>();
                    var N10 = new List<double>();
                    var N15 = new List<double>();
                    var N30 = new List<double>();
                    var N60 = new List<double>();
                    var N120 = new List<double>();
                    var N180 = new List<double>();
                    var N360 = new List<double>();
                    var N720 = new List<double>();
                    var N1440 = new List<double>();
                    var N2880 = new List<double>();
                    // "x_y" names the cell's file in every month folder.
                    var vakcode = x + "_" + y;
                    var gemeente = ViewModel.Gemeenten.Where(Parameter => Parameter.RadarVakken.Where(SubParameter => SubParameter.X.Equals(x) && SubParameter.Y.Equals(y)).Count() > 0).FirstOrDefault();

                    var pad = string.Empty;
                    var response = string.Empty;
                    try
                    {
                        // With a local directory nothing is downloaded: a missing file leaves
                        // response empty, so the cell becomes all zeros. Otherwise the temp cache
                        // is tried, then WebCode/year/month/x_y.txt, with the month not
                        // zero-padded.
                        if (!string.IsNullOrWhiteSpace(ViewModel.Instellingen.LokaleDirectory))
                        {
                            pad = Path.Combine(ViewModel.Instellingen.LokaleDirectory, ViewModel.Instellingen.Dataset.Code, ViewModel.RadarInstellingen.DatumBegin.Year.ToString(), ViewModel.RadarInstellingen.DatumBegin.Month.ToString(), vakcode + ".txt");
                            if (File.Exists(pad)) response = File.ReadAllText(pad);
                        }
                        else
                        {
                            pad = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "temp", ViewModel.Instellingen.Dataset.Code, ViewModel.RadarInstellingen.DatumBegin.Year.ToString(), ViewModel.RadarInstellingen.DatumBegin.Month.ToString(), vakcode + ".txt");
                            if (File.Exists(pad)) response = File.ReadAllText(pad);
                            else using (WebClient client = new WebClient()) response = client.DownloadString(ViewModel.Instellingen.Dataset.WebCode + "/" + ViewModel.RadarInstellingen.DatumBegin.Year.ToString() + "/" + ViewModel.RadarInstellingen.DatumBegin.Month.ToString() + "/" + vakcode + ".txt");
                        }

                        // Inverts the row index: x = 550 gives −550 − 3650.5 = −4200.5, the middle
                        // of the km band −4201..−4200 holding northing −4200.3; y = 12 gives
                        // easting 12.5.
                        var middenX = x * -1 - 3650.5;
                        var middenY = y + 0.5;
                        var nwX = middenX - 0.5;
                        var nwY = middenY - 0.5;
                        var swX = middenX - 0.5;
                        var swY = middenY + 0.5;
                        var seX = middenX + 0.5;
                        var seY = middenY + 0.5;
                        var neX = middenX + 0.5;
                        var neY = middenY - 0.5;

                        // Each corner is stored as [easting, northing] like lokatie, so after
                        // back-projection index 0 is longitude and index 1 latitude, the order
                        // RadarZoekenTekenen reads.
                        var hoekNW = new double[2];
                        var hoekSW = new double[2];
                        var hoekSE = new double[2];
                        var hoekNE = new double[2];
                        hoekNW[0] = nwY;
                        hoekNW[1] = nwX;
                        hoekSW[0] = swY;
                        hoekSW[1] = swX;
                        hoekSE[0] = seY;
                        hoekSE[1] = seX;
                        hoekNE[0] = neY;
                        hoekNE[1] = neX;

                        Reproject.ReprojectPoints(hoekNW, new double[1], polar, wgs84, 0, 1);
                        Reproject.ReprojectPoints(hoekSW, new double[1], polar, wgs84, 0, 1);
                        Reproject.ReprojectPoints(hoekSE, new double[1], polar, wgs84, 0, 1);
                        Reproject.ReprojectPoints(hoekNE, new double[1], polar, wgs84, 0, 1);

                        var waarden = response.Split(rasterdelers, StringSplitOptions.RemoveEmptyEntries);

                        // Values in each file are counted from the first slot of its month, so
                        // reading starts at the 1st of the month containing DatumBegin minus 2
                        // days. Because tijdstip starts on a month boundary, the check below always
                        // reloads the file on the first pass.
                        var tijdstip = new DateTime(ViewModel.RadarInstellingen.DatumBegin.AddDays(-2).Year, ViewModel.RadarInstellingen.DatumBegin.AddDays(-2).Month, 1);
                        // Index into waarden for the current slot; it restarts at 0 whenever a new
                        // month file is loaded.
                        var waardeteller = 0;
                        // Slots run up to, but not including, DatumEind plus one day.
                        while (tijdstip < ViewModel.RadarInstellingen.DatumEind.AddDays(1))
                        {
                            // A slot whose predecessor 5 minutes earlier falls in another month is
                            // the first slot of a month (00:00 on the 1st), so that month's file
                            // is read with the same path rules as before.
                            if (!tijdstip.AddMinutes(-5).Month.Equals(tijdstip.Month))
                            {
                                response = string.Empty;
                                if (!string.IsNullOrWhiteSpace(ViewModel.Instellingen.LokaleDirectory))
                                {
                                    pad = Path.Combine(ViewModel.Instellingen.LokaleDirectory, ViewModel.Instellingen.Dataset.Code, tijdstip.Year.ToString(), tijdstip.Month.ToString(), vakcode + ".txt");
                                    if (File.Exists(pad)) response = File.ReadAllText(pad);
                                }
                                else
                                {
                                    pad = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "temp", ViewModel.Instellingen.Dataset.Code, tijdstip.Year.ToString(), tijdstip.Month.ToString(), vakcode + ".txt");
                                    if (File.Exists(pad)) response = File.ReadAllText(pad);
                                    else using (WebClient client = new WebClient()) response = client.DownloadString(ViewModel.Instellingen.Dataset.WebCode + "/" + tijdstip.Year.ToString() + "/" + tijdstip.Month.ToString() + "/" + vakcode + ".txt");
                                }

                                waarden = response.Split(rasterdelers, StringSplitOptions.RemoveEmptyEntries);
                                waardeteller = 0;
                            }
                            // A missing trailing value, an unparseable one (TryParse leaves 0) or
                            // one above 500000 all count as 0.
                            var waarde = 0d;
                            if (waarden.Length > waardeteller)
                            {
                                double.TryParse(waarden[waardeteller], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out waarde);
                                if (waarde > 500000) waarde = 0d;
                            }
                            else waarde = 0d;
                            // A negative value stands for a run of |waarde| dry 5-minute slots.
                            // Each slot advances tijdstip and adds a zero, so -12 covers one hour.
                            if (waarde < 0)
                            {
                                for (var i = 0; i < Math.Abs(waarde); i++)
                                {
                                    // Only slots in the range [DatumBegin − 2 days, DatumEind + 1
                                    // day) are stored. Earlier slots of the first month are read
                                    // and skipped, but tijdstip still advances.
                                    if (tijdstip >= ViewModel.RadarInstellingen.DatumBegin.AddDays(-2) && tijdstip < ViewModel.RadarInstellingen.DatumEind.AddDays(1))
                                    {
                                        neerslagen.Add(0);
                                        N2880.Add(0);
                                        N1440.Add(0);
                                        N720.Add(0);
                                        N360.Add(0);
                                        N180.Add(0);
                                        N120.Add(0);
                                        N60.Add(0);
                                        N30.Add(0);
                                        N15.Add(0);
                                        N10.Add(0);
                                    }
                                    tijdstip = tijdstip.AddMinutes(5);
                                }
                            }
                            else
                            {
                                if (tijdstip >= ViewModel.RadarInstellingen.DatumBegin.AddDays(-2) && tijdstip < ViewModel.RadarInstellingen.DatumEind.AddDays(1))
                                {
                                    neerslagen.Add(waarde);
                                    N2880.Add(waarde);
                                    N1440.Add(waarde);
                                    N720.Add(waarde);
                                    N360.Add(waarde);
                                    N180.Add(waarde);
                                    N120.Add(waarde);
                                    N60.Add(waarde);
                                    N30.Add(waarde);
                                    N15.Add(waarde);
                                    N10.Add(waarde);

                                    // The new value is added to the previous 575 entries, so each
                                    // N2880 entry becomes the sum of its own slot and the 575
                                    // after it, 576 slots or 48 h. The > 0 test leaves index 0
                                    // out; that entry lies in the lead-in removed below.
                                    for (var i = 1; i < 2 * 12 * 24; i++)
                                    {
                                        if ((N2880.Count - i - 1) > 0) N2880[N2880.Count - i - 1] += waarde;
                                    }

                                    // 288 slots make 24 h; the shorter lists below use 144, 72,
                                    // 36, 24, 12, 6, 3 and 2 slots.
                                    for (var i = 1; i < 12 * 24; i++)
                                    {
                                        if ((N1440.Count - i - 1) > 0) N1440[N1440.Count - i - 1] += waarde;
                                    }

                                    for (var i = 1; i < 12 * 12; i++)
                                    {
                                        if ((N720.Count - i - 1) > 0) N720[N720.Count - i - 1] += waarde;
                                    }

                                    for (var i = 1; i < 6 * 12; i++)
                                    {
                                        if ((N360.Count - i - 1) > 0) N360[N360.Count - i - 1] += waarde;
                                    }

                                    for (var i = 1; i < 3 * 12; i++)
                                    {
                                        if ((N180.Count - i - 1) > 0) N180[N180.Count - i - 1] += waarde;
                                    }

                                    for (var i = 1; i < 2 * 12; i++)
                                    {
                                        if ((N120.Count - i - 1) > 0) N120[N120.Count - i - 1] += waarde;
                                    }

                                    // Example: a value at 10:55 is also added to the entries 10:00
                                    // to 10:50, so N60 at 10:00 holds 10:00 to 10:55.
                                    for (var i = 1; i < 12; i++)
                                    {
                                        if ((N60.Count - i - 1) > 0) N60[N60.Count - i - 1] += waarde;
                                    }

                                    for (var i = 1; i < 6; i++)
                                    {
                                        if ((N30.Count - i - 1) > 0) N30[N30.Count - i - 1] += waarde;
                                    }

                                    for (var i = 1; i < 3; i++)
                                    {
                                        if ((N15.Count - i - 1) > 0) N15[N15.Count - i - 1] += waarde;
                                    }

                                    // With a window of two slots only the previous entry is
                                    // raised: N10 at 10:00 holds 10:00 plus 10:05.
                                    for (var i = 1; i < 2; i++)
                                    {
                                        if ((N10.Count - i - 1) > 0) N10[N10.Count - i - 1] += waarde;
                                    }
                                }
                                // Only non-negative values advance tijdstip here; runs advance it
                                // inside the loop above.
                                tijdstip = tijdstip.AddMinutes(5);
                            }
                            waardeteller++;
                        }

                        // Drops the 576-slot (2-day) lead-in from every list, so when DatumBegin
                        // falls on midnight each list starts at DatumBegin and all eleven keep
                        // equal lengths.
                        neerslagen.RemoveRange(0, 2 * 12 * 24);
                        N10.RemoveRange(0, 2 * 12 * 24);
                        N15.RemoveRange(0, 2 * 12 * 24);
                        N30.RemoveRange(0, 2 * 12 * 24);
                        N60.RemoveRange(0, 2 * 12 * 24);
                        N120.RemoveRange(0, 2 * 12 * 24);
                        N180.RemoveRange(0, 2 * 12 * 24);
                        N360.RemoveRange(0, 2 * 12 * 24);
                        N720.RemoveRange(0, 2 * 12 * 24);
                        N1440.RemoveRange(0, 2 * 12 * 24);
                        N2880.RemoveRange(0, 2 * 12 * 24);

                        // Stored data reach DatumEind plus one day, so sums up to 24 h starting at
                        // or before DatumEind see their full window, while 48 h sums near the end
                        // include only what was loaded.
                        ViewModel.RadarInstellingen.RadarVakken.Add(new RadarVak { NW = hoekNW, SW = hoekSW, SE = hoekSE, NE = hoekNE, X = x, Y = y, Neerslagen = neerslagen, N10 = N10, N15 = N15, N30 = N30, N60 = N60, N120 = N120, N180 = N180, N360 = N360, N720 = N720, N1440 = N1440, N2880 = N2880 });
                    }
                    catch (WebException)
                    {
                        // A failed download still adds an entry, keeping one RadarVak per visited
                        // cell; other exceptions leave the handler and reach
                        // RadarVakkenLadenCompleet as e.Error.
                        ViewModel.RadarInstellingen.RadarVakken.Add(new RadarVak());
                    }
                    catch (FileNotFoundException)
                    {
                        ViewModel.RadarInstellingen.RadarVakken.Add(new RadarVak());
                    }
                    // Counted after success and after the two caught failures, so progress covers
                    // every visited cell.
                    voortgangStap++;
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole search layer from scratch: outline, shading mask, one coloured
        /// polygon per loaded cell, then the other overlays.
        /// </summary>
        private void RadarZoekenTekenen(object sender, EventArgs e)
        {
            RadarZoekLaag.Children.Clear();
            var afsluiting = new MapPolyline
            {
                Locations = ViewModel.RadarInstellingen.Hoeken,
                Stroke = Brushes.Black,
                StrokeThickness = 2d
            };
            // Z-index 100 keeps the outline above the cell polygons added later.
            System.Windows.Controls.Panel.SetZIndex(afsluiting, 100);
            RadarZoekLaag.Children.Add(afsluiting);

            // Shades the masked area at a quarter of black.
            var masker = new MapPolygon
            {
                Locations = ViewModel.RadarInstellingen.Masker,
                Fill = Brushes.Black,
                Opacity = 0.25
            };
            RadarZoekLaag.Children.Add(masker);

            foreach (var radarVak in ViewModel.RadarInstellingen.RadarVakken)
            {
                // Only entries with positive X and Y are drawn, so a RadarVak left at its defaults
                // is drawn only if those defaults are positive.
                if (radarVak.X > 0 && radarVak.Y > 0)
                {
                    var neerslagLaagPolygonCoordinaten = new LocationCollection
                    {
                        new Location(){Longitude = radarVak.NW[0], Latitude = radarVak.NW[1] },
                        new Location(){Longitude = radarVak.SW[0], Latitude = radarVak.SW[1] },
                        new Location(){Longitude = radarVak.SE[0], Latitude = radarVak.SE[1] },
                        new Location(){Longitude = radarVak.NE[0], Latitude = radarVak.NE[1] }
                    };

                    var neerslagLaagPolygon = new MapPolygonExtended
                    {
                        Locations = neerslagLaagPolygonCoordinaten,
                        StrokeThickness = 1d,
                        Stroke = Brushes.LightGray
                    };

                    // RadarKleurConverter receives the values in the order the bindings are added:
                    // filter, unit, time, legend, then the series, so changing that order changes
                    // what the converter reads at each position.
                    var neerslagKleurenEigenschapCombinator = new MultiBinding { Converter = new RadarKleurConverter(), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                    // Bindings without a Source resolve against the polygon's inherited
                    // DataContext, so the colour follows the shared RadarInstellingen values.
                    neerslagKleurenEigenschapCombinator.Bindings.Add(new Binding() { Path = new PropertyPath("RadarInstellingen.ZoekFilter"), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    neerslagKleurenEigenschapCombinator.Bindings.Add(new Binding() { Path = new PropertyPath("RadarInstellingen.Eenheid"), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    neerslagKleurenEigenschapCombinator.Bindings.Add(new Binding() { Path = new PropertyPath("RadarInstellingen.Tijdstip"), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    neerslagKleurenEigenschapCombinator.Bindings.Add(new Binding() { Path = new PropertyPath("RadarInstellingen.NeerslagLegenda"), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    // These bindings point at the cell itself; N120 and N2880 are not passed to
                    // the converter.
                    neerslagKleurenEigenschapCombinator.Bindings.Add(new Binding() { Source = radarVak, Path = new PropertyPath("Neerslagen")  });
                    neerslagKleurenEigenschapCombinator.Bindings.Add(new Binding() { Source = radarVak, Path = new PropertyPath("N10") });
                    neerslagKleurenEigenschapCombinator.Bindings.Add(new Binding() { Source = radarVak, Path = new PropertyPath("N15") });
                    neerslagKleurenEigenschapCombinator.Bindings.Add(new Binding() { Source = radarVak, Path = new PropertyPath("N30") });
                    neerslagKleurenEigenschapCombinator.Bindings.Add(new Binding() { Source = radarVak, Path = new PropertyPath("N60") });
                    neerslagKleurenEigenschapCombinator.Bindings.Add(new Binding() { Source = radarVak, Path = new PropertyPath("N180") });
                    neerslagKleurenEigenschapCombinator.Bindings.Add(new Binding() { Source = radarVak, Path = new PropertyPath("N360") });
                    neerslagKleurenEigenschapCombinator.Bindings.Add(new Binding() { Source = radarVak, Path = new PropertyPath("N720") });
                    neerslagKleurenEigenschapCombinator.Bindings.Add(new Binding() { Source = radarVak, Path = new PropertyPath("N1440") });
                    BindingOperations.SetBinding(neerslagLaagPolygon, MapPolygonExtended.FillProperty, neerslagKleurenEigenschapCombinator);

                    var neerslagOpaciteteitBinding = new Binding()
                    {
                        Path = new PropertyPath("RadarInstellingen.NeerslagLegenda.Opacity"),
                        Mode = BindingMode.OneWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    };
                    // Opacity follows the legend's setting for every cell.
                    BindingOperations.SetBinding(neerslagLaagPolygon, OpacityProperty, neerslagOpaciteteitBinding);

                    RadarZoekLaag.Children.Add(neerslagLaagPolygon);
                }
            }

            // Drawn after the cells, so these overlays come later in the layer's children.
            MiddenVakTekenen();
            SelectieVakTekenen();
            RegenmeterTekenen();
        }

        /// <summary>
        /// Runs after RadarVakkenLaden finishes, successfully or with an error.
        /// </summary>
        private async void RadarVakkenLadenCompleet(object sender, RunWorkerCompletedEventArgs e)
        {
            // The progress dialog is closed before any message so the two dialogs never overlap.
            await VoortgangsDialoog.CloseAsync();

            // On an error nothing is logged or redrawn and the start-up and offline flags stay as
            // they are.
            if (e.Error != null)
            {
                await ShowMessage("RADARGEGEVENS INLEZEN", "Er is een fout opgetreden bij het inlezen van radargegevens.");
                return;
            }

            // Appends to the log at LogPad; the file is opened and closed for this single line.
            using (StreamWriter logbestand = File.AppendText(LogPad))
            {
                logbestand.WriteLine("radarvakken laden compleet");
            }

            if (ArgumentStart)
            {
                // After a command-line start, a .valnemex argument only ends offline mode.
                // Otherwise a rainfall series given at start-up is read in.
                if ((System.Windows.Application.Current as App).Arguments.Contains(".valnemex")) Offline = false;

                else if (!string.IsNullOrWhiteSpace(NeerslagReeksPad)) NeerslagReeksInlezen(NeerslagReeksPad);

                // Cleared so the start-up arguments are handled only after the first load.
                ArgumentStart = false;
            }

            else if (Offline) Offline = false;

            // With rain gauge values present, any open BedekkingFactor window is closed before a
            // new one is shown, keeping at most one open.
            if (ViewModel.RadarInstellingen.RegenmeterWaarden.Count > 0)
            {
                if (BedekkingFactorWindow != null)
                {
                    BedekkingFactorWindow.Close();
                    BedekkingFactorWindow = null;
                }
                BedekkingFactorWindow = new BedekkingFactor() { Owner = this, DataContext = DataContext, Topmost = false };
                BedekkingFactorWindow.Show();
            }

            // Redraws the layer with the cells just loaded.
            RadarZoekenTekenen(this, new EventArgs());
        }
    }
}
