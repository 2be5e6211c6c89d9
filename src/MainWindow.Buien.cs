/*
 * Imports rain showers from rain-gauge spreadsheets and keeps them in sync with the "regenmeters"
 * folder. Each shower is written as a .valnemex XML file and a matching .txt file, both named
 * X_Y_yyyyMMddHHmm after its radar cell and start time, and that same name is rebuilt when a
 * shower is opened or deleted. BuienInlezen reads the XML files back into ViewModel.Buien, and
 * BuiSelecteren opens one of them for the radar view through BestandOpenen. The shower,
 * radar-event and Netatmo tables always show only the items whose location lies inside their map's
 * current view, so every change to a collection rebuilds that filtered list. Screenshot handlers
 * render the window, and optionally two extra panels, into PNG files, and the Excel workbook and
 * sheet are kept in the Werkboek and Sheet fields between calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Net.Http;
using System.Data;
using System.Timers;
using System.Text;
using System.Xml;
using System.Globalization;
using System.IO.Compression;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Microsoft.Maps.MapControl.WPF;
using Microsoft.Win32;
using Newtonsoft.Json;
using MahApps.Metro;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace ValneMex
{
    public partial class MainWindow : MetroWindow
    {
        //-----------------------------------------------

        /// <summary>
        /// Imports a shower from a rain-gauge file, started as RegenmeterImporteren starts its
        /// import.
        /// </summary>
        private async void BuiImporteren(object sender, RoutedEventArgs e)
        {
            // CSV is the first filter entry, so it is the one selected when the dialog opens.
            OpenFileDialog BuiBestand = new OpenFileDialog
            {
                Filter = "CSV (*.csv)|*.csv|Excel (*.xlsx)|*.xlsx|Excel 97-2003 (*.xls)|*.xls"
            };

            // A cancelled dialog gives false, and then nothing is imported.
            if ((Boolean)BuiBestand.ShowDialog())
            {
                // The progress dialog is stored in a field because ImporteerBuiCompleet closes it
                // later, so it must exist before the worker starts.
                VoortgangsDialoog = await ShowProgressMessage("IMPORTEREN", "Bezig met het importeren vanuit Excel.");
                BackgroundWorker Buiworker = new BackgroundWorker
                {
                    WorkerReportsProgress = false
                };

                // DoWork runs on a thread-pool thread and gets the file name passed to
                // RunWorkerAsync below. Any exception thrown there is handed to
                // ImporteerBuiCompleet as e.Error instead of being raised here.
                Buiworker.DoWork += (Bron, Argumenten) => ImporteerBui((string)Argumenten.Argument);
                Buiworker.RunWorkerCompleted += ImporteerBuiCompleet;
                Buiworker.RunWorkerAsync(BuiBestand.FileName);
            }
        }

        /// <summary>
        /// Runs on the UI thread once the background import has finished or failed, and closes the
        /// progress dialog before anything else so that later message dialogs are not hidden behind
        /// it.
        /// </summary>
        private async void ImporteerBuiCompleet(object sender, RunWorkerCompletedEventArgs e)
        {
            await VoortgangsDialoog.CloseAsync();            
            {
                // On failure the Excel COM objects held in the Werkboek and Sheet fields are let
                // go, so a half-finished import leaves no workbook open for the next one.
                if (e.Error != null)
                {
                    Sheet = null;
                    // Each release sits in its own try, so a workbook that is already closed or
                    // was never opened does not stop Excel itself from being quit.
                    try
                    {
                        Werkboek.Close();
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(Werkboek);
                        Werkboek = null;
                    }
                    catch(Exception) { }
                    try
                    {
                        ExcelApplicatie.Quit();
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(ExcelApplicatie);
                        ExcelApplicatie = null;
                    }
                    catch (Exception) { }
                    // Collecting twice with a wait for finalizers in between lets the COM wrappers
                    // that were just released be finalized, which is the usual way to get an Excel
                    // interop process to end.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    await ShowMessage("IMPORTEREN", "Er is een fout opgetreden bij het importeren.", MessageDialogStyle.Affirmative);
                    return;
                }
                // Each shower's Location becomes a one-point rectangle, so Intersects keeps only
                // the showers that lie inside the map's current view.
                BuienTabel.ItemsSource = new ObservableCollection<Bui>(ViewModel.Buien.Where(Parameter => BuienKaart.BoundingRectangle.Intersects(new LocationRect(new List<Location>() { Parameter.Location }))));
                BuienTekenen();
                await ShowMessage("IMPORTEREN", "Bui geimporteerd vanuit Excel.", MessageDialogStyle.Affirmative);
                // With UseShellExecute the folder path is opened by the shell, showing the folder
                // that holds the saved shower files.
                Process.Start(new ProcessStartInfo(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "regenmeters")) { UseShellExecute = true });
            }            
        }

        /// <summary>
        /// The input dialog's task ends on a thread-pool thread, so the capture is sent back to the
        /// UI thread through Dispatcher.Invoke.
        /// </summary>
        private void GebeurtenisScreenshotMaken(object sender, RoutedEventArgs e)
        {
            this.ShowInputAsync("SCHERMDUMP MAKEN", "Geef een resolutie factor op (1-10).").ContinueWith(Parameter =>
            {
                if (Parameter.Result != null)
                {
                    int Factor;
                    // A failed parse leaves Factor at 0, so any input that is not a positive whole
                    // number is ignored, and a null result ends without a capture.
                    int.TryParse(Parameter.Result, out Factor);
                    if (Factor > 0)
                    {
                        Dispatcher.Invoke(() => GebeurtenisScreenshot(Factor));
                    }
                }
            });
            return;
        }

        /// <summary>
        /// For each whole-municipality histogram entry, renders the window plus two extra panels
        /// below it into one PNG. The image size and DPI are both scaled by Factor.
        /// </summary>
        private void GebeurtenisScreenshot(int Factor)
        {
            // The folder is created when it does not exist yet, so the first capture in a new
            // project works too.
            string Map = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "screenshots");
            if (!Directory.Exists(Map))
            {
                Directory.CreateDirectory(Map);
            }
            // Without an active municipality nothing is captured.
            if (HistogramGemeentenOverzichtTabel.ItemsSource is ObservableCollection<HistogramGemeenteGebeurtenis> HistogramGemeenten && ViewModel.Gemeenten.Any(Parameter => Parameter.Actief))
            {
                // One subfolder per run, named after the first active municipality plus a
                // timestamp, keeps each series of images apart.
                string SubMap = Path.Combine(Map, ViewModel.Gemeenten.Where(Parameter => Parameter.Actief).FirstOrDefault().Omschrijving + "_" + DateTime.Now.ToString("yyyyMMdd HHmmss"));
                Directory.CreateDirectory(SubMap);
                // Switching the menu, the tab and the filter first makes sure the controls that
                // are rendered are the ones belonging to the overview page.
                Menu.SelectedItem = Radartellingen;
                TellingenControl.SelectedIndex = 0;
                ViewModel.RadarInstellingen.Filter = Filter.Overzicht;
                // Only entries with an empty or whitespace Kern are captured, and each one is
                // selected and made visible before its render.
                foreach (HistogramGemeenteGebeurtenis HistogramGemeente in HistogramGemeenten.Where(Parameter => string.IsNullOrWhiteSpace(Parameter.Kern)))
                {
                    // The file name comes from the entry's start time, so two entries that start
                    // at the same minute and second overwrite each other, because File.Create
                    // replaces an existing file.
                    string Bestand = Path.Combine(SubMap, HistogramGemeente.DatumBegin.ToString("yyyyMMdd HHmmss") + ".png");
                    HistogramGemeentenOverzichtTabel.SelectedItem = HistogramGemeente;
                    HistogramGemeente.Zichtbaar = true;
                    // The extra height makes room under the window for the side-by-side panels.
                    // For example, with Width and ActualWidth 1200, Height 800 and Factor 2, 632 ×
                    // 600/585 ≈ 648.2 gives (int)1448.2 = 1448 × 2 = 2896 pixels high and 1200 × 2
                    // = 2400 wide, at 192 DPI.
                    RenderTargetBitmap Bitmap = new RenderTargetBitmap((int)Width * Factor, (int)(Height + 632 * (ActualWidth / 2.0 / 585.0)) * Factor, 96 * Factor, 96 * Factor, PixelFormats.Pbgra32);
                    double X = 0, Y = 0;
                    ViewModel.RadarInstellingen.DataFilter = 3;
                    // Invoking at ApplicationIdle lets bindings and layout catch up with the new
                    // DataFilter value before the window is drawn into the bitmap.
                    Dispatcher.Invoke(new Action(() =>
                    {                        
                        Bitmap.Render(this);
                    }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                    // The next panels start below the window's own height, in the extra area of
                    // the bitmap.
                    Y += ActualHeight;
                    ViewModel.RadarInstellingen.DataFilter = DataFilter.Neerslag;
                    Dispatcher.Invoke(new Action(() =>
                    {
                        DrawingVisual DrawingVisual = new DrawingVisual();
                        // Verhouding scales the panel to half the window width. For example,
                        // ActualWidth 1200 and a RadarLocatie 800 wide give 0.75, so it is drawn
                        // 600 wide at its scaled height.
                        double Verhouding = ActualWidth / 2 / RadarLocatie.ActualWidth;
                        using (DrawingContext Context = DrawingVisual.RenderOpen())
                        {
                            VisualBrush Kwast = new VisualBrush(RadarLocatie);
                            Size VisualSize = new Size(RadarLocatie.ActualWidth * Verhouding, RadarLocatie.ActualHeight * Verhouding);
                            // A VisualBrush paints the live control into a rectangle at (X, Y), so
                            // the panel is drawn at that spot without being moved in the window.
                            Context.DrawRectangle(Kwast, null, new Rect(new Point(X, Y), VisualSize));
                        }
                        Bitmap.Render(DrawingVisual);
                    }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                    // The second panel goes beside the first one, in the right half of the extra
                    // area.
                    X += ActualWidth / 2;
                    ViewModel.RadarInstellingen.DataFilter = DataFilter.Factoren;
                    Dispatcher.Invoke(new Action(() =>
                    {
                        DrawingVisual DrawingVisual = new DrawingVisual();
                        double Verhouding = ActualWidth / 2 / Herhalingstijd.ActualWidth;
                        using (DrawingContext Context = DrawingVisual.RenderOpen())
                        {
                            VisualBrush Kwast = new VisualBrush(Herhalingstijd);
                            Size VisualSize = new Size(Herhalingstijd.ActualWidth * Verhouding, Herhalingstijd.ActualHeight * Verhouding);
                            Context.DrawRectangle(Kwast, null, new Rect(new Point(X, Y), VisualSize));
                        }
                        Bitmap.Render(DrawingVisual);
                    }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                    // Opslaan ---
                    PngBitmapEncoder Encoder = new PngBitmapEncoder();
                    // The finished bitmap becomes a single PNG frame and is written to the entry's
                    // file, replacing any file already there.
                    Encoder.Frames.Add(BitmapFrame.Create(Bitmap));
                    using (var Stroom = System.IO.File.Create(Bestand))
                    {
                        Encoder.Save(Stroom);
                    }
                }                
            }            
        }        

        /// <summary>
        /// Works the same way as GebeurtenisScreenshotMaken, but captures only the window as it is
        /// right now.
        /// </summary>
        private void ScreenshotMaken(object sender, RoutedEventArgs e)
        {
            this.ShowInputAsync("SCHERMDUMP MAKEN", "Geef een resolutie factor op (1-10).").ContinueWith(Parameter =>
            {
                if (Parameter.Result != null)
                {
                    int Factor;
                    int.TryParse(Parameter.Result, out Factor);
                    if (Factor > 0)
                    {
                        Dispatcher.Invoke(() => Screenshot(Factor));
                    }
                }
            });
            return;
        }

        private void Screenshot(int Factor)
        {
            string Map = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "screenshots");
            // The name has one-second resolution, so two captures within the same second write to
            // the same file.
            string Bestand = Path.Combine(Map, DateTime.Now.ToString("yyyyMMdd HHmmss") + ".png");
            if (!Directory.Exists(Map))
            {
                Directory.CreateDirectory(Map);
            }
            // The bitmap is Width × Height scaled by Factor, with the DPI scaled the same way, so
            // the window is drawn at Factor times its pixel density.
            RenderTargetBitmap Bitmap = new RenderTargetBitmap((int)Width * Factor, (int)Height * Factor, 96 * Factor, 96 * Factor, PixelFormats.Pbgra32);
            Bitmap.Render(this);
            PngBitmapEncoder Encoder = new PngBitmapEncoder();
            Encoder.Frames.Add(BitmapFrame.Create(Bitmap));
            using (var Stroom = System.IO.File.Create(Bestand))
            {
                Encoder.Save(Stroom);
            }
        }

        //-----------------------------------------------

        private void BuiSelecteren(object sender, MouseButtonEventArgs e)
        {
            // A Bui as sender (a map pin) reacts only to a double click. Any other sender uses the
            // table selection and reacts when a row is selected.
            e.Handled = true;
            Bui Bui = sender as Bui;
            bool Reageren = false;
            if (Bui != null)
            {
                if (e.ClickCount.Equals(2))
                {
                    Reageren = true;
                }
            }
            else
            {
                // With no selected row this is null, and nothing happens.
                Bui = BuienTabel.SelectedItem as Bui;
                Reageren = Bui != null;
            }
            if (Reageren)
            {
                // This application setting counter goes up by one each time a shower is opened.
                ValneMex.Properties.Settings.Default.AantalArchief++;
                if (Logboek != null)
                {
                    // Any earlier log window is closed first, so only one Logboek is open at a
                    // time.
                    Logboek.Close();
                    Logboek = null;
                }
                // The log window shares this window's DataContext, so it binds to the same view
                // model.
                Logboek = new Logboek(Bui)
                {
                    DataContext = DataContext
                };
                Logboek.Show();
                // The radar settings are filled before BestandOpenen, which then adds dates,
                // coordinates and gauge values from the file.
                ViewModel.RadarInstellingen.Locatie = Bui.Locatie;
                ViewModel.RadarInstellingen.ModuleNaam = Bui.ModuleNaam;
                ViewModel.RadarInstellingen.ModuleType = Bui.ModuleType;                
                // The path must match the name used when the shower was saved:
                // X_Y_yyyyMMddHHmm.valnemex in the "regenmeters" folder.
                BestandOpenen(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "regenmeters", Bui.Vak.X.ToString() + "_" + Bui.Vak.Y.ToString() + "_" + Bui.DatumBegin.ToString("yyyyMMddHHmm") + ".valnemex"));
                // The radar page is selected before the search is queued, so RadarZoeken works on
                // that page.
                Menu.SelectedItem = Radarmetingen;
                e.Handled = true;
                // Queued at Loaded priority, RadarZoeken runs after the page switch has been laid
                // out rather than inside this mouse handler.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() => RadarZoeken(this, new EventArgs())));                
            }
        }

        /// <summary>
        /// Loads a saved .valnemex file into ViewModel.RadarInstellingen and then sets Offline. A
        /// "bui" file gives the gauge values, the period and the coordinates, and any other file is
        /// read from its "radar" node.
        /// </summary>
        private void BestandOpenen(string BestandPad)
        {
            // The radar view is unlocked before new settings are written into it.
            RadarOntgrendelen(this, new EventArgs());
            // XML inlezen ---
            XmlDocument Xml = new XmlDocument();
            // The load is outside the try, so a missing or malformed file throws to the caller
            // instead of being swallowed.
            Xml.Load(BestandPad);
            try
            {                
                // Regenmetergegevens ---
                ViewModel.RadarInstellingen.Raster = "15";
                // A "bui" node marks a file saved by BuiToevoegen, and anything else is treated as
                // a radar event file.
                XmlNode XmlNodeMeting = Xml.SelectSingleNode("//bui");
                if (XmlNodeMeting != null)
                {
                    // Each "neerslag" element becomes one RegenmeterWaarde, in document order.
                    XmlNodeList XmlNodeLijst = Xml.SelectNodes("//bui//neerslag");
                    int I = 0;
                    foreach (XmlNode XmlNode in XmlNodeLijst)
                    {
                        DateTime Datum = new DateTime();
                        // A date that fails to parse leaves Datum at DateTime.MinValue, and that
                        // value is still stored.
                        DateTime.TryParseExact(XmlNode.Attributes["datum"].Value, "yyyyMMdd HH:mm", null, DateTimeStyles.None, out Datum);
                        // The first element sets the start and the last one sets the end. For
                        // example, elements at 12:00, 12:05 and 12:10 give a begin of 12:00 and an
                        // end of 12:10.
                        if (I.Equals(0))
                        {
                            ViewModel.RadarInstellingen.DatumBegin = Datum;
                        }
                        double Neerslag;
                        // Values are parsed with the invariant culture because BuiToevoegen writes
                        // them with a dot as decimal separator, so "1.5" reads as 1.5 whatever the
                        // system locale is.
                        double.TryParse(XmlNode.Attributes["waarde"].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out Neerslag);
                        ViewModel.RadarInstellingen.RegenmeterWaarden.Add(new RegenmeterWaarde()
                        {
                            Datum = Datum,
                            Neerslag = Neerslag
                        });
                        I++;
                        if (I.Equals(XmlNodeLijst.Count))
                        {
                            ViewModel.RadarInstellingen.DatumEind = Datum;
                        }
                    }                    
                    // The coordinates are copied from the file as text, without being parsed.
                    ViewModel.RadarInstellingen.Breedtegraad = XmlNodeMeting.Attributes["breedtegraad"].Value;
                    ViewModel.RadarInstellingen.Lengtegraad = XmlNodeMeting.Attributes["lengtegraad"].Value;
                }
                // Radargegevens ---
                else
                {
                    int X, Y;
                    // A missing "radar" node or a missing attribute throws here, and the empty
                    // catch below then leaves the settings only partly filled.
                    XmlNode XmlNodeRadar = Xml.SelectSingleNode("//radar");
                    int.TryParse(XmlNodeRadar.Attributes["x"].Value, out X);
                    int.TryParse(XmlNodeRadar.Attributes["y"].Value, out Y);
                    // This finds the first municipality that owns a cell with this X and Y, and
                    // then that cell. When no municipality has it, FirstOrDefault returns null and
                    // the following member access throws, which the catch below absorbs.
                    RadarVak RadarVak = ViewModel.Gemeenten.Where(Parameter => Parameter.RadarVakken.Where(SubParameter => SubParameter.X.Equals(X) && SubParameter.Y.Equals(Y)).Count() > 0).FirstOrDefault().RadarVakken.Where(Parameter => Parameter.X.Equals(X) && Parameter.Y.Equals(Y)).FirstOrDefault();
                    ViewModel.RadarInstellingen.Breedtegraad = RadarVak.Breedtegraad.ToString(CultureInfo.InvariantCulture);
                    ViewModel.RadarInstellingen.Lengtegraad = RadarVak.Lengtegraad.ToString(CultureInfo.InvariantCulture);
                    DateTime DatumBegin, DatumEind;
                    // Both dates use the same "yyyyMMdd HH:mm" format as the shower files, and a
                    // failed parse leaves DateTime.MinValue.
                    DateTime.TryParseExact(XmlNodeRadar.Attributes["datum_begin"].Value, "yyyyMMdd HH:mm", null, DateTimeStyles.None, out DatumBegin);
                    DateTime.TryParseExact(XmlNodeRadar.Attributes["datum_eind"].Value, "yyyyMMdd HH:mm", null, DateTimeStyles.None, out DatumEind);
                    ViewModel.RadarInstellingen.DatumBegin = DatumBegin;
                    ViewModel.RadarInstellingen.DatumEind = DatumEind;
                }
            }
            catch {  }
            // Offline is set even when reading failed inside the try.
            Offline = true;
        }

        //-----------------------------------------------

        private async void BuiToevoegen(object sender, RoutedEventArgs e)
        {
            // Reads showers from a rain-gauge spreadsheet, saves each one as .valnemex and .txt in
            // "regenmeters", adds it to ViewModel.Buien and refreshes the table and map.
            OpenFileDialog RegenmeterBestand = new OpenFileDialog() { Filter = "Excel (*.xlsx)|*.xlsx|Excel 97-2003 (*.xls)|*.xls|CSV (*.csv)|*.csv" };
            if (RegenmeterBestand.ShowDialog()==true)
            {
                // The lambda is async void, so the outer await ends once the lambda reaches its
                // first await, and the rest of the work continues later on the UI thread.
                await Dispatcher.BeginInvoke(new Action(async () =>
                {
                    List<Bui> Buien = new List<Bui>();
                    int RegenmeterRij = 0;
                    // A new ExcelBestand and a reset row number are made for each file, so values
                    // from an earlier file are not carried over.
                    foreach (string BestandPad in RegenmeterBestand.FileNames)
                    {
                        bool Doorgaan = true;
                        ExcelBestand Bestand = new ExcelBestand(ViewModel.Gemeenten, ViewModel.Instellingen.ProjectenDirectory);
                        RegenmeterRij = 0;
                        // Ophalen reports through its ref arguments whether it could go on and
                        // which row to use, and this switch chooses between asking the user for
                        // the row or reading straight away.
                        Bestand.Ophalen(BestandPad, ref Doorgaan, ref RegenmeterRij);
                        switch (Doorgaan)
                        {
                            case false:
                                {                                    
                                    // The prompt is awaited, so the showers are read with the
                                    // row given before they are saved below.
                                    string Invoer = await this.ShowInputAsync("REGENMETER-UPLOAD", "Geef het rij-getal in waar de tekst \"stationMetadataId\" voorkomt.");
                                    if (Invoer != null)
                                    {
                                        int Rij;
                                        int.TryParse(Invoer, out Rij);
                                        // A row that is zero, negative or not a number reads
                                        // nothing, and Buien stays as it was.
                                        if (Rij > 0)
                                        {
                                            // The data points below are read from this same row.
                                            RegenmeterRij = Rij;
                                            Werkboek = null;
                                            // The opened workbook and its first sheet are kept in
                                            // the Werkboek and Sheet fields, because the saving
                                            // loop below reads dates and data points from Sheet
                                            // again. Excel sheet numbers start at 1.
                                            Werkboek = Bestand.Openen();
                                            Sheet = null;
                                            Sheet = (Microsoft.Office.Interop.Excel.Worksheet)Werkboek.Sheets[1];
                                            Buien = await Bestand.VVDB_InlezenAsync(Sheet, Rij);
                                        }
                                    }
                                }
                                break;
                            // VVDB ---
                            case true:
                                {
                                    // Here Ophalen found the row itself, and RegenmeterRij holds
                                    // it for reading both the showers and, further down, the data
                                    // points.
                                    Werkboek = null;
                                    Werkboek = Bestand.Openen();
                                    Sheet = null;
                                    Sheet = (Microsoft.Office.Interop.Excel.Worksheet)Werkboek.Sheets[1];
                                    Buien = await Bestand.VVDB_InlezenAsync(Sheet, RegenmeterRij);
                                }
                                break;
                        }                            
                    }
                    // Each shower gets its own XML document and its own text file, and the folder
                    // is created if needed.
                    if (Buien != null)
                    {
                        foreach (Bui Bui in Buien)
                        {
                            // Opslaan van de Bui ---
                            string Map = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "regenmeters");
                            if (!Directory.Exists(Map))
                            {
                                Directory.CreateDirectory(Map);
                            }
                            // Bui toevoegen ---
                            ViewModel.Buien.Add(Bui);
                            // XML ---
                            XmlDocument Xml = new XmlDocument();
                            // DocumentElement is still null in a new document, so InsertBefore
                            // puts the declaration first in the document.
                            XmlDeclaration XmlVerklaring = Xml.CreateXmlDeclaration("1.0", "UTF-8", null);
                            XmlElement XmlRoot = Xml.DocumentElement;
                            Xml.InsertBefore(XmlVerklaring, XmlRoot);
                            XmlElement XmlBui = Xml.CreateElement("bui");
                            XmlAttribute XmlLocatie = Xml.CreateAttribute("locatie");
                            XmlLocatie.Value = Bui.Locatie;
                            XmlBui.Attributes.Append(XmlLocatie);
                            XmlAttribute XmlModuleNaam = Xml.CreateAttribute("modulenaam");
                            XmlModuleNaam.Value = Bui.ModuleNaam;
                            XmlBui.Attributes.Append(XmlModuleNaam);
                            XmlAttribute XmlModuleType = Xml.CreateAttribute("moduletype");
                            XmlModuleType.Value = Bui.ModuleType;
                            XmlBui.Attributes.Append(XmlModuleType);                           
                            // The source link is built from the shower's date range and its cell
                            // coordinates. The coordinates use the invariant culture so they
                            // always carry a dot as decimal separator.
                            string Url = @"https://open-meteo.com/en/docs/historical-weather-api?start_date=" + Bui.DatumBegin.ToString("yyyy-MM-dd") + "&end_date=" + Bui.DatumEind.ToString("yyyy-MM-dd") + @"#latitude=" + Bui.Vak.Breedtegraad.ToString(CultureInfo.InvariantCulture) + "&longitude=" + Bui.Vak.Lengtegraad.ToString(CultureInfo.InvariantCulture) + @"&hourly=rain";
                            XmlAttribute XmlBronUrl = Xml.CreateAttribute("bronurl");
                            XmlBronUrl.Value = Url;
                            XmlBui.Attributes.Append(XmlBronUrl);                                    
                            XmlAttribute XmlX = Xml.CreateAttribute("x");
                            // The cell coordinates are written as whole numbers, which
                            // BuienInlezen and BestandOpenen parse back with int.TryParse.
                            XmlX.Value = ((int)Bui.Vak.X).ToString();
                            XmlBui.Attributes.Append(XmlX);
                            XmlAttribute XmlY = Xml.CreateAttribute("y");
                            XmlY.Value = ((int)Bui.Vak.Y).ToString();
                            XmlBui.Attributes.Append(XmlY);
                            XmlAttribute XmlBreedtegraad = Xml.CreateAttribute("breedtegraad");
                            XmlBreedtegraad.Value = Bui.Vak.Breedtegraad.ToString(CultureInfo.InvariantCulture);
                            XmlBui.Attributes.Append(XmlBreedtegraad);
                            XmlAttribute XmlLengtegraad = Xml.CreateAttribute("lengtegraad");
                            XmlLengtegraad.Value = Bui.Vak.Lengtegraad.ToString(CultureInfo.InvariantCulture);
                            XmlBui.Attributes.Append(XmlLengtegraad);
                            ExcelBestand ExcelBestand = new ExcelBestand(ViewModel.Gemeenten, ViewModel.Instellingen.ProjectenDirectory);
                            // One "neerslag" element is written for each date read from the sheet,
                            // in the order ExcelBestand gives them.
                            List<DateDatapunt> LijstDatapunten = ExcelBestand.VVDB_DatumsOphalen(Sheet);
                            foreach (DateDatapunt Datapunt in LijstDatapunten)
                            {
                                XmlElement XmlNeerslag = Xml.CreateElement("neerslag");
                                XmlAttribute XmlDatum = Xml.CreateAttribute("datum");
                                XmlDatum.Value = Datapunt.DatumBegin.ToString("yyyyMMdd HH:mm");
                                XmlNeerslag.Attributes.Append(XmlDatum);
                                XmlAttribute XmlWaarde = Xml.CreateAttribute("waarde");
                                // The looked-up value has commas turned into dots, so the
                                // invariant-culture parse in BestandOpenen and BuienInlezen reads
                                // "1,5" as 1.5.
                                XmlWaarde.Value = Bui.DatapuntNeerslag[Datapunt].Replace(",", ".");
                                XmlNeerslag.Attributes.Append(XmlWaarde);
                                XmlBui.AppendChild(XmlNeerslag);
                            }
                            Xml.AppendChild(XmlBui);
                            // This name must match the one rebuilt in BuiSelecteren and
                            // BuiVerwijderen, or the shower can no longer be opened or deleted.
                            Xml.Save(Path.Combine(Map, Bui.Vak.X.ToString() + "_" + Bui.Vak.Y.ToString() + "_" + Bui.DatumBegin.ToString("yyyyMMddHHmm") + ".valnemex"));
                            // The schema starts as a header row, a blank line and a value row with
                            // placeholders, and the replacement below fills in the values.
                            var schema = @"x,y,lengtegraad,breedtegraad,cbs_code,straal,weerstation

0,0,{Lengtegraad},{Breedtegraad},CBS,0,";
                            // The schema's value row is filled with the cell's actual values under
                            // its header. When the cell has no weather station, "-1" is written
                            // instead.
                            schema = schema.Replace("0,0,{Lengtegraad},{Breedtegraad},CBS,0", Bui.Vak.X.ToString() + "," + Bui.Vak.Y.ToString() + "," + Bui.Vak.Lengtegraad.ToString(CultureInfo.InvariantCulture) + "," + Bui.Vak.Breedtegraad.ToString(CultureInfo.InvariantCulture) + ",CBS,0," + (string.IsNullOrWhiteSpace(Bui.Vak.Weerstation) ? "-1" : Bui.Vak.Weerstation));
                            // The header template gets the shower's start time and a grid of
                            // Rastergrootte by Rastergrootte cells, for example "GRID:3 x 3 x 1 x
                            // 1" when the spinner is set to 3.
                            var KopregelSjabloon = @"LOCATION,DATETIME,GRID:120 x 120 x 1 x 1,5,0";
                            LocationRect MapBoundingRectangle = BuienKaart.BoundingRectangle;
                            int Rastergrootte = (int)ViewModel.ExtraInstellingen.BuienWeergaveGrootteSpinner.Value;
                            var deltastr = "0,0,0,0,255";
                            var Kopregel = KopregelSjabloon.Replace("DATETIME", Bui.DatumBegin.ToString("yyyy-MM-dd HH:mm:ss")).Replace("GRID:120 x 120 x 1 x 1", "GRID:" + Rastergrootte + " x " + Rastergrootte + " x 1 x 1");
                            // Tekst starts with its own unfilled header line, and one record of
                            // two lines is appended to it for each data point.
                            string Tekst = "LOCATION,DATETIME,GRID:0 x 0 x 1 x 1,5,0" + "\r\n";
                            int Loops = 0;
                            double ExtraTijd = 0;
                            bool First = true;
                            // Data points are read from the same sheet and row as the showers,
                            // limited to this shower's start and end, both given as yyyyMMddHHmm.
                            foreach (Datapunt Datapunt in ExcelBestand.VVDB_DatapuntenOphalen(Sheet, RegenmeterRij, Bui.DatumBegin.ToString("yyyyMMddHHmm"), Bui.DatumEind.ToString("yyyyMMddHHmm"), ViewModel.Instellingen.ProjectenDirectory, ViewModel.Gemeenten))
                            {
                                // 0,0 ---
                                if ((MapBoundingRectangle.Center.Latitude < Convert.ToDouble(Datapunt.Lenbreedtegraad[1],NumberFormatInfo.InvariantInfo) && MapBoundingRectangle.Center.Latitude + MapBoundingRectangle.Height / 2.0 >= Convert.ToDouble(Datapunt.Lenbreedtegraad[1], NumberFormatInfo.InvariantInfo)) ||
                                    (MapBoundingRectangle.Center.Latitude > Convert.ToDouble(Datapunt.Lenbreedtegraad[1], NumberFormatInfo.InvariantInfo) && MapBoundingRectangle.Center.Latitude - MapBoundingRectangle.Height / 2.0 <= Convert.ToDouble(Datapunt.Lenbreedtegraad[1], NumberFormatInfo.InvariantInfo))
                                    )
                                {
                                    if (MapBoundingRectangle.Center.Longitude > Convert.ToDouble(Datapunt.Lenbreedtegraad[0], NumberFormatInfo.InvariantInfo) && MapBoundingRectangle.Center.Longitude - MapBoundingRectangle.Width / 2.0 <= Convert.ToDouble(Datapunt.Lenbreedtegraad[0], NumberFormatInfo.InvariantInfo) &&
                                        MapBoundingRectangle.Center.Latitude < Convert.ToDouble(Datapunt.Lenbreedtegraad[1], NumberFormatInfo.InvariantInfo) && MapBoundingRectangle.Center.Latitude + MapBoundingRectangle.Height / 2.0 >= Convert.ToDouble(Datapunt.Lenbreedtegraad[1], NumberFormatInfo.InvariantInfo))
                                    {
                                        Kopregel = Kopregel.Replace("0 x 0 x 1 x 1", ((MapBoundingRectangle.Center.Longitude - MapBoundingRectangle.Width / 2.0 - Convert.ToDouble(Datapunt.Lenbreedtegraad[0], NumberFormatInfo.InvariantInfo)) / ((360.0 / 94) / 1000 / (5.0 / 1000)) / (360.0 / 94)).ToString(CultureInfo.InvariantCulture).Replace(",", ".") + " x " + ((MapBoundingRectangle.Center.Latitude - MapBoundingRectangle.Height / 2.0 - Convert.ToDouble(Datapunt.Lenbreedtegraad[1], NumberFormatInfo.InvariantInfo)) / ((360.0 / 94) / 1000 / (5.0 / 1000)) / (360.0 / 94)).ToString(CultureInfo.InvariantCulture).Replace(",", ".") + " x 1 x 1");
                                        ExtraTijd = (360 / 94) / 1000 * 5;
                                    }
                                }
                                // Loop ---
                                string Regel = Kopregel.Replace("LOCATION", Datapunt.PlaatsLandCode).Replace("DATETIME", Datapunt.DatumBegin.AddHours(-(ExtraTijd * (Loops + 1))).ToString("yyyy-MM-dd HH:mm:ss"));
                                // Any "unknown" in the header line becomes "2023". The data line
                                // is the fixed delta prefix, then the rain value, then a comma.
                                Tekst += Regel.Replace("unknown", "2023") + "\r\n" + deltastr.Replace("\r\n", "") + "," + Datapunt.Regenwaarde + ",";
                                // Each record holds Rastergrootte × Rastergrootte cells. The rain
                                // value fills the first cell and this loop pads the rest with
                                // zeros. For example, Rastergrootte 3 gives the value plus 8 zeros,
                                // so 9 cells.
                                for (int Index = (Rastergrootte * Rastergrootte) - 1; Index > 0; Index -= 1)
                                {
                                    Tekst += "0,";
                                }
                                Tekst = Tekst.TrimEnd(',') + "\r\n";
                                // Only the first data point adds its start time and the ".step"
                                // suffix to the schema's value row. For example, X 12, Y 34,
                                // longitude 5.1, latitude 52.3 and no station give
                                // "12,34,5.1,52.3,CBS,0,-1," followed by that suffix.
                                if (First)
                                {
                                    schema += Datapunt.DatumBegin.ToString("yyyyMMddHHmm") + ",0,0,.step";
                                    First = false;
                                }
                                // Loops counts the records written so far and feeds the time shift
                                // in the next record.
                                Loops += 1;
                            }
                            // Splitting on CRLF with RemoveEmptyEntries drops blank lines, such as
                            // the empty line inside the schema. Lines starting with "0;0;0" or
                            // containing "999" are also left out of the .txt file. The file name
                            // uses the same X_Y_yyyyMMddHHmm pattern as the .valnemex file, so
                            // both are found and deleted together.
                            File.WriteAllLines(Path.Combine(Map, Bui.Vak.X.ToString() + "_" + Bui.Vak.Y.ToString() + "_" + Bui.DatumBegin.ToString("yyyyMMddHHmm") + ".txt"), (schema + Tekst).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Where((Parameter, Index) => !(Parameter.StartsWith("0;0;0") || Parameter.Contains("999"))));
                        }
                    }
                    // Buien-overzicht ---
                    if (ViewModel.Buien.Count.Equals(0))
                    {
                        // With no showers at all the table is cleared, a message is shown, and the
                        // folder is not opened.
                        BuienTabel.ItemsSource = null;
                        await ShowMessage("REGENBUI-UPLOAD", "Er is geen enkele regenbui aanwezig.\r\nControleer of er daadwerkelijk enkele regenbuien zijn.", MessageDialogStyle.Affirmative);
                        return;
                    }
                    // The table is rebuilt from the whole collection filtered by the map view, so
                    // showers added here appear only when they lie in that view.
                    BuienTabel.ItemsSource = new ObservableCollection<Bui>(ViewModel.Buien.Where(Parameter => BuienKaart.BoundingRectangle.Intersects(new LocationRect(new List<Location>() { Parameter.Location }))));
                    BuienTekenen();
                    // The import message appears only when showers were read, and the folder is
                    // opened in both cases.
                    if (Buien != null)
                    {
                        await ShowMessage("IMPORTEREN", "Geimporteerd vanuit Excel.", MessageDialogStyle.Affirmative);
                    }
                    Process.Start(new ProcessStartInfo(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "regenmeters")) { UseShellExecute = true });
                }));
            }            
        }

        //-----------------------------------------------

        private void RadarGebeurtenisVerwijderen(object sender, RoutedEventArgs e)
        {
            // Deletes the checked radar events. Their .valnemex and .txt files in the "radar"
            // folder follow the same X_Y_yyyyMMddHHmm naming used for showers.
            string Map = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "radar");
            List<RadarGebeurtenis> Verwijderen = new List<RadarGebeurtenis>();
            // Items are first collected and removed afterwards, because removing from the
            // collection while this Where query enumerates it would throw.
            foreach (RadarGebeurtenis RadarGebeurtenis in ViewModel.RadarGebeurtenissen.Where(Parameter => Parameter.Verwijderen))
            {
                // File.Delete does not throw when the file is missing, so an event with only one
                // of its two files is still removed.
                File.Delete(Path.Combine(Map, RadarGebeurtenis.Vak.X.ToString() + "_" + RadarGebeurtenis.Vak.Y.ToString() + "_" + RadarGebeurtenis.DatumBegin.ToString("yyyyMMddHHmm") + ".valnemex"));
                File.Delete(Path.Combine(Map, RadarGebeurtenis.Vak.X.ToString() + "_" + RadarGebeurtenis.Vak.Y.ToString() + "_" + RadarGebeurtenis.DatumBegin.ToString("yyyyMMddHHmm") + ".txt"));
                Verwijderen.Add(RadarGebeurtenis);
            }
            foreach (RadarGebeurtenis RadarGebeurtenis in Verwijderen)
            {
                ViewModel.RadarGebeurtenissen.Remove(RadarGebeurtenis);
            }
            // The table and the map layer are rebuilt after the removals, so deleted events
            // disappear from both.
            GebeurtenissenTabel.ItemsSource = new ObservableCollection<RadarGebeurtenis>(ViewModel.RadarGebeurtenissen.Where(Parameter => RadarGebeurtenissenKaart.BoundingRectangle.Intersects(new LocationRect(new List<Location>() { Parameter.Location }))));
            RadarGebeurtenissenTekenen();
        }

        /// <summary>
        /// Checking every event marks them all for RadarGebeurtenisVerwijderen, and the deselect
        /// handler below clears all of these marks again.
        /// </summary>
        private void RadarGebeurtenissenSelecteren(object sender, RoutedEventArgs e)
        {
            foreach (RadarGebeurtenis RadarGebeurtenis in ViewModel.RadarGebeurtenissen)
            {
                RadarGebeurtenis.Verwijderen = true;
            }
        }

        private void RadarGebeurtenissenDeselecteren(object sender, RoutedEventArgs e)
        {
            foreach (RadarGebeurtenis RadarGebeurtenis in ViewModel.RadarGebeurtenissen)
            {
                RadarGebeurtenis.Verwijderen = false;
            }
        }

        /// <summary>
        /// Deletes the checked showers and their two files from "regenmeters", using the same
        /// naming as BuiToevoegen, then refreshes the table and map.
        /// </summary>
        private void BuiVerwijderen(object sender, RoutedEventArgs e)
        {
            string Map = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "regenmeters");
            List<Bui> Verwijderen = new List<Bui>();
            // Collected first and removed afterwards, for the same reason as the radar events: the
            // Where query still enumerates ViewModel.Buien.
            foreach (Bui Domein in ViewModel.Buien.Where(Parameter => Parameter.Verwijderen))
            {
                File.Delete(Path.Combine(Map, Domein.Vak.X.ToString() + "_" + Domein.Vak.Y.ToString() + "_" + Domein.DatumBegin.ToString("yyyyMMddHHmm") + ".valnemex"));
                File.Delete(Path.Combine(Map, Domein.Vak.X.ToString() + "_" + Domein.Vak.Y.ToString() + "_" + Domein.DatumBegin.ToString("yyyyMMddHHmm") + ".txt"));
                Verwijderen.Add(Domein);
            }
            foreach (Bui Domein in Verwijderen)
            {
                ViewModel.Buien.Remove(Domein);
            }
            BuienTabel.ItemsSource = new ObservableCollection<Bui>(ViewModel.Buien.Where(Parameter => BuienKaart.BoundingRectangle.Intersects(new LocationRect(new List<Location>() { Parameter.Location }))));
            BuienTekenen();
        }

        /// <summary>
        /// Marks every shower for deletion, including the ones outside the current map view and so
        /// not shown in the table.
        /// </summary>
        private void BuienSelecteren(object sender, RoutedEventArgs e)
        {
            foreach (Bui Domein in ViewModel.Buien)
            {
                Domein.Verwijderen = true;
            }
        }

        private void BuienDeselecteren(object sender, RoutedEventArgs e)
        {
            foreach (Bui Domein in ViewModel.Buien)
            {
                Domein.Verwijderen = false;
            }
        }        

        /// <summary>
        /// Deletes checked Netatmo searches. Their .xml and .txt files are named after the
        /// description and the date as yyyyMMdd, so two searches with the same description on the
        /// same day share these files.
        /// </summary>
        private void ZoekopdrachtVerwijderen(object sender, RoutedEventArgs e)
        {
            string Map = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "netatmo");
            List<NetatmoZoekopdracht> Verwijderen = new List<NetatmoZoekopdracht>();
            foreach (NetatmoZoekopdracht Domein in ViewModel.NetatmoZoekopdrachten.Where(Parameter => Parameter.Verwijderen))
            {
                File.Delete(Path.Combine(Map, Domein.Omschrijving + "_" + Domein.Datum.ToString("yyyyMMdd") + ".xml"));
                File.Delete(Path.Combine(Map, Domein.Omschrijving + "_" + Domein.Datum.ToString("yyyyMMdd") + ".txt"));
                Verwijderen.Add(Domein);
            }
            // Removal happens after the loop, so the Where query over the collection is not
            // changed while it is being enumerated.
            foreach (NetatmoZoekopdracht Domein in Verwijderen)
            {
                ViewModel.NetatmoZoekopdrachten.Remove(Domein);
            }
            ZoekopdrachtenTabel.ItemsSource = new ObservableCollection<NetatmoZoekopdracht>(ViewModel.NetatmoZoekopdrachten.Where(Parameter => ZoekopdrachtenKaart.BoundingRectangle.Intersects(new LocationRect(new List<Location>() { Parameter.Location }))));
            NetatmoZoekopdrachtenTekenen();
        }

        /// <summary>
        /// As with the showers, every search is marked or unmarked, whether it is shown in the
        /// current map view or not.
        /// </summary>
        private void ZoekopdrachtenSelecteren(object sender, RoutedEventArgs e)
        {
            foreach (NetatmoZoekopdracht Domein in ViewModel.NetatmoZoekopdrachten)
            {
                Domein.Verwijderen = true;
            }
        }

        private void ZoekopdrachtenDeselecteren(object sender, RoutedEventArgs e)
        {
            foreach (NetatmoZoekopdracht Domein in ViewModel.NetatmoZoekopdrachten)
            {
                Domein.Verwijderen = false;
            }
        }

        //-----------------------------------------------

        private void BuienInlezen()
        {
            // Loads every .valnemex file in "regenmeters" into ViewModel.Buien, then fills the
            // table. When the folder is missing, only the table is refreshed.
            string Map = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "regenmeters");
            if (Directory.Exists(Map))
            {
                foreach (string Bestand in Directory.GetFiles(Map))
                {
                    // The extension comparison is case-sensitive, so only lowercase ".valnemex"
                    // files are loaded.
                    if (Path.GetExtension(Bestand).Equals(".valnemex"))
                    {
                        // A new Bui is made for each file and is added only when every step
                        // succeeds. Any exception, such as a missing attribute, skips the file.
                        Bui Bui = new Bui();                        
                        try
                        {
                            // XML inlezen ---
                            XmlDocument Xml = new XmlDocument();
                            Xml.Load(Bestand);                            
                            XmlNode XmlNodeMeting = Xml.SelectSingleNode("//bui");
                            XmlNodeList XmlNodeLijst = Xml.SelectNodes("//bui//neerslag");
                            // These attributes are read without checks, so a file without them,
                            // such as a radar event file, throws here and is skipped.
                            Bui.Locatie = XmlNodeMeting.Attributes["locatie"].Value;
                            Bui.ModuleNaam = XmlNodeMeting.Attributes["modulenaam"].Value;
                            Bui.ModuleType = XmlNodeMeting.Attributes["moduletype"].Value;
                            double NeerslagSom = 0;
                            int I = 0;
                            foreach (XmlNode XmlNode in XmlNodeLijst)
                            {
                                DateTime Datum = new DateTime();
                                DateTime.TryParseExact(XmlNode.Attributes["datum"].Value, "yyyyMMdd HH:mm", null, DateTimeStyles.None, out Datum);
                                // As in BestandOpenen, the first element gives DatumBegin and the
                                // last gives DatumEind, and every value is added to the sum.
                                if (I.Equals(0))
                                {
                                    Bui.DatumBegin = Datum;
                                }
                                double Neerslag;
                                // A value that fails to parse adds 0 to the sum.
                                double.TryParse(XmlNode.Attributes["waarde"].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out Neerslag);
                                NeerslagSom += Neerslag;
                                I++;
                                if (I.Equals(XmlNodeLijst.Count))
                                {
                                    Bui.DatumEind = Datum;
                                }
                            }
                            int X, Y;
                            // The cell is looked up by X and Y. When no municipality has a cell
                            // with them, the null from FirstOrDefault throws and the file is
                            // skipped.
                            int.TryParse(XmlNodeMeting.Attributes["x"].Value, out X);
                            int.TryParse(XmlNodeMeting.Attributes["y"].Value, out Y);
                            RadarVak RadarVak = ViewModel.Gemeenten.Where(Parameter => Parameter.RadarVakken.Where(SubParameter => SubParameter.X.Equals(X) && SubParameter.Y.Equals(Y)).Count() > 0).FirstOrDefault().RadarVakken.Where(Parameter => Parameter.X.Equals(X) && Parameter.Y.Equals(Y)).FirstOrDefault();
                            Bui.Vak = RadarVak;
                            Bui.Breedtegraad = XmlNodeMeting.Attributes["breedtegraad"].Value;
                            Bui.Lengtegraad = XmlNodeMeting.Attributes["lengtegraad"].Value;
                            // The sum is divided by 10000. For example, values 10 and 20 give 30 /
                            // 10000 = 0.003.
                            Bui.Neerslag = NeerslagSom / 10000;
                            // The duration is rounded to whole hours. For example, 12:00 to 13:40
                            // is 1.67 hours and gives 2, and Math.Round's default rounding turns
                            // exactly 2.5 into 2.
                            Bui.Duur = (int)Math.Round((Bui.DatumEind - Bui.DatumBegin).TotalHours);                            
                            ViewModel.Buien.Add(Bui);
                        }                        
                        catch
                        {
                        }
                    }
                }
            }
            // The table shows only loaded showers that lie inside the current view of BuienKaart.
            BuienTabel.ItemsSource = new ObservableCollection<Bui>(ViewModel.Buien.Where(Parameter => BuienKaart.BoundingRectangle.Intersects(new LocationRect(new List<Location>() { Parameter.Location }))));            
        }
    }
}
