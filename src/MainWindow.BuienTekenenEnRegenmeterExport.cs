/*
 * Draws stored rain events and search areas as shapes on two map layers, and turns the current
 * rain-gauge readings into either an Excel sheet or a saved rain event. Both drawing methods
 * follow the same path: clear the layer, lay down a semi-transparent white backdrop, then add one
 * clickable shape per view-model item with a tooltip. Each shape's colour comes from the
 * precipitation legend and the item's rainfall through BuiKleurConverter, and its opacity is bound
 * to the legend's opacity. Long jobs run on BackgroundWorkers between a progress dialog stored in
 * VoortgangsDialoog and a completion handler that closes it. The Excel export and its completion
 * handler share the ExcelApplicatie, Werkboek and Sheet fields, so the handler can clean up after
 * a failure. BuiOpslaan writes the readings to an XML file, adds the event to ViewModel.Buien,
 * logs it, downloads the surrounding radar cells for each month involved, then shows the archive
 * and redraws.
 */
using Itenso.TimePeriod;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Maps.MapControl.WPF;
using Microsoft.Office.Interop.Excel;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml;
using LocationRect = Microsoft.Maps.MapControl.WPF.LocationRect;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;
using System.Net;

namespace ValneMex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MahApps.Metro.Controls.MetroWindow
    {
        /// <summary>
        /// Rebuilds BuienLaag from ViewModel.Buien, placing one 25 by 25 ellipse per Bui at its
        /// Location. Because the layer is cleared first, calling this again after the list changes
        /// replaces the old ellipses instead of stacking new ones on top.
        /// </summary>
        private void BuienTekenen()
        {
            // MapLayer aanmaken en leeg maken
            BuienLaag.Children.Clear();

            // MapLayer achtergrond
            Rectangle BackgroundRectangle = new Rectangle
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Fill = Brushes.White,
                Opacity = 0.6
            };
            // The backdrop and the ellipses share ZIndex 0, so their order in Children decides
            // which is drawn on top. Adding the backdrop first keeps it underneath every ellipse.
            System.Windows.Controls.Panel.SetZIndex(BackgroundRectangle, 0);
            this.BuienLaag.Children.Add(BackgroundRectangle);

            // MapLayer vullen met Bui
            foreach (Bui Bui in ViewModel.Buien)
            {
                // Dispatcher gebruiken om te kunnen tekenen
                Dispatcher.Invoke(() =>
                {
                    // Ellipse aanmaken
                    Ellipse Element = new Ellipse();
                    Element.Height = 25;
                    Element.Width = 25;

                    // Ellipse binden
                    Binding OpacityBinding = new Binding();
                    // The binding has no Source, so it resolves against the ellipse's DataContext.
                    // That context must expose RadarInstellingen for the opacity to take effect.
                    OpacityBinding.Path = new PropertyPath("RadarInstellingen.NeerslagLegenda.Opacity");
                    OpacityBinding.Mode = BindingMode.OneWay;
                    OpacityBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

                    // MultiBinding hands its values to BuiKleurConverter in the order the bindings
                    // are added: the legend comes first and the rainfall second.
                    MultiBinding KleurBinding = new MultiBinding();
                    KleurBinding.Converter = new BuiKleurConverter();
                    KleurBinding.Mode = BindingMode.OneWay;
                    KleurBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    KleurBinding.Bindings.Add(new Binding()
                    {
                        Path = new PropertyPath("RadarInstellingen.NeerslagLegenda"),
                        Mode = BindingMode.OneWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });
                    // With a plain value as Source and no Path, this binding yields the rainfall
                    // as it was at drawing time. A later change to Bui.Neerslag only shows after
                    // the layer is redrawn.
                    KleurBinding.Bindings.Add(new Binding()
                    {
                        Source = Bui.Neerslag
                    });

                    Element.SetBinding(Ellipse.FillProperty, KleurBinding);
                    Element.SetBinding(Ellipse.OpacityProperty, OpacityBinding);

                    // A left click passes the captured Bui and the mouse arguments to
                    // BuiSelecteren.
                    Element.MouseLeftButtonDown += (sender, e) => BuiSelecteren(Bui, e);

                    // The tooltip's second line is the Gemeente, followed by the Kern in
                    // parentheses only when Kern is not blank. For example, Gemeente A with Kern B
                    // gives "A (B)", and with an empty Kern gives just "A".
                    string Tooltip = Bui.Vak.Gemeente;
                    if (!string.IsNullOrWhiteSpace(Bui.Vak.Kern))
                        Tooltip += " (" + Bui.Vak.Kern + ")";

                    StackPanel TooltipPaneel = new StackPanel();
                    TooltipPaneel.Orientation = Orientation.Vertical;
                    TooltipPaneel.Children.Add(new TextBlock() { Text = Bui.Vak.XY, FontWeight = FontWeights.SemiBold });
                    TooltipPaneel.Children.Add(new TextBlock() { Text = Tooltip });
                    // The empty TextBlock serves as a blank spacer line between the location block
                    // and the timing block.
                    TooltipPaneel.Children.Add(new TextBlock() { });
                    TooltipPaneel.Children.Add(new TextBlock() { Text = Bui.DatumBegin.ToString("yyyyMMdd HH:mm"), FontWeight = FontWeights.SemiBold });
                    // Rainfall is shown with the "F" format under InvariantCulture, which means
                    // two decimals and a dot separator. A value of 12.5 with Duur 3 reads "12.50
                    // mm in 3 uur".
                    TooltipPaneel.Children.Add(new TextBlock() { Text = Bui.Neerslag.ToString("F", CultureInfo.InvariantCulture) + " mm in " + Bui.Duur.ToString() + " uur" });

                    Element.ToolTip = TooltipPaneel;

                    // MapLayer toevoegen
                    BuienLaag.AddChild(Element, Bui.Location);
                });
            }
        }

        /// <summary>
        /// Uses the same clear, backdrop and bind pattern as BuienTekenen, but for
        /// ZoekopdrachtenLaag. Each NetatmoZoekopdracht is drawn as a polygon over its four
        /// corners.
        /// </summary>
        private void NetatmoZoekopdrachtenTekenen()
        {
            // MapLayer aanmaken en leeg maken
            ZoekopdrachtenLaag.Children.Clear();

            // MapLayer achtergrond
            Rectangle BackgroundRectangle = new Rectangle
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Fill = Brushes.White,
                Opacity = 0.6
            };
            System.Windows.Controls.Panel.SetZIndex(BackgroundRectangle, 0);
            this.ZoekopdrachtenLaag.Children.Add(BackgroundRectangle);

            // MapLayer vullen met Bui
            foreach (NetatmoZoekopdracht Zoekopdracht in ViewModel.NetatmoZoekopdrachten)
            {
                // Dispatcher gebruiken om te kunnen tekenen
                Dispatcher.Invoke(() =>
                {
                    // Polygon aanmaken
                    MapPolygonExtended Element = new MapPolygonExtended();
                    // The corners are listed in the order NW, SW, SE, NE, which walks around the
                    // rectangle's edge. Swapping two adjacent corners would make the outline cross
                    // itself.
                    Element.Locations = new LocationCollection()
                    {
                        Zoekopdracht.NW,
                        Zoekopdracht.SW,
                        Zoekopdracht.SE,
                        Zoekopdracht.NE
                    };

                    // Polygon binden
                    Binding OpacityBinding = new Binding();
                    OpacityBinding.Path = new PropertyPath("RadarInstellingen.NeerslagLegenda.Opacity");
                    OpacityBinding.Mode = BindingMode.OneWay;
                    OpacityBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

                    MultiBinding KleurBinding = new MultiBinding();
                    KleurBinding.Converter = new BuiKleurConverter();
                    KleurBinding.Mode = BindingMode.OneWay;
                    KleurBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    KleurBinding.Bindings.Add(new Binding()
                    {
                        Path = new PropertyPath("RadarInstellingen.NeerslagLegenda"),
                        Mode = BindingMode.OneWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });
                    KleurBinding.Bindings.Add(new Binding()
                    {
                        Source = Zoekopdracht.Neerslag
                    });

                    // The same converter and legend drive the colour here, so search areas are
                    // coloured on the same rainfall scale as the rain events.
                    Element.SetBinding(MapPolygonExtended.FillProperty, KleurBinding);
                    Element.SetBinding(System.Windows.Shapes.Shape.OpacityProperty, OpacityBinding);

                    // A left click passes the captured search and the mouse arguments to
                    // NetatmoZoekopdrachtSelecteren.
                    Element.MouseLeftButtonDown += (sender, e) => NetatmoZoekopdrachtSelecteren(Zoekopdracht, e);

                    StackPanel TooltipPaneel = new StackPanel();
                    TooltipPaneel.Orientation = Orientation.Vertical;
                    TooltipPaneel.Children.Add(new TextBlock() { Text = Zoekopdracht.Omschrijving, FontWeight = FontWeights.SemiBold });
                    TooltipPaneel.Children.Add(new TextBlock() { });
                    TooltipPaneel.Children.Add(new TextBlock() { Text = Zoekopdracht.Datum.ToString("yyyyMMdd"), FontWeight = FontWeights.SemiBold });
                    TooltipPaneel.Children.Add(new TextBlock() { Text = Zoekopdracht.Neerslag.ToString("F", CultureInfo.InvariantCulture) + " mm in " + Zoekopdracht.Duur.ToString() + " uur" });
                    // Beyond the total rainfall, this tooltip also shows M60, formatted with two
                    // decimals as "mm in 60 minuten".
                    TooltipPaneel.Children.Add(new TextBlock() { Text = Zoekopdracht.M60.ToString("F", CultureInfo.InvariantCulture) + " mm in 60 minuten"});

                    Element.ToolTip = TooltipPaneel;

                    // MapLayer toevoegen
                    this.ZoekopdrachtenLaag.Children.Add(Element);
                });
            }
        }

        /// <summary>
        /// Opens the progress dialog first and awaits it, then starts HistogramLaden on a
        /// BackgroundWorker. The dialog is kept in VoortgangsDialoog so that HistogramLadenCompleet
        /// can close it.
        /// </summary>
        private async void HistogrammenLaden()
        {
            // ProgressDialog openen
            this.VoortgangsDialoog = await this.ShowProgressMessage(
                "HISTOGRAM LADEN",
                "Bezig met het laden van de radartellingen.");

            // BackgroundWorker starten
            System.ComponentModel.BackgroundWorker BackgroundWorker = new System.ComponentModel.BackgroundWorker() { WorkerReportsProgress = true };
            BackgroundWorker.DoWork += HistogramLaden;
            BackgroundWorker.RunWorkerCompleted += HistogramLadenCompleet;
            BackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// RunWorkerCompleted is raised on the thread that started the worker, so the filtering and
        /// the dialogs run on the UI thread. This handler chains a second stage: it closes the
        /// first dialog, filters, opens a new dialog, then runs RadarVakkenTekenen.
        /// </summary>
        private async void HistogramLadenCompleet(object sender, RunWorkerCompletedEventArgs e)
        {
            // ProgressDialog sluiten
            await this.VoortgangsDialoog.CloseAsync();

            // Radarvakken filteren
            HistogramTabellenFilteren();

            // ProgressDialog openen
            this.VoortgangsDialoog = await this.ShowProgressMessage(
                "RADARTELLINGEN TEKENEN",
                "Bezig met het tekenen van de radartellingen.");

            // BackgroundWorker starten
            System.ComponentModel.BackgroundWorker BackgroundWorker = new System.ComponentModel.BackgroundWorker() { WorkerReportsProgress = true };
            BackgroundWorker.DoWork += RadarVakkenTekenen;
            BackgroundWorker.RunWorkerCompleted += RadarVakkenTekenenCompleet;
            BackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Button handler that shows the progress dialog, then hands the Excel work to
        /// RegenmeterExport on a BackgroundWorker, with RegenmeterExportCompleet as the handler
        /// that runs afterwards.
        /// </summary>
        private async void RegenmeterExporteren(object sender, RoutedEventArgs e)
        {
            // ProgressDialog openen
            this.VoortgangsDialoog = await this.ShowProgressMessage(
                "REGENMETER EXPORTEREN",
                "Bezig met het exporteren naar Excel.");

            // BackgroundWorker starten
            System.ComponentModel.BackgroundWorker BackgroundWorker = new System.ComponentModel.BackgroundWorker() { WorkerReportsProgress = true };
            BackgroundWorker.DoWork += RegenmeterExport;
            BackgroundWorker.RunWorkerCompleted += RegenmeterExportCompleet;
            BackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread. It builds a one-sheet workbook named after the radar cell.
        /// The file goes in ProjectenDirectory\regenmeter and is named "VakX_VakY begin-end.xlsx",
        /// with begin and end in yyyyMMdd; for example, VakX 100 and VakY 200 give "100_200
        /// ….xlsx".
        /// </summary>
        private void RegenmeterExport(object sender, EventArgs e)
        {
            string Pad = System.IO.Path.Combine(this.ViewModel.Instellingen.ProjectenDirectory, "regenmeter");
            string Bestand = System.IO.Path.Combine(Pad, this.ViewModel.RadarInstellingen.VakX + "_" + this.ViewModel.RadarInstellingen.VakY + " " + this.ViewModel.RadarInstellingen.DatumBegin.ToString("yyyyMMdd") + "-" + this.ViewModel.RadarInstellingen.DatumEind.ToString("yyyyMMdd") + ".xlsx");

            // Check if directory exists
            if (!System.IO.Directory.Exists(Pad))
                System.IO.Directory.CreateDirectory(Pad);

            // Maak een nieuw Excel applicatie object
            this.ExcelApplicatie = new Microsoft.Office.Interop.Excel.Application();
            // Excel is kept hidden with alerts off so that no prompt waits for user input. With
            // alerts off, SaveAs also replaces an existing file of the same name without asking.
            this.ExcelApplicatie.Visible = false;
            this.ExcelApplicatie.DisplayAlerts = false;

            // Maak een nieuw Excel werkboek
            Werkboek = ExcelApplicatie.Workbooks.Add();
            Werkboek.Worksheets.Add(After: Werkboek.Sheets[Werkboek.Sheets.Count]).Name = this.ViewModel.RadarInstellingen.VakX + "_" + this.ViewModel.RadarInstellingen.VakY;
            // Workbooks.Add creates a workbook with its default sheet. Deleting index 1 after
            // adding the named sheet behind it leaves the named sheet as the last sheet, also
            // when Excel starts a new workbook with more than one sheet.
            Werkboek.Worksheets[1].Delete();
            // After the deletion the named sheet is the last sheet, so Sheet takes the sheet at
            // index Sheets.Count.
            Sheet = Werkboek.Worksheets[Werkboek.Sheets.Count] as Microsoft.Office.Interop.Excel.Worksheet;

            // Titelregel
            this.Sheet.Cells[1, 1] = "LocatieNaam";
            // Rows 1 and 2 hold a metadata header and its values, row 3 holds the column titles,
            // and readings start at row 4.
            this.Sheet.Cells[1, 2] = "X-Long";
            this.Sheet.Cells[1, 3] = "Y-Lat";
            this.Sheet.Cells[1, 4] = "ModuleNaam";
            this.Sheet.Cells[1, 5] = "ModuleType";
            this.Sheet.Cells[2, 1] = this.ViewModel.RadarInstellingen.Locatie;
            this.Sheet.Cells[2, 2] = this.ViewModel.RadarInstellingen.Lengtegraad;
            this.Sheet.Cells[2, 3] = this.ViewModel.RadarInstellingen.Breedtegraad;
            this.Sheet.Cells[2, 4] = this.ViewModel.RadarInstellingen.ModuleNaam;
            this.Sheet.Cells[2, 5] = this.ViewModel.RadarInstellingen.ModuleType;
            this.Sheet.Cells[3, 1] = "Tijd relatief";
            this.Sheet.Cells[3, 2] = "Tijdzone : Europe/Amsterdam";
            this.Sheet.Cells[3, 3] = "Neerslag (mm/dt)";

            // Regenmeterwaarden
            TimeZoneInfo EuropeAmsterdam = TimeZoneInfo.FindSystemTimeZoneById("W. Europe Standard Time");
            foreach (RegenmeterWaarde RegenmeterWaarde in this.ViewModel.RadarInstellingen.RegenmeterWaarden)
            {
                // The row is 4 plus the reading's position in the list, so the first reading lands
                // on row 4. IndexOf returns the first equal item, so readings that compare equal
                // would write to the same row. The cell is set to text format "@" before the value
                // is written, so Excel keeps the timestamp string instead of converting it to a
                // date.
                Sheet.Cells[4 + this.ViewModel.RadarInstellingen.RegenmeterWaarden.IndexOf(RegenmeterWaarde), 2].NumberFormat = "@";
                // ConvertTimeFromUtc turns each UTC reading into Amsterdam local time, taking
                // daylight saving into account. It throws when Datum has Kind Local.
                Sheet.Cells[4 + this.ViewModel.RadarInstellingen.RegenmeterWaarden.IndexOf(RegenmeterWaarde), 2] = TimeZoneInfo.ConvertTimeFromUtc(RegenmeterWaarde.Datum, EuropeAmsterdam).ToString("yyyy/MM/dd HH:mm:ss");
                // The raw value is divided by 10000, the same scaling BuiOpslaan applies to its
                // total. It is written with InvariantCulture so the decimal separator is always a
                // dot.
                Sheet.Cells[4 + this.ViewModel.RadarInstellingen.RegenmeterWaarden.IndexOf(RegenmeterWaarde), 3] = (RegenmeterWaarde.Neerslag / 10000).ToString(CultureInfo.InvariantCulture);
            }

            // Only the managed reference is dropped here. The sheet is not passed to
            // ReleaseComObject.
            this.Sheet = null;

            // A failed save is passed on to RegenmeterExportCompleet, which closes the workbook,
            // quits Excel and reports the failure.
            try
            {
                Werkboek.SaveAs(Bestand,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    XlSaveAsAccessMode.xlNoChange,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing);

                Werkboek.Close();
                // ReleaseComObject releases the workbook's COM wrapper. Setting the field to null
                // lets the completion handler's cleanup see that the workbook is already closed.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(Werkboek);
                Werkboek = null;
            }
            catch (Exception) { throw; }

            // A failed Quit is swallowed, so it does not turn a saved file into a reported error.
            try
            {
                ExcelApplicatie.Quit();
                System.Runtime.InteropServices.Marshal.ReleaseComObject(ExcelApplicatie);
                ExcelApplicatie = null;
            }
            catch (Exception) { }

            // Collecting twice with a wait for finalizers in between releases the temporary COM
            // wrappers made by Cells and Sheets, so the Excel process can exit.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Runs on the UI thread once RegenmeterExport ends. e.Error holds any exception thrown
        /// there; in that case the Excel objects may still be alive. Each cleanup step is wrapped
        /// separately, so a step that throws, for example on an already-null field, does not stop
        /// the remaining steps.
        /// </summary>
        private async void RegenmeterExportCompleet(object sender, RunWorkerCompletedEventArgs e)
        {
            // ProgressDialog sluiten
            await this.VoortgangsDialoog.CloseAsync();

            if (e.Error != null)
            {
                this.Sheet = null;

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

                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();

                await ShowMessage("REGENMETER EXPORTEREN", "Er is een fout opgetreden bij het exporteren.", MessageDialogStyle.Affirmative);
            }
            else
            {
                await ShowMessage("REGENMETER EXPORTEREN", "Regenmeter data geëxporteerd naar Excel.", MessageDialogStyle.Affirmative);
                // UseShellExecute must be true for Process.Start to open a folder path in the
                // shell. This shows the folder that now holds the new file.
                Process.Start(new ProcessStartInfo(System.IO.Path.Combine(this.ViewModel.Instellingen.ProjectenDirectory, "regenmeter")) { UseShellExecute = true });
            }
        }

        /// <summary>
        /// Saves the current gauge readings as a new rain event. It needs a non-empty, time-ordered
        /// RegenmeterWaarden list and a cell VakX, VakY that belongs to some Gemeente. It runs
        /// synchronously on the UI thread, including the downloads.
        /// </summary>
        private void BuiOpslaan(object sender, RoutedEventArgs e)
        {
            // Controle paden
            string TempDir = System.IO.Path.Combine(this.ViewModel.Instellingen.ProjectenDirectory, "temp");
            string DatasetDir = System.IO.Path.Combine(TempDir, this.ViewModel.Instellingen.Dataset.Code);
            string RegenmetersDir = System.IO.Path.Combine(this.ViewModel.Instellingen.ProjectenDirectory, "regenmeters");

            if (!System.IO.Directory.Exists(TempDir))
                System.IO.Directory.CreateDirectory(TempDir);

            if (!System.IO.Directory.Exists(DatasetDir))
                System.IO.Directory.CreateDirectory(DatasetDir);

            if (!System.IO.Directory.Exists(RegenmetersDir))
                System.IO.Directory.CreateDirectory(RegenmetersDir);

            // RadarVak bepalen
            int.TryParse(this.ViewModel.RadarInstellingen.VakX, out int X);
            int.TryParse(this.ViewModel.RadarInstellingen.VakY, out int Y);

            // First finds the Gemeente that holds a cell with X and Y, then that cell within it.
            // If no Gemeente matches, FirstOrDefault yields null and reading RadarVakken throws.
            RadarVak Vak = this.ViewModel.Gemeenten.Where(Parameter => Parameter.RadarVakken.Where(SubParameter => SubParameter.X.Equals(X) && SubParameter.Y.Equals(Y)).Count() > 0)
                .FirstOrDefault()
                .RadarVakken.Where(Parameter => Parameter.X.Equals(X) && Parameter.Y.Equals(Y))
                .FirstOrDefault();

            // Buien set opbouwen
            Bui NieuweBui = new Bui()
            {
                Vak = Vak,
                Breedtegraad = this.ViewModel.RadarInstellingen.Breedtegraad,
                Lengtegraad = this.ViewModel.RadarInstellingen.Lengtegraad,
                Locatie = this.ViewModel.RadarInstellingen.Locatie,
                DatumBegin = this.ViewModel.RadarInstellingen.RegenmeterWaarden.FirstOrDefault().Datum,
                DatumEind = this.ViewModel.RadarInstellingen.RegenmeterWaarden.LastOrDefault().Datum.AddMinutes(5),
                ModuleNaam = this.ViewModel.RadarInstellingen.ModuleNaam,
                ModuleType = this.ViewModel.RadarInstellingen.ModuleType
            };
            // Collects each distinct "year;month" found in the readings, in order of first
            // appearance. The month is not zero-padded, so month 5 gives "…;5". These keys later
            // choose which monthly files to download.
            List<string> Maanden = new List<string>();

            // The file name is X_Y_yyyyMMddHHmm.valnemex in the regenmeters folder. Saving the
            // same cell and start again overwrites the earlier file.
            using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(System.IO.Path.Combine(RegenmetersDir, NieuweBui.Vak.X.ToString() + "_" + NieuweBui.Vak.Y.ToString() + "_" + NieuweBui.DatumBegin.ToString("yyyyMMddHHmm") + ".valnemex")))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("bui");
                writer.WriteAttributeString("locatie", NieuweBui.Locatie);
                writer.WriteAttributeString("datum", NieuweBui.DatumBegin.ToString("yyyyMMdd HH:mm"));
                writer.WriteAttributeString("modulenaam", NieuweBui.ModuleNaam);
                writer.WriteAttributeString("moduletype", NieuweBui.ModuleType);
                writer.WriteAttributeString("breedtegraad", NieuweBui.Breedtegraad);
                writer.WriteAttributeString("lengtegraad", NieuweBui.Lengtegraad);
                // The cell coordinates are cast to int before writing, so the file always holds
                // whole numbers.
                writer.WriteAttributeString("x", ((int)NieuweBui.Vak.X).ToString());
                writer.WriteAttributeString("y", ((int)NieuweBui.Vak.Y).ToString());

                double Neerslag = 0;

                foreach (RegenmeterWaarde RegenmeterWaarde in this.ViewModel.RadarInstellingen.RegenmeterWaarden)
                {
                    if (!Maanden.Contains(RegenmeterWaarde.Datum.Year.ToString() + ";" + RegenmeterWaarde.Datum.Month.ToString()))
                        Maanden.Add(RegenmeterWaarde.Datum.Year.ToString() + ";" + RegenmeterWaarde.Datum.Month.ToString());

                    Neerslag += RegenmeterWaarde.Neerslag;

                    writer.WriteStartElement("neerslag");
                    writer.WriteAttributeString("datum", RegenmeterWaarde.Datum.ToString("yyyyMMdd HH:mm"));
                    // Each reading is stored in its raw unit. Only the total on the Bui is divided
                    // by 10000.
                    writer.WriteAttributeString("waarde", RegenmeterWaarde.Neerslag.ToString(CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                }

                // Duur is the span in hours, rounded with Math.Round's default to-even rule. For
                // example, 10:00 to 13:00 gives 3, and 150 minutes (2.5 hours) gives 2.
                NieuweBui.Neerslag = Neerslag / 10000;
                NieuweBui.Duur = (int)Math.Round((NieuweBui.DatumEind - NieuweBui.DatumBegin).TotalHours);

                // The event is added to the list before the XML is closed and before the downloads
                // start.
                Dispatcher.Invoke(() =>
                {
                    this.ViewModel.Buien.Add(NieuweBui);
                });

                writer.WriteEndElement();
                writer.WriteEndDocument();

                // Loggen
                using (StreamWriter LogSchrijver = File.AppendText(this.LogPad))
                {
                    LogSchrijver.WriteLine("regenmeter opslaan (maanden: " + String.Join(",", Maanden.ToArray()) + ")");
                    LogSchrijver.WriteLine("regenmeter opslaan (coordinaten: " + NieuweBui.Breedtegraad + "," + NieuweBui.Lengtegraad + ")");
                    LogSchrijver.WriteLine("regenmeter opslaan (vakken: " + NieuweBui.Vak.X.ToString() + "," + NieuweBui.Vak.Y.ToString() + ")");
                }

                // Regenvakken downloaden
                int AantalVakken = 11;
                // The download covers a square of cells centred on the event's cell, (AantalVakken
                // - 1) / 2 = 5 cells to each side. For Vak.X = 100 and Vak.Y = 200 that is x
                // 95..105 and y 195..205, 11 × 11 = 121 cells, fetched once for every month in
                // Maanden.
                for (int x = (int)NieuweBui.Vak.X - (AantalVakken - 1) / 2; x <= (int)NieuweBui.Vak.X + (AantalVakken - 1) / 2; x++)
                {
                    for (int y = (int)NieuweBui.Vak.Y - (AantalVakken - 1) / 2; y <= (int)NieuweBui.Vak.Y + (AantalVakken - 1) / 2; y++)
                    {
                        // Each cell's data file is named x_y, for example "95_195", and one file
                        // is fetched per month.
                        string FileName = x.ToString() + "_" + y.ToString();

                        foreach (string Maand in Maanden)
                        {
                            string[] Split = Maand.Split(';');

                            // Datum directories
                            if (!System.IO.Directory.Exists(System.IO.Path.Combine(DatasetDir, Split[0])))
                                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(DatasetDir, Split[0]));
                            // Files are cached under temp/<Dataset.Code>/<year>/<month>. Both
                            // folder levels are created as needed before the download.
                            if (!System.IO.Directory.Exists(System.IO.Path.Combine(DatasetDir, Split[0], Split[1])))
                                System.IO.Directory.CreateDirectory(System.IO.Path.Combine(DatasetDir, Split[0], Split[1]));

                            // Download datafile
                            try
                            {
                                // A file that already exists is not downloaded again, so saving a
                                // second event in the same area and month reuses the cached cells.
                                if (!System.IO.File.Exists(System.IO.Path.Combine(DatasetDir, Split[0], Split[1], FileName + ".txt")))
                                {
                                    // Proxy = null skips proxy lookup. The URL is
                                    // WebCode/year/month/x_y.txt. A WebException is ignored, so an
                                    // unavailable cell or month only leaves that file missing;
                                    // other exceptions still propagate.
                                    using (var client = new WebClient() { Proxy = null })
                                    {
                                        client.DownloadFile(this.ViewModel.Instellingen.Dataset.WebCode + "/" + Split[0] + "/" + Split[1] + "/" + FileName + ".txt", System.IO.Path.Combine(DatasetDir, Split[0], Split[1], FileName + ".txt"));
                                    }
                                }
                            }
                            catch (WebException) { }
                        }
                    }
                }

                // Tabblad Buien laden
                this.Menu.SelectedItem = this.Archief;
                // Shows the archive's rain tab, then fills BuienTabel with only the events whose
                // Location falls inside the map's current BoundingRectangle, tested by turning
                // each point into a single-point LocationRect. The map layer is then redrawn so
                // the new event appears.
                this.ArchiefControl.SelectedItem = this.Buien;

                // Buien in tabel filteren
                this.BuienTabel.ItemsSource = new ObservableCollection<Bui>(this.ViewModel.Buien.Where(Parameter => this.BuienKaart.BoundingRectangle.Intersects(new LocationRect(new List<Location>() { Parameter.Location }))));

                // Buien in kaart filteren
                this.BuienTekenen();

                // Opens the regenmeters folder in the shell so the new .valnemex file can be seen.
                Process.Start(new ProcessStartInfo(System.IO.Path.Combine(this.ViewModel.Instellingen.ProjectenDirectory, "regenmeters")) { UseShellExecute = true });
            }
        }
    }
}
