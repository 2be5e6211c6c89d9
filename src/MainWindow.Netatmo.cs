/*
 * Draws rain gauge stations as markers on a map layer and exports their rainfall figures, running
 * the long steps on a BackgroundWorker behind a progress dialog. Afstand computes a distance in
 * metres between two coordinates given as strings. NetatmoStationsTekenen rebuilds the layer: each
 * marker's tooltip is built from the municipality radar cells, and its fill, stroke and opacity
 * come from multi-bindings to the view model, the station and the station table.
 * NetatmoSamenvattingOpslaan and NetatmoDataDownloaden ask for a description, open a progress
 * dialog kept in VoortgangsDialoog and start a worker; its DoWork and completion handlers read
 * that field, so it must be set before the worker runs. The summary worker writes one spreadsheet
 * row per station through Excel interop and returns the description to its completion handler.
 */
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Maps.MapControl.WPF;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Excel = Microsoft.Office.Interop.Excel;
using Path = System.IO.Path;

namespace ValneMex
{
    public partial class MainWindow
    {
        /// <summary>
        /// Berekent de afstand tussen twee coördinaten
        /// </summary>
        public double Afstand(string Breedtegraad1, string Lengtegraad1, string Breedtegraad2, string Lengtegraad2)
        {
            // Omzetten string naar double voor coördinaten
            double.TryParse(Breedtegraad1, NumberStyles.Any, CultureInfo.InvariantCulture, out double Breedte1);
            // A failed parse leaves its coordinate at 0, so an unreadable value counts as 0
            // degrees rather than being rejected; the invariant culture means a point is the
            // decimal separator.
            double.TryParse(Lengtegraad1, NumberStyles.Any, CultureInfo.InvariantCulture, out double Lengte1);
            double.TryParse(Breedtegraad2, NumberStyles.Any, CultureInfo.InvariantCulture, out double Breedte2);
            double.TryParse(Lengtegraad2, NumberStyles.Any, CultureInfo.InvariantCulture, out double Lengte2);

            // Onderstaande code is afkomstig van
            // https://stackoverflow.com/questions/10198985/calculating-the-distance-between-2-latitudes-and-longitudes-that-are-saved-in-a

            double VerschilBreedte = (Breedte2 - Breedte1) / 180 * Math.PI;
            // Degrees become radians by dividing by 180 and multiplying by pi, e.g. a 0.5 degree
            // difference gives about 0.00873 rad.
            double VerschilLengte = (Lengte2 - Lengte1) / 180 * Math.PI;
            // Haversine term: it lies between 0 and 1 for valid input, and Atan2 of sqrt(Haversine)
            // and sqrt(1 - Haversine) gives the central angle in radians without the precision loss that Acos
            // has for short distances.
            double Haversine = (Math.Sin(VerschilBreedte / 2) * Math.Sin(VerschilBreedte / 2)) + Math.Cos(Breedte1 / 180 * Math.PI) * Math.Cos(Breedte2 / 180 * Math.PI) * (Math.Sin(VerschilLengte / 2) * Math.Sin(VerschilLengte / 2));
            double Hoek = 2 * Math.Atan2(Math.Sqrt(Haversine), Math.Sqrt(1 - Haversine));
            double EquatorStraal = 6378135; // equatorial
            double PoolStraal = 6356750; // polar

            // The earth radius is taken at the first latitude only, as the square root of
            // ((a*a*cos)^2 + (b*b*sin)^2) / ((a*cos)^2 + (b*sin)^2); at the equator this gives a,
            // about 6378135 m, at 52 degrees about 6365 km, and the result is that radius times
            // the angle in metres. Example: one degree of latitude along the equator gives about
            // 111.3 km.
            double Teller = Math.Pow((EquatorStraal * EquatorStraal * Math.Cos(Breedte1 / 180 * Math.PI)), 2) + Math.Pow((PoolStraal * PoolStraal * Math.Sin(Breedte1 / 180 * Math.PI)), 2);
            double Noemer = Math.Pow((EquatorStraal * Math.Cos(Breedte1 / 180 * Math.PI)), 2) + Math.Pow((PoolStraal * Math.Sin(Breedte1 / 180 * Math.PI)), 2);
            // The distance is in metres because both radii are in metres and Hoek is in radians;
            // two identical points give a Haversine of 0 and a distance of 0.
            return (Math.Sqrt(Teller / Noemer) * Hoek);
        }

