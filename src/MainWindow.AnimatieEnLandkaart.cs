/*
 * Exports the radar display as an animated GIF and loads radar histogram data onto the country
 * map. For the animation, a dialog collects start, duration, step and speed. A background worker
 * then moves the shared RadarInstellingen.Tijdstip through 5-minute slots, renders the window to
 * PNG files in a temp folder on the UI thread, and joins those files into a GIF. For the map, old
 * results are cleared, a new LandKaart is created, and a first worker reads per-histogram .dat
 * files of the active period; its completion starts a second worker that draws the cells.
 * VoortgangsDialoog is shared and reassigned across these steps. Selection handlers keep one
 * active period and one active municipality and move the map.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Maps.MapControl.WPF;
using NGif;
using Image = System.Drawing.Image;

namespace ValneMex
{
    public partial class MainWindow
    {
        /// <summary>
        /// The dialog gets the number of hours in the selected range; one day is added to DatumEind
        /// so the end day counts fully, e.g. the same begin and end day gives 24.
        /// </summary>
        private void AnimatieAanmaken(object sender, RoutedEventArgs e)
        {
            var Dialoog = new Animatie((int)(ViewModel.RadarInstellingen.DatumEind.AddDays(1d) - ViewModel.RadarInstellingen.DatumBegin).TotalHours)
            {
                DataContext = DataContext,
                Owner = this
            };

            // ShowDialog returns a nullable bool, so only an explicit true continues.
            if (Dialoog.ShowDialog() == true)
            {
                var AnimatieDirectory = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "animaties");
                var AnimatieTempDirectory = Path.Combine(AnimatieDirectory, "temp");

                if (!Directory.Exists(AnimatieDirectory))
                    Directory.CreateDirectory(AnimatieDirectory);
                // The temp folder is emptied on every run because the GIF step adds every file in
                // it as a frame, so leftovers from an earlier run would appear in the animation.
                if (!Directory.Exists(AnimatieTempDirectory))
                    Directory.CreateDirectory(AnimatieTempDirectory);
                else
                {
                    Directory.Delete(AnimatieTempDirectory, true);
                    Directory.CreateDirectory(AnimatieTempDirectory);
                }

                // A failed parse gives 0. Hours become 5-minute slots, 12 per hour: hour 3 becomes
                // slot 36. Setting Tijdstip here shows the start moment before the worker begins.
                _ = int.TryParse(Dialoog.Tijdstip, out var BeginTijdstip);
                if (BeginTijdstip < 0)
                    BeginTijdstip = 0;

                var MinutenPerTijdstip = 5;
                ViewModel.RadarInstellingen.Tijdstip = BeginTijdstip * (60 / MinutenPerTijdstip);

                var AnimatieThread = new BackgroundWorker
                {
                    WorkerReportsProgress = false,
                };
                // The dialog itself is the worker argument; AnimatieMaken reads Bestand, Tijdstip,
                // Duur, Tijdstap and Snelheid from it.
                AnimatieThread.DoWork += AnimatieMaken;
                AnimatieThread.RunWorkerAsync(Dialoog);
            }
        }

        /// <summary>
        /// Runs on the worker thread. Every render is sent to the UI thread with Dispatcher.Invoke,
        /// which blocks, so frames are written one at a time and in slot order. ApplicationIdle
        /// priority is below rendering, so the new Tijdstip has been laid out before the window is
        /// captured.
        /// </summary>
        private void AnimatieMaken(object sender, DoWorkEventArgs e)
        {
            // Scales both pixel size and DPI; at 1 the bitmap matches the window size at 96 DPI.
            const int Factor = 1;
            var Parameters = e.Argument as Animatie;
            var AnimatieDirectory = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "animaties");
            var AnimatieTempDirectory = Path.Combine(AnimatieDirectory, "temp");
            var AnimatieBestand = Path.Combine(AnimatieDirectory, Parameters.Bestand + ".gif");
            var MinutenPerTijdstip = 5;

            _ = int.TryParse(Parameters.Tijdstip, out var Tijdstip);
            if (Tijdstip < 0)
                Tijdstip = 0;
            // Converts the start hour to a slot index, the same way AnimatieAanmaken does.
            Tijdstip *= 60 / MinutenPerTijdstip;
            _ = int.TryParse(Parameters.Duur, out var Duur);
            if (Duur < 0)
                Duur = 0;
            Duur *= 60 / MinutenPerTijdstip;
            // Minus one so the duration is inclusive of the start slot: 2 hours gives 24 slots,
            // indices Tijdstip to Tijdstip + 23. A duration of 0 keeps only the start slot.
            if (Duur > 0)
                Duur -= 1;
            // Tijdstap is in minutes, at least 5, and integer division turns it into a slot step:
            // 15 gives 3, 7 gives 1.
            _ = int.TryParse(Parameters.Tijdstap, out var Tijdstap);
            if (Tijdstap < 5)
                Tijdstap = 5;
            Tijdstap = Tijdstap / 5;
            // Passed unchanged to the GIF encoder as its delay; a failed parse gives 0.
            _ = int.TryParse(Parameters.Snelheid, out var Snelheid);
            // Max is the last slot index in the date range: one day gives 1440 / 5 = 288 slots, so
            // Max is 287.
            var Max = (int)((ViewModel.RadarInstellingen.DatumEind.AddDays(1d) - ViewModel.RadarInstellingen.DatumBegin).TotalMinutes / MinutenPerTijdstip) - 1;
            // Example: start hour 3 and a 2-hour duration give slot 36 and Duur 23, so
            // EindTijdstip is 59 unless Max is lower.
            var EindTijdstip = Tijdstip + Duur;
            if (EindTijdstip > Max)
                EindTijdstip = Max;
            var Laatste = false;

            // With step 3 from 36 the loop renders 36, 39, ..., 57 and never reaches 59, so
            // Laatste stays false.
            for (var i = Tijdstip; i <= EindTijdstip; i += Tijdstap)
            {
                RenderTargetBitmap Afbeelding = null;
                ViewModel.RadarInstellingen.Tijdstip = i;
                // Laatste records that the loop rendered the end slot itself.
                if (i.Equals(EindTijdstip))
                    Laatste = true;

                Dispatcher.Invoke(new Action(() =>
                {
                    // Width and Height are the window's size in device-independent units;
                    // rendering this captures the whole window.
                    Afbeelding = new RenderTargetBitmap((int)Width * Factor, (int)Height * Factor, 96 * Factor, 96 * Factor, PixelFormats.Pbgra32);
                    Afbeelding.Render(this);

                    var Encoder = new PngBitmapEncoder();
                    Encoder.Frames.Add(BitmapFrame.Create(Afbeelding));
                    // Four-digit zero padding makes text order match slot order, e.g. 0099 before
                    // 0100, for indices up to 9999.
                    using (var FileStream = File.Create(Path.Combine(AnimatieTempDirectory, i.ToString("D4") + ".png")))
                        Encoder.Save(FileStream);
                    Encoder = null;
                }), DispatcherPriority.ApplicationIdle);
            }
            // When the step does not land exactly on EindTijdstip, the final slot is rendered
            // separately so the animation always ends on the last requested moment.
            if (!Laatste)
            {
                RenderTargetBitmap Afbeelding = null;
                ViewModel.RadarInstellingen.Tijdstip = EindTijdstip;
                Dispatcher.Invoke(new Action(() =>
                {
                    Afbeelding = new RenderTargetBitmap((int)Width * Factor, (int)Height * Factor, 96 * Factor, 96 * Factor, PixelFormats.Pbgra32);
                    Afbeelding.Render(this);

                    var Encoder = new PngBitmapEncoder();
                    Encoder.Frames.Add(BitmapFrame.Create(Afbeelding));
                    using (var FileStream = File.Create(Path.Combine(AnimatieTempDirectory, EindTijdstip.ToString("D4") + ".png")))
                        Encoder.Save(FileStream);
                    Encoder = null;
                }), DispatcherPriority.ApplicationIdle);
            }

            // The GIF is built on the UI thread at ContextIdle. SetRepeat(0) makes the GIF loop
            // without end.
            Dispatcher.Invoke(new Action(() =>
              {
                  var Fotos = Directory.GetFiles(AnimatieTempDirectory);

                  var Encoder = new AnimatedGifEncoder();
                  Encoder.Start(AnimatieBestand);
                  Encoder.SetDelay(Snelheid);
                  Encoder.SetRepeat(0);

                  // Frames are added in the order Directory.GetFiles returns the PNG names.
                  foreach (var Foto in Fotos)
                      Encoder.AddFrame(Image.FromFile(Foto));
                  Encoder.Finish();
                  Encoder = null;
              }), DispatcherPriority.ContextIdle);

            // Images from Image.FromFile keep their files open until finalized. Collecting twice
            // and waiting for finalizers releases those handles, so the temp folder can be
            // deleted.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();

            if (Directory.Exists(AnimatieTempDirectory))
                Directory.Delete(AnimatieTempDirectory, true);

            // Opens the animation folder in the shell; UseShellExecute is needed to open a folder
            // path.
            _ = Process.Start(new ProcessStartInfo(AnimatieDirectory) { UseShellExecute = true });
        }


        /// <summary>
        /// Clears histogram cells and recurrence times so no results from an earlier period remain,
        /// then replaces the map with a fresh LandKaart.
        /// </summary>
        private async void LandKaartLaden(object sender, RoutedEventArgs e)
        {
            foreach (var Histogram in ViewModel.RadarInstellingen.Histogrammen)
                Histogram.HistogramVakken.Clear();
            foreach (var Gemeente in ViewModel.Gemeenten)
            {
                Gemeente.HerhalingstijdKort = null;
                Gemeente.HerhalingstijdMidden = null;
                Gemeente.HerhalingstijdLang = null;
            }

            Land.Content = new LandKaart();

            // Stored in a field because the worker reports progress on it and the completion
            // handler closes it.
            VoortgangsDialoog = await ShowProgressMessage("RADARGEGEVENS INLEZEN", "Bezig met het inlezen van radargegevens.");

            var LandVakkenLadenThread = new BackgroundWorker
            {
                WorkerReportsProgress = true,
            };
            LandVakkenLadenThread.DoWork += LandVakkenLaden;
            LandVakkenLadenThread.RunWorkerCompleted += LandVakkenLadenCompleet;
            LandVakkenLadenThread.RunWorkerAsync();
        }

        private void LandVakkenLaden(object sender, DoWorkEventArgs e)
        {
            // Only the first active period is read. With none, no files are read, but
            // GetroffenGemeentenLaden still runs.
            var Periode = ViewModel.RadarInstellingen.Perioden.Where(Parameter => Parameter.Actief).FirstOrDefault();

            if (Periode != null)
            {
                foreach (var Histogram in ViewModel.RadarInstellingen.Histogrammen)
                {
                    // Progress comes from the histogram's index: with 4 histograms it reports 0,
                    // 0.25, 0.5 and 0.75.
                    VoortgangsDialoog.SetProgress((double)ViewModel.RadarInstellingen.Histogrammen.IndexOf(Histogram) / ViewModel.RadarInstellingen.Histogrammen.Count);

                    var BestandNaam = Path.Combine(Periode.Pad, Histogram.Code + ".dat");

                    if (File.Exists(BestandNaam))
                    {
                        using (var StreamReader = new StreamReader(BestandNaam))
                            while (!StreamReader.EndOfStream)
                            {
                                // Fields: 0 is the date as yyyyMMddHHmm, 1 and 2 are X and Y, 3 is
                                // precipitation with a possible decimal comma, and 4 to 27 are 24
                                // hourly counts. A line with fewer fields throws, and the error
                                // reaches LandVakkenLadenCompleet as e.Error.
                                var Regel = StreamReader.ReadLine().Split(';');
                                _ = double.TryParse(Regel[3].Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out var Neerslag);
                                // Only values strictly above NeerslagFilter are kept.
                                if (Neerslag > ViewModel.RadarInstellingen.NeerslagFilter)
                                {
                                    var Datum = new DateTime();
                                    _ = DateTime.TryParseExact(Regel[0], "yyyyMMddHHmm", null, DateTimeStyles.None, out Datum);
                                    _ = double.TryParse(Regel[1], NumberStyles.Any, CultureInfo.InvariantCulture, out var X);
                                    _ = double.TryParse(Regel[2], NumberStyles.Any, CultureInfo.InvariantCulture, out var Y);

                                    // Finds the first municipality that has a radar cell with
                                    // exactly this X and Y; records for cells in no municipality
                                    // are skipped.
                                    var Gemeente = ViewModel.Gemeenten.Where(Parameter => Parameter.RadarVakken.Where(SubParameter => SubParameter.X.Equals(X) && SubParameter.Y.Equals(Y)).FirstOrDefault() != null).FirstOrDefault();
                                    if (Gemeente != null)
                                    {
                                        var RadarVak = Gemeente.RadarVakken.Where(Parameter => Parameter.X.Equals(X) && Parameter.Y.Equals(Y)).FirstOrDefault();

                                        var Gebeurtenis = new HistogramGebeurtenis
                                        {
                                            Vak = RadarVak,
                                            Datum = Datum,
                                            Neerslag = Neerslag,
                                            Herhalingstijd = Formules.HerhalingstijdBerekenen(Neerslag, Histogram.Minuten),
                                        };
                                        // Fields 4 to 27 fill Aantal, one count per hour; a field
                                        // that fails to parse stores 0.
                                        for (var i = 0; i < 24; i++)
                                        {
                                            _ = int.TryParse(Regel[i + 4].Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out var UurAantal);
                                            Gebeurtenis.Aantal[i] = UurAantal;
                                        }

                                        // HistogramVakken is changed on the UI thread, one Invoke
                                        // per record.
                                        Dispatcher.Invoke(new Action(() =>
                                        {
                                            Histogram.HistogramVakken.Add(Gebeurtenis);
                                        }));
                                    }
                                }
                            }
                    }
                }
            }

            // Runs once all files are read, on the UI thread.
            Dispatcher.Invoke(new Action(() =>
              {
                  GetroffenGemeentenLaden();
              }));
        }

        private async void LandVakkenLadenCompleet(object sender, RunWorkerCompletedEventArgs e)
        {
            // Flipped on every completion, with or without an error, so each load changes its
            // value.
            ViewModel.RadarInstellingen.LandAanpassing = !ViewModel.RadarInstellingen.LandAanpassing;
            await VoortgangsDialoog.CloseAsync();
            // On an error the drawing worker is not started.
            if (e.Error != null)
            {
                await ShowMessage("RADARGEGEVENS INLEZEN", "Er is een fout opgetreden bij het inlezen van radargegevens.");
                return;
            }
            VoortgangsDialoog = await ShowProgressMessage("RADARTELLINGEN TEKENEN", "Bezig met het tekenen van de radartellingen.");

            var LandVakkenTekenenThread = new BackgroundWorker
            {
                WorkerReportsProgress = true
            };
            // The drawing work belongs to the LandKaart made in LandKaartLaden, so Land.Content
            // must still hold that map.
            LandVakkenTekenenThread.DoWork += (Land.Content as LandKaart).LandVakkenTekenen;
            LandVakkenTekenenThread.RunWorkerCompleted += LandVakkenTekenenCompleet;
            LandVakkenTekenenThread.RunWorkerAsync();
        }

        /// <summary>
        /// The close is started but not awaited.
        /// </summary>
        private void LandVakkenTekenenCompleet(object sender, RunWorkerCompletedEventArgs e) => _ = VoortgangsDialoog.CloseAsync();

        /// <summary>
        /// Acts only when the cell is loaded and under the mouse. Activating a period deactivates
        /// every other period with a different Code, and the load button is enabled only while a
        /// period is active.
        /// </summary>
        private void PeriodeSelecteren(object sender, EventArgs e)
        {
            var Cell = sender as DataGridCell;

            if (Cell.IsLoaded && Cell.IsMouseOver)
            {
                var Periode = Cell.DataContext as Periode;

                if (Periode.Actief)
                {
                    foreach (var SubPeriode in ViewModel.RadarInstellingen.Perioden.Where(Parameter => !Parameter.Code.Equals(Periode.Code) && Parameter.Actief))
                        SubPeriode.Actief = false;
                    PeriodeLadenKnop.IsEnabled = true;
                }
                else
                {
                    PeriodeLadenKnop.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Same guard as PeriodeSelecteren: making one municipality LandActief clears the flag on
        /// all others.
        /// </summary>
        private void LandGemeenteSelecteren(object sender, EventArgs e)
        {
            var Cell = sender as DataGridCell;

            if (Cell.IsLoaded && Cell.IsMouseOver)
            {
                var Gemeente = Cell.DataContext as Gemeente;

                if (Gemeente.LandActief)
                    foreach (var SubGemeente in ViewModel.Gemeenten)
                    {
                        if (!Gemeente.Equals(SubGemeente))
                            SubGemeente.LandActief = false;
                    }

                // The center is Breedtegraad and Lengtegraad divided by the municipality's number
                // of radar cells.
                if (Gemeente.LandActief)
                {
                    (Land.Content as LandKaart).Kaart.Center = new Location { Latitude = Gemeente.Breedtegraad / Gemeente.RadarVakken.Count, Longitude = Gemeente.Lengtegraad / Gemeente.RadarVakken.Count };
                    // A span of more than 30 cell units in X or Y zooms out to 9.75; smaller
                    // municipalities get 11.
                    var XVerschil = Math.Abs(Gemeente.RadarVakken.Min(Parameter => Parameter.X) - Gemeente.RadarVakken.Max(Parameter => Parameter.X));
                    var YVerschil = Math.Abs(Gemeente.RadarVakken.Min(Parameter => Parameter.Y) - Gemeente.RadarVakken.Max(Parameter => Parameter.Y));
                    if (XVerschil > 30 || YVerschil > 30)
                        (Land.Content as LandKaart).Kaart.ZoomLevel = 9.75;
                    else
                        (Land.Content as LandKaart).Kaart.ZoomLevel = 11d;
                    LandGemeenteLadenKnop.IsEnabled = true;
                }
                else
                {
                    (Land.Content as LandKaart).Kaart.Center = new Location { Latitude = Nederland.Latitude, Longitude = Nederland.Longitude };
                    (Land.Content as LandKaart).Kaart.ZoomLevel = 7.25;
                    LandGemeenteLadenKnop.IsEnabled = false;
                }

                // Both tables select and scroll to the same municipality so they stay aligned.
                LandGemeentenTabel.SelectedItem = Gemeente;
                LandFactorenTabel.SelectedItem = Gemeente;
                LandGemeentenTabel.ScrollIntoView(Gemeente);
                LandFactorenTabel.ScrollIntoView(Gemeente);
            }
        }

        /// <summary>
        /// Needs a selected municipality. It marks it Actief, selects it in the municipality view,
        /// switches to the first tab and loads its histogram.
        /// </summary>
        private void LandGemeenteLaden(object sender, EventArgs e)
        {
            (LandGemeentenTabel.SelectedItem as Gemeente).Actief = true;
            GemeenteSelecteren(LandGemeentenTabel.SelectedItem as Gemeente);
            TellingenControl.SelectedIndex = 0;
            GemeenteHistogramLaden(sender, e);
        }
    }
}
