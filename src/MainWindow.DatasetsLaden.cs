/*
 * Handles a set of main-window actions for the rainfall radar datasets. Dataset dates and
 * ground-echo points are loaded from the web and from local folders. Choosing a dataset resets the
 * filters, periods and municipality tables. Locking the radar selection builds an odd-sized square
 * of grid cells around a chosen point and draws it on the map. Zooming the map refilters the
 * municipality and histogram tables. Other handlers finish an Excel export and open log windows.
 */
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Maps.MapControl.WPF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using Microsoft.Office.Interop.Excel;
using DotSpatial.Projections;
using MahApps.Metro.Controls;
using System.Security.Cryptography;
using RestSharp;
using System.Net.Sockets;
using System.Windows.Threading;

namespace ValneMex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Runs when the export background worker finishes. The progress dialog is closed first so
        /// the result message is not hidden behind it.
        /// </summary>
        private async void HistogramExportCompleet(object sender, RunWorkerCompletedEventArgs e)
        {
            await VoortgangsDialoog.CloseAsync();

            if (e.Error != null)
            {
                // On failure the Excel COM objects stay open, so they are dropped here. Sheet is
                // nulled before the workbook and application are released, so no live reference to
                // them is left.
                Sheet = null;
                // Each release is wrapped on its own so a workbook that is already closed does not
                // stop Excel from being quit below.
                try
                {
                    Werkboek.Close();
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(Werkboek);
                    Werkboek = null;
                }
                catch (Exception) { }

                try
                {
                    ExcelApplicatie.Quit();
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(ExcelApplicatie);
                    ExcelApplicatie = null;
                }
                catch (Exception) { }

                // Collecting and waiting twice lets finalizers of the released COM wrappers run,
                // so the Excel process can actually exit.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();

                // The error message and inner exception are written to fout.txt in the export
                // folder, so details survive after the short dialog is closed.
                File.WriteAllText(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "export", "fout.txt"), e.Error.Message + Environment.NewLine + Environment.NewLine + e.Error.InnerException?.ToString());

                await ShowMessage("RADAR EXPORTEREN", "Er is een fout opgetreden bij het exporteren.", MessageDialogStyle.Affirmative);
            }
            else
            {
                await ShowMessage("RADAR EXPORTEREN", "Radar data geëxporteerd naar Excel.", MessageDialogStyle.Affirmative);

                // UseShellExecute lets a folder path be opened in the system file browser, not run
                // as a program.
                Process.Start(new ProcessStartInfo(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "export")) { UseShellExecute = true });
            }
        }

        /// <summary>
        /// Opens a log window for the selected radar event; nothing happens when no row is
        /// selected.
        /// </summary>
        private void RadarGebeurtenissenLogboekOpenen(object sender, RoutedEventArgs e)
        {
            RadarGebeurtenis Record = (GebeurtenissenTabel.SelectedItem as RadarGebeurtenis);
            if (Record != null)
            {
                // Only one log window is kept: any open one is closed before the new one is shown.
                // The new window shares this window's DataContext.
                if (this.Logboek != null)
                {
                    Logboek.Close();
                    Logboek = null;
                }
                Logboek = new Logboek(Record) { DataContext = DataContext };
                Logboek.Show();
            }
        }

        /// <summary>
        /// Same single-window pattern as the radar event log, for the selected shower record.
        /// </summary>
        private void BuienLogboekOpenen(object sender, RoutedEventArgs e)
        {
            Bui Record = (BuienTabel.SelectedItem as Bui);
            if (Record != null)
            {
                if (this.Logboek != null)
                {
                    Logboek.Close();
                    Logboek = null;
                }
                Logboek = new Logboek(Record) { DataContext = DataContext };
                Logboek.Show();
            }
        }

        /// <summary>
        /// Same single-window pattern, for the selected Netatmo search.
        /// </summary>
        private void ZoekopdrachtenLogboekOpenen(object sender, RoutedEventArgs e)
        {
            NetatmoZoekopdracht Record = (ZoekopdrachtenTabel.SelectedItem as NetatmoZoekopdracht);
            if (Record != null)
            {
                if (this.Logboek != null)
                {
                    Logboek.Close();
                    Logboek = null;
                }
                Logboek = new Logboek(Record) { DataContext = DataContext };
                Logboek.Show();
            }
        }

        /// <summary>
        /// Adding a radar event only switches the menu to the radar measurement page.
        /// </summary>
        private void RadarGebeurtenisToevoegen(object sender, RoutedEventArgs e)
        {
            Menu.SelectedItem = Radarmetingen;
        }

        private void ZoekopdrachtToevoegen(object sender, RoutedEventArgs e)
        {
            Menu.SelectedItem = Netatmo;
        }

        /// <summary>
        /// Locks the radar search selection to a square of Raster × Raster grid cells centred on
        /// the entered latitude and longitude. It then draws that square and shades the map around
        /// it.
        /// </summary>
        private void RadarVergrendelen(object sender, EventArgs e)
        {
            int Aantal;
            int.TryParse(ViewModel.RadarInstellingen.Raster, out Aantal);
            // The grid must be odd so one cell sits in the middle. An even size is raised by one;
            // an unparsable value parses as 0 and becomes 1.
            if (Aantal % 2 == 0)
            {
                ViewModel.RadarInstellingen.Raster = (Aantal + 1).ToString();
                Aantal += 1;
            }
            
            ProjectionInfo Wereld = KnownCoordinateSystems.Geographic.World.WGS1984;
            // Polar stereographic projection with the ellipsoid axes given in kilometres, so
            // projected coordinates come out in kilometre units.
            ProjectionInfo Radar = ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");
            double Breedtegraad;
            double.TryParse(ViewModel.RadarInstellingen.Breedtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out Breedtegraad);
            double Lengtegraad;
            double.TryParse(ViewModel.RadarInstellingen.Lengtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out Lengtegraad);

            double[] Punt = new double[]
            {
                Lengtegraad,
                Breedtegraad
            };

            double[] Hoogte = new double[1];

            // ReprojectPoints overwrites Punt in place, so afterwards Punt[0] is the projected x
            // and Punt[1] the projected y.
            Reproject.ReprojectPoints(Punt, Hoogte, Wereld, Radar, 0, 1);

            // The selected cell is the centre index, (Aantal - 1) / 2 in integer division. Each
            // corner below floors x to a whole cell and counts rows downward from y = -3650.
            // Example with Aantal 5, x 100.7, y -4100.3: half is 2, and the row offset is
            // floor(|-450.3|) = 450. NW is then (98, -4098) and ZE is (103, -4103), a 5 × 5 block
            // around the cell holding the point.
            ViewModel.RadarInstellingen.SelectieX = (Aantal - 1) / 2;
            ViewModel.RadarInstellingen.SelectieY = (Aantal - 1) / 2;

            // NW

            double[] HoekNW = new double[]
            {
                Math.Floor(Punt[0]) - (Aantal - 1) / 2,
                ((Math.Floor(Math.Abs(Punt[1] + 3650)) - (Aantal - 1) / 2) * -1) - 3650
            };

            double[] HoogteNW = new double[1];

            // Each corner is turned back into WGS84 longitude and latitude in place, so HoekNW[0]
            // and HoekNW[1] become longitude and latitude.
            Reproject.ReprojectPoints(HoekNW, HoogteNW, Radar, Wereld, 0, 1);

            // NE

            double[] HoekNE = new double[]
            {
                Math.Floor(Punt[0]) + (Aantal - 1) / 2 + 1,
                ((Math.Floor(Math.Abs(Punt[1] + 3650)) - (Aantal - 1) / 2) * -1) - 3650
            };

            double[] HoogteNE = new double[1];

            Reproject.ReprojectPoints(HoekNE, HoogteNE, Radar, Wereld, 0, 1);

            // ZW

            double[] HoekZW = new double[]
            {
                Math.Floor(Punt[0]) - (Aantal - 1) / 2,
                ((Math.Floor(Math.Abs(Punt[1] + 3650)) + (Aantal - 1) / 2 + 1) * -1) - 3650
            };

            double[] HoogteZW = new double[1];

            Reproject.ReprojectPoints(HoekZW, HoogteZW, Radar, Wereld, 0, 1);

            // ZE

            double[] HoekZE = new double[]
            {
                Math.Floor(Punt[0]) + (Aantal - 1) / 2 + 1,
                ((Math.Floor(Math.Abs(Punt[1] + 3650)) + (Aantal - 1) / 2 + 1) * -1) - 3650
            };

            double[] HoogteZE = new double[1];

            Reproject.ReprojectPoints(HoekZE, HoogteZE, Radar, Wereld, 0, 1);

            // Both collections are cleared before refilling, so relocking replaces the previous
            // square instead of adding to it.
            ViewModel.RadarInstellingen.Hoeken.Clear();
            ViewModel.RadarInstellingen.Masker.Clear();

            // The four corners in ring order give the rectangle that the map view is fitted to.
            List<Location> Vierkant = new List<Location>();
            Vierkant.Add(new Location { Longitude = HoekNW[0], Latitude = HoekNW[1] });
            Vierkant.Add(new Location { Longitude = HoekNE[0], Latitude = HoekNE[1] });
            Vierkant.Add(new Location { Longitude = HoekZE[0], Latitude = HoekZE[1] });
            Vierkant.Add(new Location { Longitude = HoekZW[0], Latitude = HoekZW[1] });

            // Hoeken repeats NW at the end, so the polyline drawn from it closes the square's
            // outline.
            ViewModel.RadarInstellingen.Hoeken.Add(new Location { Longitude = HoekNW[0], Latitude = HoekNW[1] });
            ViewModel.RadarInstellingen.Hoeken.Add(new Location { Longitude = HoekNE[0], Latitude = HoekNE[1] });
            ViewModel.RadarInstellingen.Hoeken.Add(new Location { Longitude = HoekZE[0], Latitude = HoekZE[1] });
            ViewModel.RadarInstellingen.Hoeken.Add(new Location { Longitude = HoekZW[0], Latitude = HoekZW[1] });
            ViewModel.RadarInstellingen.Hoeken.Add(new Location { Longitude = HoekNW[0], Latitude = HoekNW[1] });

            // The view is fitted to the square first, because the mask below is built from the
            // map's bounding rectangle.
            RadarZoekKaart.SetView(new LocationRect(Vierkant));

            // The mask polygon traces the map's visible rectangle, then steps into the square and
            // traces it in the opposite direction. Tracing it that way leaves the square as a hole
            // in the shading.
            ViewModel.RadarInstellingen.Masker.Add(RadarZoekKaart.BoundingRectangle.Northwest);
            ViewModel.RadarInstellingen.Masker.Add(RadarZoekKaart.BoundingRectangle.Southwest);
            ViewModel.RadarInstellingen.Masker.Add(RadarZoekKaart.BoundingRectangle.Southeast);
            ViewModel.RadarInstellingen.Masker.Add(RadarZoekKaart.BoundingRectangle.Northeast);

            ViewModel.RadarInstellingen.Masker.Add(new Location { Longitude = HoekZW[0], Latitude = HoekZW[1] });
            ViewModel.RadarInstellingen.Masker.Add(new Location { Longitude = HoekZE[0], Latitude = HoekZE[1] });
            ViewModel.RadarInstellingen.Masker.Add(new Location { Longitude = HoekNE[0], Latitude = HoekNE[1] });
            ViewModel.RadarInstellingen.Masker.Add(new Location { Longitude = HoekNW[0], Latitude = HoekNW[1] });

            // The path returns from the inner corner to the outer NE corner, which closes the cut
            // between the two rings.
            ViewModel.RadarInstellingen.Masker.Add(new Location { Longitude = HoekZW[0], Latitude = HoekZW[1] });
            ViewModel.RadarInstellingen.Masker.Add(RadarZoekKaart.BoundingRectangle.Northeast);

            // Slot marks the selection as locked.
            ViewModel.RadarInstellingen.Slot = true;

            // Old outline and mask shapes are removed, so only the current selection is drawn.
            RadarZoekLaag.Children.Clear();

            MapPolyline Omtrek = new MapPolyline();
            Omtrek.Locations = ViewModel.RadarInstellingen.Hoeken;
            Omtrek.Stroke = System.Windows.Media.Brushes.Black;
            Omtrek.StrokeThickness = 2;

            RadarZoekLaag.Children.Add(Omtrek);

            // A black fill at 0.25 opacity darkens everything outside the selected square.
            MapPolygon MaskerVlak = new MapPolygon();
            MaskerVlak.Locations = ViewModel.RadarInstellingen.Masker;
            MaskerVlak.Fill = System.Windows.Media.Brushes.Black;
            MaskerVlak.Opacity = 0.25;

            RadarZoekLaag.Children.Add(MaskerVlak);
        }

        /// <summary>
        /// Refilters the tables whenever the radar map view changes.
        /// </summary>
        private void TellingenKaartZoom(object sender, EventArgs e)
        {
            // A municipality is listed when at least one of its radar cells intersects the visible
            // map area. Cell corners are stored as [longitude, latitude], while Location takes
            // latitude first, hence the swapped indices.
            GemeentenTabel.ItemsSource = new ObservableCollection<Gemeente>(ViewModel.Gemeenten.Where(Parameter => Parameter.RadarVakken.Where(SubParameter => RadarKaart.BoundingRectangle.Intersects(new LocationRect(new List<Location>
                        {
                            new Location(SubParameter.NW[1], SubParameter.NW[0]),
                            new Location(SubParameter.SW[1], SubParameter.SW[0]),
                            new Location(SubParameter.SE[1], SubParameter.SE[0]),
                            new Location(SubParameter.NE[1], SubParameter.NE[0])
                        }))).Count() > 0)
                    .OrderBy(Parameter => Parameter.Omschrijving));
            // Histogram events are gathered per active municipality. With neither built-up nor
            // open land selected, the list stays empty.
            ObservableCollection<HistogramGebeurtenis> GefilterdeGebeurtenissen = new ObservableCollection<HistogramGebeurtenis>();
            foreach (Gemeente Gemeente in ViewModel.Gemeenten.Where(Parameter => Parameter.Actief))
            {
                if (ViewModel.RadarInstellingen.Bebouwd && ViewModel.RadarInstellingen.Onbebouwd)
                {
                    // Datum < FilterEind + 1 day includes the whole end day. Datum + Minuten >
                    // FilterBegin keeps an event whose interval overlaps the start of the filter
                    // range.
                    GefilterdeGebeurtenissen = new ObservableCollection<HistogramGebeurtenis>(GefilterdeGebeurtenissen.Concat(ViewModel.RadarInstellingen.HistogramSelectie.HistogramOverzicht.Where(Parameter => Parameter.Vak.Gemeente.Equals(Gemeente.Omschrijving) && Parameter.Neerslag > ViewModel.RadarInstellingen.NeerslagFilter && Parameter.Datum < ViewModel.RadarInstellingen.FilterEind.AddDays(1) && Parameter.Datum.AddMinutes(ViewModel.RadarInstellingen.HistogramSelectie.Minuten) > ViewModel.RadarInstellingen.FilterBegin)));
                }
                else if (ViewModel.RadarInstellingen.Bebouwd)
                {
                    GefilterdeGebeurtenissen = new ObservableCollection<HistogramGebeurtenis>(GefilterdeGebeurtenissen.Concat(ViewModel.RadarInstellingen.HistogramSelectie.HistogramOverzicht.Where(Parameter => Parameter.Vak.Gemeente.Equals(Gemeente.Omschrijving) && Parameter.Neerslag > ViewModel.RadarInstellingen.NeerslagFilter && Parameter.Vak.Bebouwd && Parameter.Datum < ViewModel.RadarInstellingen.FilterEind.AddDays(1) && Parameter.Datum.AddMinutes(ViewModel.RadarInstellingen.HistogramSelectie.Minuten) > ViewModel.RadarInstellingen.FilterBegin)));
                }
                else if (ViewModel.RadarInstellingen.Onbebouwd)
                {
                    GefilterdeGebeurtenissen = new ObservableCollection<HistogramGebeurtenis>(GefilterdeGebeurtenissen.Concat(ViewModel.RadarInstellingen.HistogramSelectie.HistogramOverzicht.Where(Parameter => Parameter.Vak.Gemeente.Equals(Gemeente.Omschrijving) && Parameter.Neerslag > ViewModel.RadarInstellingen.NeerslagFilter && !Parameter.Vak.Bebouwd && Parameter.Datum < ViewModel.RadarInstellingen.FilterEind.AddDays(1) && Parameter.Datum.AddMinutes(ViewModel.RadarInstellingen.HistogramSelectie.Minuten) > ViewModel.RadarInstellingen.FilterBegin)));
                }
            }
            // Only events whose cell lies more than 90% inside the visible map are shown, so cells
            // clipped by the map edge drop out.
            HistogramTabel.ItemsSource = new ObservableCollection<HistogramGebeurtenis>(GefilterdeGebeurtenissen.Where(Parameter => VakOverlapBerekenen(new LocationRect(new List<Location>
                    {
                        new Location(Parameter.Vak.NW[1], Parameter.Vak.NW[0]),
                        new Location(Parameter.Vak.SW[1], Parameter.Vak.SW[0]),
                        new Location(Parameter.Vak.SE[1], Parameter.Vak.SE[0]),
                        new Location(Parameter.Vak.NE[1], Parameter.Vak.NE[0])
                    })) > 0.9));
        }

        /// <summary>
        /// Returns the share of the cell's area inside the visible map, measured in degrees.
        /// Example: a cell 0.02 wide and 0.01 high with an intersection 0.02 by 0.0095 gives 0.95.
        /// </summary>
        private double VakOverlapBerekenen(LocationRect Vak)
        {
            return (RadarKaart.BoundingRectangle.Intersection(Vak).Width * RadarKaart.BoundingRectangle.Intersection(Vak).Height / (Vak.Width * Vak.Height));
        }

        /// <summary>
        /// Fills each dataset's path, date range, load state and ground echoes. Web data is read
        /// first; a local date file read afterwards overwrites the begin and end dates.
        /// </summary>
        private void DatasetsLaden()
        {
            foreach (Dataset Dataset in ViewModel.Datasets)
            {
                // The mfbs dataset keeps its own path; every other dataset lives in
                // datasets/<code> under the projects directory.
                if (!Dataset.Code.Equals("mfbs"))
                {
                    Dataset.Pad = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "datasets", Dataset.Code);
                }
                // When online, the latest available date comes from a text file per dataset code.
                // A response that is not yyyyMMdd leaves WebDatumEind at DateTime.MinValue.
                if (Online)
                {
                    using (WebClient WebConnectie = new WebClient())
                    {
                        DateTime.TryParseExact(WebConnectie.DownloadString("http://dataset-status.example/" + Dataset.Code + ".txt"), "yyyyMMdd", null, DateTimeStyles.None, out DateTime Datum);
                        // The begin date is set to a fixed value here and is replaced below if a
                        // local date file exists.
                        Dataset.DatumBegin = new DateTime(2019, 1, 1);
                        Dataset.WebDatumEind = Datum;
                    }
                    // Online datasets count as loaded and fully visible even without local data.
                    Dataset.Geladen = true;
                    Dataset.Opacity = 1;
                }
                // Local data is optional: without the folder, no local dates or ground echoes are
                // set.
                if (Directory.Exists(Dataset.Pad))
                {
                    string Bestandsdatum = Path.Combine(Dataset.Pad, Dataset.Code + ".txt");
                    if (File.Exists(Bestandsdatum))
                    {
                        using (StreamReader BestandConnectie = new StreamReader(Bestandsdatum))
                        {
                            // The file is read as pairs of lines, begin then end in yyyyMMdd. Each
                            // pair overwrites the last, so the final pair decides. An unreadable
                            // line gives DateTime.MinValue.
                            while (!BestandConnectie.EndOfStream)
                            {
                                DateTime.TryParseExact(BestandConnectie.ReadLine(), "yyyyMMdd", null, DateTimeStyles.None, out DateTime Begindatum);
                                DateTime.TryParseExact(BestandConnectie.ReadLine(), "yyyyMMdd", null, DateTimeStyles.None, out DateTime Einddatum);
                                Dataset.DatumBegin = Begindatum;
                                Dataset.DatumEind = Einddatum;
                                // Offline, the local end date also stands in for the web end date,
                                // and the dataset becomes loaded only through this file.
                                if (!Online)
                                {
                                    Dataset.WebDatumEind = Einddatum;
                                    Dataset.Geladen = true;
                                    Dataset.Opacity = 1;
                                }
                            }
                        }
                        // Tellingen marks that local counts exist whenever the date file is
                        // present.
                        Dataset.Tellingen = true;
                    }
                    // Each line of datumfilter.dat must hold date;x;y with invariant-culture
                    // numbers, and each line adds one ground echo.
                    string Grondechodatum = Path.Combine(Dataset.Pad, "datumfilter.dat");
                    if (File.Exists(Grondechodatum))
                    {
                        using (StreamReader BestandConnectie = new StreamReader(Grondechodatum))
                        {
                            while (!BestandConnectie.EndOfStream)
                            {
                                // Lines with fewer than three semicolon-separated fields would
                                // fail on the indexing below.
                                string[] GrondEchoLijn = BestandConnectie.ReadLine().Split(';');
                                DateTime.TryParseExact(GrondEchoLijn[0], "yyyyMMdd", null, DateTimeStyles.None, out DateTime Datum);
                                double.TryParse(GrondEchoLijn[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double X);
                                double.TryParse(GrondEchoLijn[2], NumberStyles.Any, CultureInfo.InvariantCulture, out double Y);
                                Dataset.GrondEchos.Add(new GrondEcho
                                {
                                    Datum = Datum,
                                    X = X,
                                    Y = Y
                                });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each dataset button only passes its code to DatasetSelecteren.
        /// </summary>
        private void SelecteerMFBS(object sender, RoutedEventArgs e)
        {
            DatasetSelecteren("mfbs");
        }

        private void SelecteerRECOR(object sender, RoutedEventArgs e)
        {
            DatasetSelecteren("recor");
        }

        private void SelecteerRFCOR(object sender, RoutedEventArgs e)
        {
            DatasetSelecteren("rfcor");
        }

        private void SelecteerRTCOR(object sender, RoutedEventArgs e)
        {
            DatasetSelecteren("rtcor");
        }

        /// <summary>
        /// Makes the given dataset the active one and rebuilds everything that depends on it. The
        /// code must match a dataset in ViewModel.Datasets, since the result is used without a null
        /// check.
        /// </summary>
        private void DatasetSelecteren(string DatasetCode)
        {
            // The choice is saved in user settings, so it persists across sessions.
            Properties.Settings.Default.Dataset = DatasetCode;
            Properties.Settings.Default.Save();
            ViewModel.Instellingen.Dataset = ViewModel.Datasets.Where(Parameter => Parameter.Code.Equals(DatasetCode)).FirstOrDefault();
            ViewModel.Instellingen.Dataset.Actief = true;
            // The event filter range is reset to the dataset's local date range.
            ViewModel.RadarInstellingen.FilterBegin = ViewModel.Instellingen.Dataset.DatumBegin;
            ViewModel.RadarInstellingen.FilterEind = ViewModel.Instellingen.Dataset.DatumEind;
            // Search dates later than the newest data on the web are pulled back to WebDatumEind,
            // so they never point past available data.
            if (ViewModel.Instellingen.Dataset.WebDatumEind < ViewModel.RadarInstellingen.DatumBegin)
            {
                ViewModel.RadarInstellingen.DatumBegin = ViewModel.Instellingen.Dataset.WebDatumEind;
            }
            if (ViewModel.Instellingen.Dataset.WebDatumEind < ViewModel.RadarInstellingen.DatumEind)
            {
                ViewModel.RadarInstellingen.DatumEind = ViewModel.Instellingen.Dataset.WebDatumEind;
            }
            foreach (Dataset Dataset in ViewModel.Datasets)
            {
                if (!Dataset.Code.Equals(DatasetCode))
                {
                    Dataset.Actief = false;
                }
            }
            // Perioden is cleared here because PeriodenLaden only appends.
            ViewModel.RadarInstellingen.Perioden.Clear();
            PeriodenLaden();
            RadarTellingenLegen(true);
            GetroffenGemeentenLaden();
            // Lists municipalities that have any nonzero return time and a radar cell in view on
            // the country map.
            LandGemeentenTabel.ItemsSource = new ObservableCollection<Gemeente>(ViewModel.Gemeenten.Where(Parameter => (Parameter.HerhalingstijdKort > 0 || Parameter.HerhalingstijdMidden > 0 || Parameter.HerhalingstijdLang > 0) && Parameter.RadarVakken.Where(SubParameter => (Land.Content as LandKaart).Kaart.BoundingRectangle.Intersects(new LocationRect(new List<Location>
                    {
                        new Location(SubParameter.NW[1], SubParameter.NW[0]),
                        new Location(SubParameter.SW[1], SubParameter.SW[0]),
                        new Location(SubParameter.SE[1], SubParameter.SE[0]),
                        new Location(SubParameter.NE[1], SubParameter.NE[0])
                    }))).Count() > 0));
            // The factor table uses the same filter as the municipality table above.
            LandFactorenTabel.ItemsSource = new ObservableCollection<Gemeente>(ViewModel.Gemeenten.Where(Parameter => (Parameter.HerhalingstijdKort > 0 || Parameter.HerhalingstijdMidden > 0 || Parameter.HerhalingstijdLang > 0) && Parameter.RadarVakken.Where(SubParameter => (Land.Content as LandKaart).Kaart.BoundingRectangle.Intersects(new LocationRect(new List<Location>
                    {
                        new Location(SubParameter.NW[1], SubParameter.NW[0]),
                        new Location(SubParameter.SW[1], SubParameter.SW[0]),
                        new Location(SubParameter.SE[1], SubParameter.SE[0]),
                        new Location(SubParameter.NE[1], SubParameter.NE[0])
                    }))).Count() > 0));
            LandGemeentenTabelSorteren();
            // Ends by unlocking the radar selection, since the locked square belonged to the
            // previous dataset's settings.
            RadarOntgrendelen(this, new EventArgs());
        }

        /// <summary>
        /// Builds the period list from the dataset's maxima folder; without that folder no periods
        /// are added.
        /// </summary>
        private void PeriodenLaden()
        {
            string MaximaDirectory = Path.Combine(ViewModel.Instellingen.Dataset.Pad, "maxima");
            if (Directory.Exists(MaximaDirectory))
            {  
                foreach (string Periodescan in Directory.GetDirectories(MaximaDirectory))
                {
                    string PeriodeNaam = new DirectoryInfo(Periodescan).Name;
                    // The code joins the first two underscore-separated parts of the folder name
                    // with a hyphen, so a_b_c gives a-b. A name without an underscore fails here.
                    ViewModel.RadarInstellingen.Perioden.Add(new Periode { Code = PeriodeNaam.Split('_')[0] + "-" + PeriodeNaam.Split('_')[1], Pad = Periodescan });
                }
                // A final period spanning the whole dataset range is added as the active one,
                // pointing at the maxima folder itself.
                ViewModel.RadarInstellingen.Perioden.Add(new Periode { Actief = true, Code = ViewModel.Instellingen.Dataset.DatumBegin.ToString("yyyyMMdd") + "-" + ViewModel.Instellingen.Dataset.DatumEind.ToString("yyyyMMdd"), Pad = MaximaDirectory });
            }
        }
    }
}