        /// <summary>
        /// Netatmo stations tekenen op de kaart
        /// </summary>
        private void NetatmoStationsTekenen()
        {
            // Clearing first makes every call rebuild the layer from ViewModel.NetatmoStations, so
            // markers of stations no longer in the list disappear.
            NetatmoLaag.Children.Clear();

            // Een witte rechthoek tekenen die over de hele kaart gaat.
            // Op deze manier loopt de legenda niet achter de radar data vandaan
            Binding AchtergrondLegendaBinding = new Binding()
            {
                Path = new PropertyPath("RadarInstellingen.Opacity"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            Rectangle _Rectangle = new Rectangle()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Fill = Brushes.White
            };
            // The binding has no Source, so the path resolves against the DataContext the
            // rectangle inherits on the map layer.
            _Rectangle.SetBinding(OpacityProperty, AchtergrondLegendaBinding);
            // Z-index 0 keeps the background below every marker, whose z-index is always at least
            // 1.
            Panel.SetZIndex(_Rectangle, 0);
            NetatmoLaag.Children.Add(_Rectangle);

            foreach (NetatmoStation NetatmoStation in ViewModel.NetatmoStations)
            {
                // Dit dient te worden uitgevoerd op de main thread. Zie:
                // https://stackoverflow.com/questions/38846102/the-calling-thread-must-be-sta-while-using-microsoft-maps
                Dispatcher.Invoke(() =>
                {
                    // Tooltip text starts with number and ID, e.g. Nummer 7 and ID "abc" give "#7:
                    // abc".
                    string Omschrijving = "#" + NetatmoStation.Nummer + ": " + NetatmoStation.ID;
                    // Only stations with both X and Y above zero get radar cell and municipality
                    // lines; the others show only number, ID and rainfall.
                    if (NetatmoStation.X > 0 && NetatmoStation.Y > 0)
                    {
                        Omschrijving += " (" + NetatmoStation.X + NetatmoStation.Y + ")";

                        // Gemeente zoeken
                        Gemeente Gemeente = ViewModel.Gemeenten.Where((Gemeente Parameter) =>
                        {
                            // Picks the first municipality that has any radar cell with exactly
                            // this X and Y; the next lookup then takes the first matching cell
                            // inside it.
                            return Parameter.RadarVakken.Where((RadarVak SubParameter) =>
                            {
                                return SubParameter.X.Equals(NetatmoStation.X) && SubParameter.Y.Equals(NetatmoStation.Y);
                            }).Count() > 0;
                        }).FirstOrDefault();
                        if (Gemeente != null)
                        {
                            // Radarvak zoeken
                            RadarVak RadarVak = Gemeente.RadarVakken.Where((RadarVak Parameter) =>
                            {
                                return Parameter.X.Equals(NetatmoStation.X) && Parameter.Y.Equals(NetatmoStation.Y);
                            }).FirstOrDefault();
                            if (RadarVak != null)
                            {
                                string RadarVakOmschrijving = Gemeente.Omschrijving;
                                // The core name is added only when it has visible text, e.g.
                                // municipality "A" with core "B" gives "A (B)".
                                if (!string.IsNullOrWhiteSpace(RadarVak.Kern))
                                {
                                    RadarVakOmschrijving += " (" + RadarVak.Kern + ")";
                                }
                                Omschrijving += Environment.NewLine + RadarVakOmschrijving;
                            }
                        }
                    }
                    // Format "F" with the invariant culture gives two decimals with a point, so
                    // 3.456 becomes "3.46 mm".
                    Omschrijving += Environment.NewLine + NetatmoStation.Neerslag.ToString("F", CultureInfo.InvariantCulture) + " mm";
                    // A negative BedekkingFactor leaves the percentage out; 0 and above is shown,
                    // e.g. 85 gives " (85%)".
                    if (NetatmoStation.BedekkingFactor >= 0)
                    {
                        Omschrijving += " (" + NetatmoStation.BedekkingFactor + "%)";
                    }

                    Ellipse Marker = new Ellipse
                    {
                        Height = 25,
                        Width = 25,
                        ToolTip = Omschrijving,
                        StrokeThickness = 3
                    };
                    // Earlier stations in the list are drawn on top: with 3 stations the first
                    // gets z-index 3 and the last 1, all above the background at 0.
                    Panel.SetZIndex(Marker, ViewModel.NetatmoStations.Count - ViewModel.NetatmoStations.IndexOf(NetatmoStation));

                    // Opacity is computed from the legend opacity, resolved through the inherited
                    // DataContext, together with the station's Betrouwbaar flag, so a change to
                    // either updates the marker.
                    MultiBinding _BuiOpacityBinding = new MultiBinding()
                    {
                        Converter = new BuiOpacityConverter(),
                        Mode = BindingMode.OneWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    };
                    _BuiOpacityBinding.Bindings.Add(new Binding()
                    {
                        Path = new PropertyPath("RadarInstellingen.NeerslagLegenda.Opacity"),
                        Mode = BindingMode.OneWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });
                    _BuiOpacityBinding.Bindings.Add(new Binding()
                    {
                        Source = NetatmoStation,
                        Path = new PropertyPath("Betrouwbaar"),
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });
                    // Only stations with Tabel set get fill and dash-pattern bindings; the rest
                    // get no fill and a stroke of 2 instead of 3.
                    if (NetatmoStation.Tabel)
                    {
                        MultiBinding _BuiFillBinding = new MultiBinding()
                        {
                            Converter = new BuiKleurConverter(),
                            Mode = BindingMode.OneWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        };
                        _BuiFillBinding.Bindings.Add(new Binding()
                        {
                            Path = new PropertyPath("RadarInstellingen.NeerslagLegenda"),
                            Mode = BindingMode.OneWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        });
                        // Fill is recomputed when either the legend object or the station's
                        // Neerslag changes.
                        _BuiFillBinding.Bindings.Add(new Binding()
                        {
                            Source = NetatmoStation,
                            Path = new PropertyPath("Neerslag"),
                            Mode = BindingMode.TwoWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        });

                        MultiBinding _BuiStrokeArrayBinding = new MultiBinding()
                        {
                            Converter = new BuiStrokeArrayConverter(),
                            Mode = BindingMode.OneWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        };
                        // A binding with a Source but no Path passes the station object itself to
                        // the converter; that reference stays the same, so updates come from the
                        // other two inputs.
                        _BuiStrokeArrayBinding.Bindings.Add(new Binding()
                        {
                            Source = NetatmoStation
                        });
                        // With the table's SelectedItem as an input, the dash pattern is
                        // re-evaluated whenever the user selects another row.
                        _BuiStrokeArrayBinding.Bindings.Add(new Binding()
                        {
                            Source = NetatmoTabel,
                            Path = new PropertyPath("SelectedItem"),
                            Mode = BindingMode.TwoWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        });
                        _BuiStrokeArrayBinding.Bindings.Add(new Binding()
                        {
                            Source = NetatmoStation,
                            Path = new PropertyPath("Downloaden"),
                            Mode = BindingMode.TwoWay,
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        });

                        Marker.SetBinding(Ellipse.FillProperty, _BuiFillBinding);
                        Marker.SetBinding(Ellipse.StrokeDashArrayProperty, _BuiStrokeArrayBinding);
                    }
                    else
                    {
                        Marker.StrokeThickness = 2;
                    }

                    // Stroke is bound for every station, Tabel or not; a MultiBinding hands its
                    // values to the converter in the order the bindings are added, so reordering
                    // the Add calls below changes what the converter receives.
                    MultiBinding _BuiStrokeBinding = new MultiBinding()
                    {
                        Converter = new BuiStrokeConverter(),
                        Mode = BindingMode.OneWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    };
                    _BuiStrokeBinding.Bindings.Add(new Binding()
                    {
                        Source = NetatmoStation
                    });
                    _BuiStrokeBinding.Bindings.Add(new Binding()
                    {
                        Source = NetatmoTabel,
                        Path = new PropertyPath("SelectedItem"),
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });
                    _BuiStrokeBinding.Bindings.Add(new Binding()
                    {
                        Source = NetatmoStation,
                        Path = new PropertyPath("Downloaden"),
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });
                    _BuiStrokeBinding.Bindings.Add(new Binding()
                    {
                        Path = new PropertyPath("RadarInstellingen.NeerslagLegenda"),
                        Mode = BindingMode.OneWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });
                    Marker.SetBinding(Ellipse.StrokeProperty, _BuiStrokeBinding);
                    Marker.SetBinding(OpacityProperty, _BuiOpacityBinding);

                    // Coördinaten klaarzetten
                    double.TryParse(NetatmoStation.Breedtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out double Breedtegraad);
                    // Unparseable coordinates become 0, so such a station is placed at latitude 0,
                    // longitude 0 rather than skipped.
                    double.TryParse(NetatmoStation.Lengtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out double Lengtegraad);

                    // The marker is positioned by geographic Location, latitude first, and is
                    // added synchronously because Dispatcher.Invoke waits for this lambda.
                    NetatmoLaag.AddChild(Marker, new Location(Breedtegraad, Lengtegraad));
                });
            }
        }

        /// <summary>
        /// Downloaden van de Netatmo rainmeter data
        /// </summary>
        private async void NetatmoSamenvattingOpslaan()
        {
            // The output folder exists before any dialog opens, so the worker's save and the
            // completion handler, which opens this folder, can rely on it.
            if (!Directory.Exists(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "netatmo")))
            {
                Directory.CreateDirectory(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "netatmo"));
            }

            // Invoer voor omschrijving opvragen
            string Invoer = await DialogManager.ShowInputAsync(this, "NETATMO DATA DOWNLOADEN", "Geef een omschrijving op.");
            // Null means the input dialog was cancelled, and then nothing is started.
            if (Invoer != null)
            {
                // Het is nodig via ingestelde Dispatcher dit als een MetroProgressDialog om te gaan.
                await Dispatcher.BeginInvoke((Action)(async () =>
                {
                    // The lambda is async and cast to Action, so the outer await of BeginInvoke
                    // ends at this first await, not when the download ends.
                    ProgressDialogController Dialoog = await ShowProgressMessage("NETATMO DATA DOWNLOADEN", "Bezig met het downloaden van de Netatmo regenmeter data.");
                    // Stored before the worker starts, because DoWork reports progress through
                    // this field and the completion handler closes it.
                    VoortgangsDialoog = Dialoog;

                    // Downloaden regenmeter data in aparte thread uitvoeren.
                    BackgroundWorker _BackGroundWorker = new BackgroundWorker()
                    {
                        WorkerReportsProgress = true
                    };
                    _BackGroundWorker.DoWork += NetatmoSamenvattingDownloaden;
                    _BackGroundWorker.RunWorkerCompleted += NetatmoSamenvattingDownloadenCompleet;
                    // RunWorkerAsync returns at once and passes Invoer to DoWork as e.Argument;
                    // the outcome only arrives in the RunWorkerCompleted handler.
                    _BackGroundWorker.RunWorkerAsync(Invoer);
                }));
            }
        }

        /// <summary>
        /// Wordt uitgevoerd als de downloaden van Netatmo data klaar is.
        /// </summary>
        private async void NetatmoSamenvattingDownloadenCompleet(object sender, RunWorkerCompletedEventArgs e)
        {
            // Voortgangsdialoog sluiten
            await VoortgangsDialoog.CloseAsync();

            // A failed worker has no result, so the user is told instead.
            if (e.Error != null)
            {
                // Result is not read on this path, because RunWorkerCompletedEventArgs.Result
                // throws when Error is set.
                await ShowMessage("NETATMO DATA DOWNLOADEN", "Er is een fout opgetreden bij het opslaan van de samenvatting.", MessageDialogStyle.Affirmative);
                return;
            }

            string Omschrijving = e.Result as string;
            string Pad = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "netatmo");
            // UseShellExecute lets the shell open the folder in its file browser instead of trying
            // to run the path as a program.
            Process.Start(new ProcessStartInfo(Pad) { UseShellExecute = true });
        }

        /// <summary>
        /// Downloaden van de Netatmo rainmeter data
        /// </summary>
        private void NetatmoSamenvattingDownloaden(object sender, DoWorkEventArgs e)
        {
            // Omschrijving ophalen
            string Omschrijving = e.Argument as string;

            // Directory samenstellen
            string Pad = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "netatmo");

            // Datum tijd omzetten
            TimeZoneInfo Tijdzone = TimeZoneInfo.FindSystemTimeZoneById("W. Europe Standard Time");
            // FindSystemTimeZoneById throws when this Windows zone ID is not found; like any
            // exception in DoWork, it reaches the completion handler as e.Error.
            DateTime Tijd = TimeZoneInfo.ConvertTimeToUtc(ViewModel.NetatmoInstellingen.Datum, Tijdzone);

            int i = 0;
            // File name is the selected date as yyyyMMdd, an underscore, the description and
            // "_samenvatting.xlsx", e.g. description "test" gives yyyyMMdd_test_samenvatting.xlsx
            // in the output folder.
            string Bestand = Path.Combine(Pad, ViewModel.NetatmoInstellingen.Datum.ToString("yyyyMMdd") + "_" + Omschrijving + "_samenvatting.xlsx");

            // Excel openen
            ExcelApplicatie = new Excel.Application();
            // Excel runs hidden with alerts off, so SaveAs overwrites an existing file without a
            // prompt blocking the worker thread.
            ExcelApplicatie.Visible = false;
            ExcelApplicatie.DisplayAlerts = false;
            Excel.Workbook _Workbook = ExcelApplicatie.Workbooks.Add(Type.Missing);

            // Sheet aanmaken
            _Workbook.Worksheets.Add(After: _Workbook.Sheets[_Workbook.Sheets.Count]).Name = "Worksheet";
            // After the named sheet is added at the end, the sheet at position 1 is deleted, and
            // the sheet then at position 1 is the one written to.
            _Workbook.Worksheets[1].Delete();

            Excel.Worksheet Werkblad = _Workbook.Worksheets[1];
            // Row 1 holds column headers and row 2 units; station rows start at row 3, so these
            // column positions must match the writes in the loop.
            Werkblad.Cells[1, 1] = "ID";
            Werkblad.Cells[1, 2] = "vak";
            Werkblad.Cells[1, 3] = "gemeente";
            Werkblad.Cells[1, 4] = "kern";
            Werkblad.Cells[1, 5] = "lengtegraad";
            Werkblad.Cells[1, 6] = "breedtegraad";
            Werkblad.Cells[1, 7] = "meting";
            Werkblad.Cells[1, 8] = "radar";
            Werkblad.Cells[1, 9] = "factor";
            Werkblad.Cells[1, 10] = "5min";
            Werkblad.Cells[1, 11] = "15min";
            Werkblad.Cells[1, 12] = "30min";
            Werkblad.Cells[1, 13] = "60min";
            Werkblad.Cells[1, 14] = "120min";
            Werkblad.Cells[1, 15] = "180min";
            Werkblad.Cells[2, 7] = "mm";
            Werkblad.Cells[2, 8] = "mm";
            Werkblad.Cells[2, 9] = "-";
            Werkblad.Cells[2, 10] = "mm";
            Werkblad.Cells[2, 11] = "mm";
            Werkblad.Cells[2, 12] = "mm";
            Werkblad.Cells[2, 13] = "mm";
            Werkblad.Cells[2, 14] = "mm";
            Werkblad.Cells[2, 15] = "mm";

            int Teller = 0;
            // With no stations the loop body never runs, so the progress fraction Teller / Max is
            // never computed with Max 0.
            int Max = ViewModel.NetatmoStations.Count();
            foreach (NetatmoStation NetatmoStation in ViewModel.NetatmoStations)
            {
                // Voortgang weergeven
                VoortgangsDialoog.SetProgress((double)Teller / Max);

                // Zoek vak erbij en rond af op 5x5
                DotSpatial.Projections.ProjectionInfo Wereld = new DotSpatial.Projections.ProjectionInfo();
                // The source system is WGS 1984 geographic, in degrees.
                Wereld = DotSpatial.Projections.KnownCoordinateSystems.Geographic.World.WGS1984;
                // The target is a polar stereographic projection centred on the North Pole, true
                // to scale at 60 degrees north, with the ellipsoid axes in kilometres, so
                // projected coordinates come out in kilometres.
                DotSpatial.Projections.ProjectionInfo Radar = DotSpatial.Projections.ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");
                double Breedtegraad, Lengtegraad;
                double.TryParse(NetatmoStation.Breedtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out Breedtegraad);
                double.TryParse(NetatmoStation.Lengtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out Lengtegraad);

                // Let op: Breedtegraad en Lengtegraad zijn omgekeerd!
                double[] Coordinaten = new double[2] { Lengtegraad, Breedtegraad };
                // The array is transformed in place, from index 0 for one point with a single zero
                // height; afterwards Coordinaten[0] holds the projected x and Coordinaten[1] the
                // projected y.
                DotSpatial.Projections.Reproject.ReprojectPoints(Coordinaten, new double[1] { 0 }, Wereld, Radar, 0, 1);

                // Dit gaat om de offset van de radarwaarden en het controleren van de waarden
                double X = (int)Math.Floor(Math.Abs(Coordinaten[1] + 3650));
                // X comes from the projected y shifted by 3650, made positive and floored, and Y
                // is the floored projected x; e.g. a projected y of -3500.4 gives 149.6, so X is
                // 149, and a projected x of 120.9 gives Y 120.
                double Y = (int)Math.Floor(Coordinaten[0]);

                // Gemeente zoeken
                Gemeente Gemeente = ViewModel.Gemeenten.Where((Gemeente Parameter) =>
                {
                    // Same lookup as for the map tooltip: the first municipality with a cell at
                    // this X and Y, then its first such cell.
                    return Parameter.RadarVakken.Where((RadarVak SubParameter) =>
                    {
                        return SubParameter.X.Equals(X) && SubParameter.Y.Equals(Y);
                    }).Count() > 0;
                }).FirstOrDefault();
                // Columns 2 to 4 are filled only when a matching cell is found; every station
                // still gets a row, with those columns left blank otherwise.
                if (Gemeente != null)
                {
                    // Radarvak zoeken
                    RadarVak RadarVak = Gemeente.RadarVakken.Where((RadarVak Parameter) =>
                    {
                        return Parameter.X.Equals(X) && Parameter.Y.Equals(Y);
                    }).FirstOrDefault();
                    if (RadarVak != null)
                    {
                        Werkblad.Cells[3 + i, 2] = RadarVak.XY;
                        Werkblad.Cells[3 + i, 3] = Gemeente.Omschrijving;
                        Werkblad.Cells[3 + i, 4] = RadarVak.Kern;
                    }
                }

                // Row 3 + i keeps stations in list order directly under the units row.
                Werkblad.Cells[3 + i, 1] = NetatmoStation.ID;
                Werkblad.Cells[3 + i, 5] = NetatmoStation.Lengtegraad;
                Werkblad.Cells[3 + i, 6] = NetatmoStation.Breedtegraad;
                // Numbers are written as invariant-culture strings, so they always use a point as
                // decimal separator, whatever the system locale.
                Werkblad.Cells[3 + i, 7] = NetatmoStation.Neerslag.ToString(CultureInfo.InvariantCulture);
                // The radar column stays empty for a station without a radar value.
                if (NetatmoStation.RadarNeerslag.HasValue)
                {
                    Werkblad.Cells[3 + i, 8] = NetatmoStation.RadarNeerslag.Value.ToString(CultureInfo.InvariantCulture);
                }
                Werkblad.Cells[3 + i, 9] = NetatmoStation.BedekkingFactor;
                Werkblad.Cells[3 + i, 10] = NetatmoStation.M5.ToString(CultureInfo.InvariantCulture);
                Werkblad.Cells[3 + i, 11] = NetatmoStation.M15.ToString(CultureInfo.InvariantCulture);
                Werkblad.Cells[3 + i, 12] = NetatmoStation.M30.ToString(CultureInfo.InvariantCulture);
                Werkblad.Cells[3 + i, 13] = NetatmoStation.M60.ToString(CultureInfo.InvariantCulture);
                Werkblad.Cells[3 + i, 14] = NetatmoStation.M120.ToString(CultureInfo.InvariantCulture);
                Werkblad.Cells[3 + i, 15] = NetatmoStation.M180.ToString(CultureInfo.InvariantCulture);

                // i sets the sheet row and Teller the progress fraction; both rise once per
                // station.
                i++;
                Teller++;
            }
            Werkblad = null;

            // A save or close failure is kept until Excel has been closed, and then thrown so the
            // completion handler reports it.
            Exception OpslaanFout = null;
            try
            {
                // SaveAs runs before Close, and any failure in either skips the workbook release
                // and is kept in OpslaanFout.
                _Workbook.SaveAs(Bestand, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                _Workbook.Close(null, null, null);
                // Releasing the workbook's COM wrapper keeps it from holding the Excel process
                // open; this only runs when save and close succeeded.
                Marshal.ReleaseComObject(_Workbook);
                _Workbook = null;
            }
            catch (Exception Fout)
            {
                OpslaanFout = Fout;
            }

            // Excel afsluiten
            try
            {
                // Quit runs even after a save failure; errors here are swallowed so they cannot
                // replace the save error.
                ExcelApplicatie.Quit();
                Marshal.ReleaseComObject(ExcelApplicatie);
                ExcelApplicatie = null;
            }
            catch (Exception)
            {
            }

            // Two collect-and-wait rounds finalise remaining COM wrappers, such as the sheet and
            // cell objects touched in the loop, so the hidden Excel process can exit.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();

            if (OpslaanFout != null)
            {
                // Rethrowing from DoWork makes BackgroundWorker hand the exception to the
                // completion handler as e.Error.
                throw OpslaanFout;
            }

            // On success the description becomes the worker result for the completion handler.
            e.Result = Omschrijving;
        }

        /// <summary>
        /// Downloaden van de Netatmo rainmeter data
        /// </summary>
        private async void NetatmoDataDownloaden(object sender, RoutedEventArgs e)
        {
            // Duur is clamped to 1..72 before anything else: 100 becomes 72 and 0 becomes 1.
            if (ViewModel.NetatmoInstellingen.Duur > 72)
            {
                ViewModel.NetatmoInstellingen.Duur = 72;
            }
            if (ViewModel.NetatmoInstellingen.Duur < 1)
            {
                ViewModel.NetatmoInstellingen.Duur = 1;
            }
            // Nothing happens unless at least one station has Downloaden set.
            if (ViewModel.NetatmoStations.Where(Parameter => Parameter.Downloaden).Count() > 0)
            {
                if (!Directory.Exists(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "netatmo")))
                {
                    Directory.CreateDirectory(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "netatmo"));
                }

                // Invoer voor omschrijving opvragen
                string Invoer = await DialogManager.ShowInputAsync(this, "NETATMO DATA DOWNLOADEN", "Geef een omschrijving op.");
                if (Invoer != null)
                {
                    // Het is nodig via ingestelde Dispatcher dit als een MetroProgressDialog om te gaan.
                    await Dispatcher.BeginInvoke((Action)(async () =>
                    {
                        // As above, awaiting BeginInvoke outside ends at this await; the progress
                        // dialog opens before the worker starts.
                        ProgressDialogController Dialoog = await ShowProgressMessage("NETATMO DATA DOWNLOADEN", "Bezig met het downloaden van de Netatmo regenmeter data.");
                        // Set before RunWorkerAsync, because the worker and
                        // NetatmoDownloadenCompleet both use this field.
                        VoortgangsDialoog = Dialoog;

                        // Downloaden regenmeter data in aparte thread uitvoeren.
                        BackgroundWorker _BackGroundWorker = new BackgroundWorker()
                        {
                            WorkerReportsProgress = true
                        };
                        _BackGroundWorker.DoWork += NetatmoDownloaden;
                        _BackGroundWorker.RunWorkerCompleted += NetatmoDownloadenCompleet;
                        // The description goes to NetatmoDownloaden as e.Argument, and
                        // NetatmoDownloadenCompleet handles the result or error.
                        _BackGroundWorker.RunWorkerAsync(Invoer);
                    }));
                }
            }
        }

        /// <summary>
        /// Wordt uitgevoerd als de downloaden van Netatmo data klaar is.
        /// </summary>
        private async void NetatmoDownloadenCompleet(object sender, RunWorkerCompletedEventArgs e)
        {
            // Voortgangsdialoog sluiten
            await VoortgangsDialoog.CloseAsync();

            // A failed worker has no result: the lock is released and the user is told.
            if (e.Error != null)
            {
                ViewModel.RadarInstellingen.NetatmoSlot = false;
                await ShowMessage("NETATMO DATA DOWNLOADEN", "Er is een fout opgetreden bij het downloaden.", MessageDialogStyle.Affirmative);
                return;
            }

            // Reading Result is allowed here because the error case already returned.
            string Omschrijving = e.Result as string;
            string Pad = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "netatmo");
            ViewModel.RadarInstellingen.NetatmoSlot = false;
            // The opened path is the selected date as yyyyMMdd, an underscore and the description,
            // inside the output folder, opened through the shell.
            Process.Start(new ProcessStartInfo(Path.Combine(Pad, ViewModel.NetatmoInstellingen.Datum.ToString("yyyyMMdd") + "_" + Omschrijving)) { UseShellExecute = true });
            // The search is saved under the same description once the slot is released and the
            // path opened.
            NetatmoZoekopdrachtOpslaan(Omschrijving);
        }
    }
}
