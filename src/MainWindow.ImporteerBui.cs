/*
 * Imports one rain gauge record, from a semicolon-separated CSV file or from the first sheet of an
 * Excel workbook, and stores it as a .valnemex XML file of five-minute rainfall slots plus a new
 * Bui in ViewModel.Buien. Readings are collected as RegenmeterWaarde items with UTC times, and
 * each is given a time range that runs until the next reading. The gauge's longitude and latitude
 * are projected to find its radar cell, and each slot gets the share of every reading range that
 * overlaps it. While slots are written, the year and month of each slot is collected, and those
 * months are then used to download radar text files for an 11 by 11 block of cells around the
 * gauge's cell. The method uses the shared fields ExcelApplicatie, Werkboek and Sheet, and drives
 * VoortgangsDialoog twice: once over the spreadsheet rows and once over the downloaded cells.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml;
using DotSpatial.Projections;
using Excel = Microsoft.Office.Interop.Excel;

namespace ValneMex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Importeert een BUI
        /// </summary>
        /// <param name="Bestand"></param>
        void ImporteerBui(string Bestand)
        {
            // Excel is started for every import, CSV included, and is released again after the XML
            // is written; it is hidden with alerts off so that opening and closing the workbook
            // shows no prompts.
            ExcelApplicatie = new Excel.Application();
            ExcelApplicatie.Visible = false;
            ExcelApplicatie.DisplayAlerts = false;

            ///Maak benodige directories
            var TempDirectory = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "temp");
            // Radar files are kept per dataset code under temp, while the resulting .valnemex
            // files go to the shared regenmeters directory.
            var BuiDirectory = Path.Combine(TempDirectory, ViewModel.Instellingen.Dataset.Code);
            var BuiVakkenDirectory = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "regenmeters");

            if (!Directory.Exists(TempDirectory))
            {
                Directory.CreateDirectory(TempDirectory);
            }

            if (!Directory.Exists(BuiDirectory))
            {
                Directory.CreateDirectory(BuiDirectory);
            }

            if (!Directory.Exists(BuiVakkenDirectory))
            {
                Directory.CreateDirectory(BuiVakkenDirectory);
            }

            Bui NieuweBui = new Bui();

            double Breedtegraad = 0;
            double Lengtegraad = 0;

            ObservableCollection<RegenmeterWaarde> Regenmeterwaarden = new ObservableCollection<RegenmeterWaarde>();

            // Any extension other than .csv is opened through Excel.
            if (Path.GetExtension(Bestand).Equals(".csv", StringComparison.OrdinalIgnoreCase))
            {
                using (FileStream Stroom = File.OpenRead(Bestand))
                {
                    using (var Lezer = new StreamReader(Stroom))
                    {
                        // Eerste regel overslaan
                        Lezer.ReadLine();

                        // The CSV header is read by position: after a skipped first line, the next
                        // five lines hold location, module name, module type, longitude and
                        // latitude in their second field; comma decimals are turned into points
                        // before parsing.
                        string Locatie = Lezer.ReadLine().Split(';')[1];
                        string ModuleNaam = Lezer.ReadLine().Split(';')[1];
                        string ModuleType = Lezer.ReadLine().Split(';')[1];
                        double.TryParse(Lezer.ReadLine().Split(';')[1].Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out Lengtegraad);
                        double.TryParse(Lezer.ReadLine().Split(';')[1].Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out Breedtegraad);

                        // The two lines after the header are skipped, so data rows start on the
                        // ninth line.
                        Lezer.ReadLine();

                        Lezer.ReadLine();

                        NieuweBui = new Bui()
                        {
                            Locatie = Locatie,
                            ModuleNaam = ModuleNaam,
                            ModuleType = ModuleType,
                            Breedtegraad = Breedtegraad.ToString(CultureInfo.InvariantCulture),
                            Lengtegraad = Lengtegraad.ToString(CultureInfo.InvariantCulture)
                        };

                        // Rows before the first positive rainfall are dropped; once this flag is
                        // set, every later row is kept, zeros included, so a record starting with
                        // 0, 0, 0.2, 0 keeps only the last two rows.
                        bool regenvalGemeten = false;
                        while (!Lezer.EndOfStream)
                        {
                            var Datum = new DateTime();
                            var Tijdzone = TimeZoneInfo.FindSystemTimeZoneById("W. Europe Standard Time");
                            var Velden = Lezer.ReadLine().Split(';');
                            // Data rows are date;time;rainfall; a row whose date is not yyyyMMdd
                            // or whose rainfall does not parse is skipped.
                            if (DateTime.TryParseExact(Velden[0], "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out Datum))
                            {
                                if (double.TryParse(Velden[2].Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture,
                                        out var Neerslag))
                                {
                                    if (Neerslag > 0)
                                    {
                                        regenvalGemeten = true;
                                    }
                                    if (regenvalGemeten)
                                    {
                                        // The time field is split on ':' into hour and minute, so
                                        // "14:35" adds 14 hours and 35 minutes to the date; a part
                                        // that fails to parse adds zero.
                                        int.TryParse(Velden[1].Split(':')[0], NumberStyles.Any, CultureInfo.InvariantCulture, out var Uur);
                                        int.TryParse(Velden[1].Split(':')[1], NumberStyles.Any, CultureInfo.InvariantCulture, out var Minuut);
                                        Datum = Datum.AddHours(Uur);
                                        Datum = Datum.AddMinutes(Minuut);
                                        Regenmeterwaarden.Add(new RegenmeterWaarde()
                                        {
                                            Datum = TimeZoneInfo.ConvertTimeToUtc(Datum, Tijdzone),
                                            Neerslag = Neerslag * 10000,
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                Werkboek = ExcelApplicatie.Workbooks.Open(Bestand);
                // Header values come from row 2: A location, D module name, E module type, with
                // longitude in B and latitude in C read after the loop.
                Sheet = Werkboek.Worksheets[1];
                var Selectie = Sheet.UsedRange;

                //Bepalen waarden spreadsheet.
                NieuweBui = new Bui()
                {
                    Locatie = Sheet.Cells[2, 1].Value2.ToString(),
                    ModuleNaam = Sheet.Cells[2, 4].Value2.ToString(),
                    ModuleType = Sheet.Cells[2, 5].Value2.ToString()
                };

                var Rij = 0;
                var AantalRijen = Selectie.Rows.Count;
                foreach (Excel.Range Regel in Selectie.Rows)
                {
                    // The first two rows of the used range are skipped as headings; progress runs
                    // over the remaining rows.
                    if (Rij > 1)
                    {
                        VoortgangsDialoog.SetProgress((double)(Rij - 2) / (AantalRijen - 2));
                        double DatumWaarde = 0;
                        double Neerslag = 0;
                        var Tijdzone = TimeZoneInfo.FindSystemTimeZoneById("W. Europe Standard Time");
                        // Column B holds an Excel OLE date and column C the rainfall; an empty or
                        // non-numeric cell skips the row.
                        if (double.TryParse((string)Regel.Cells[1, 2].Value2?.ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out DatumWaarde)
                            && double.TryParse((string)Regel.Cells[1, 3].Value2?.ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out Neerslag))
                        {
                            DateTime Datum = DateTime.FromOADate(DatumWaarde);
                            Regenmeterwaarden.Add(new RegenmeterWaarde()
                            {
                                Datum = TimeZoneInfo.ConvertTimeToUtc(Datum, Tijdzone),
                                Neerslag = Neerslag * 10000,
                            });
                        }
                    }
                    Rij++;
                }

                double.TryParse(Sheet.Cells[2, 3].Value2.ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out Breedtegraad);
                double.TryParse(Sheet.Cells[2, 2].Value2.ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out Lengtegraad);
            }

            NieuweBui.Breedtegraad = Breedtegraad.ToString(CultureInfo.InvariantCulture);
            NieuweBui.Lengtegraad = Lengtegraad.ToString(CultureInfo.InvariantCulture);


            ///Elke metingen toevoegen
            for (var i = 0; i < Regenmeterwaarden.Count - 1; i++)
            {
                // Each reading covers the time from its own timestamp to the next reading's
                // timestamp.
                Regenmeterwaarden[i].DatumRange = new Itenso.TimePeriod.TimeRange(Regenmeterwaarden[i].Datum, Regenmeterwaarden[i + 1].Datum);
            }

            var laatste = Regenmeterwaarden.LastOrDefault();
            // The last reading has no successor, so it is given a five-minute range.
            laatste.DatumRange = new Itenso.TimePeriod.TimeRange(laatste.Datum, laatste.Datum.AddMinutes(5));

            List<string> Periodes = new List<string>();

            ProjectionInfo pStart = new ProjectionInfo();
            pStart = KnownCoordinateSystems.Geographic.World.WGS1984;
            // Polar stereographic projection from the north pole, defined by a Proj4 string; the
            // gauge point is projected into it from WGS84.
            ProjectionInfo pEnd = ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");

            // The point is passed as longitude then latitude, and ReprojectPoints overwrites this
            // array with the projected x and y.
            double[] xyArray = { Lengtegraad, Breedtegraad };

            Reproject.ReprojectPoints(xyArray, new double[1], pStart, pEnd, 0, 1);

            //Bepalen benodigde bestanden radar
            var X = (int)Math.Floor(Math.Abs(xyArray[1] + 3650));
            var Y = (int)Math.Floor(xyArray[0]);

            // The first municipality that owns a radar cell with these X and Y supplies that cell.
            var RadarVak = ViewModel.Gemeenten.Where(Parameter => Parameter.RadarVakken.Where(SubParameter => SubParameter.X.Equals(X) && SubParameter.Y.Equals(Y)).Count() > 0).FirstOrDefault().RadarVakken.Where(Parameter => Parameter.X.Equals(X) && Parameter.Y.Equals(Y)).FirstOrDefault();
            NieuweBui.Vak = RadarVak;

            // The first reading is floored to a five-minute boundary: 10:03:20 gives a remainder
            // of 3:20 and a start of 10:00.
            var Delta = Regenmeterwaarden.FirstOrDefault().Datum.Ticks % TimeSpan.FromMinutes(5).Ticks;

            var StartTijd = new DateTime(Regenmeterwaarden.FirstOrDefault().Datum.Ticks - Delta, Regenmeterwaarden.FirstOrDefault().Datum.Kind);
            NieuweBui.DatumBegin = StartTijd;

            // The file name is cell X, cell Y and the floored start time, so a second import for
            // the same cell and start overwrites the earlier file.
            using (XmlWriter writer = XmlWriter.Create(Path.Combine(BuiVakkenDirectory, NieuweBui.Vak.X.ToString() + "_" + NieuweBui.Vak.Y + "_" + NieuweBui.DatumBegin.ToString("yyyyMMddHHmm") + ".valnemex")))
            {
                // Add XML document root.
                writer.WriteStartDocument();

                // root element.
                writer.WriteStartElement("bui");
                writer.WriteAttributeString("locatie", NieuweBui.Locatie);
                writer.WriteAttributeString("datum", NieuweBui.DatumBegin.ToString("yyyyMMdd HH:mm"));
                writer.WriteAttributeString("modulenaam", NieuweBui.ModuleNaam);
                writer.WriteAttributeString("moduletype", NieuweBui.ModuleType);
                writer.WriteAttributeString("breedtegraad", NieuweBui.Breedtegraad);
                writer.WriteAttributeString("lengtegraad", NieuweBui.Lengtegraad);
                writer.WriteAttributeString("x", ((int)NieuweBui.Vak.X).ToString());
                writer.WriteAttributeString("y", ((int)NieuweBui.Vak.Y).ToString());

                // Running total of all slot values, still in the times-10000 scale.
                double Neerslag = 0;

                // Slots are written while their start lies before the end of the last reading's
                // five-minute span, so its rainfall is in the output too.
                while (StartTijd < Regenmeterwaarden.LastOrDefault().Datum.AddMinutes(5))
                {
                    // Year and month are stored as "year;month" without zero padding, e.g.
                    // "2021;3", once each; they become the download folders below.
                    if (!(Periodes).Contains(StartTijd.Year.ToString() + ";" + StartTijd.Month.ToString()))
                    {
                        Periodes.Add(StartTijd.Year.ToString() + ";" + StartTijd.Month.ToString());
                    }
                    var EindTijd = StartTijd.AddMinutes(5);
                    var RadarRange = new Itenso.TimePeriod.TimeRange(StartTijd, EindTijd);
                    var Value = 0d;
                    foreach (var Regenmeter in Regenmeterwaarden.Where(Parameter => Parameter.DatumRange.OverlapsWith(RadarRange)))
                    {
                        // Each overlapping reading adds its value in proportion to the overlap: a
                        // reading of 500 over 10:03 to 10:08 overlaps the 10:05 slot for three of
                        // its five minutes and adds 300.
                        Value = Value + (Regenmeter.Neerslag * Regenmeter.DatumRange.GetIntersection(RadarRange).Duration.TotalSeconds / Regenmeter.DatumRange.Duration.TotalSeconds);
                    }

                    Neerslag = Neerslag + Value;

                    writer.WriteStartElement("neerslag");
                    writer.WriteAttributeString("datum", StartTijd.ToString("yyyyMMdd HH:mm"));
                    writer.WriteAttributeString("waarde", Value.ToString(CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                    StartTijd = EindTijd;
                }

                // End time is the start of the first slot not written; with a first slot at 10:00
                // and a last reading at 10:55, slots run to 11:00 and Duur rounds to one hour.
                NieuweBui.DatumEind = StartTijd;
                NieuweBui.Neerslag = Neerslag / 10000;
                NieuweBui.Duur = (int)Math.Round((NieuweBui.DatumEind - NieuweBui.DatumBegin).TotalHours);

                // The Bui is added through the dispatcher so the bound collection changes on its
                // own thread.
                Dispatcher.Invoke(() =>
                {
                    ViewModel.Buien.Add(NieuweBui);
                });

                // Closes the bui root element, which stays open until the total has been taken
                // from the slots.
                writer.WriteEndElement();

                writer.WriteEndDocument();
            }

            //finish
            Sheet = null;
            // The workbook and the Excel application are released in separate try blocks, so a
            // failure in one does not stop the other.
            try
            {
                Werkboek.Close();
                Marshal.ReleaseComObject(Werkboek);
                Werkboek = null;
            }
            catch (Exception exception)
            {
            }

            try
            {
                ExcelApplicatie.Quit();
                Marshal.ReleaseComObject(ExcelApplicatie);
                ExcelApplicatie = null;
            }
            catch (Exception exception)
            {
            }
            // Two collect-and-finalize rounds let the remaining COM wrappers release Excel before
            // the downloads start.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();

            //Downloaden weerkaarten
            //Bepalen alle vakken
            var aantalvakken = 11;

            var Teller = 0;
            for (var VakX = (int)NieuweBui.Vak.X - ((aantalvakken - 1) / 2); VakX <= (int)NieuweBui.Vak.X + ((aantalvakken - 1) / 2); VakX++)
            {
                for (var VakY = (int)NieuweBui.Vak.Y - ((aantalvakken - 1) / 2); VakY <= (int)NieuweBui.Vak.Y + ((aantalvakken - 1) / 2); VakY++)
                {
                    // Progress counts cells: Teller over 121.
                    VoortgangsDialoog.SetProgress((double)Teller / (aantalvakken * aantalvakken));
                    //Downloaden radarvak
                    var VakBestand = VakX.ToString() + "_" + VakY.ToString();
                    foreach (var Periode in Periodes)
                    {
                        var Verdeling = Periode.Split(';');
                        // Files go to BuiDirectory\year\month\X_Y.txt, matching the path under the
                        // dataset's WebCode address.
                        if (!Directory.Exists(Path.Combine(BuiDirectory, Verdeling[0])))
                        {
                            Directory.CreateDirectory(Path.Combine(BuiDirectory, Verdeling[0]));
                        }
                        if (!Directory.Exists(Path.Combine(BuiDirectory, Verdeling[0], Verdeling[1])))
                        {
                            Directory.CreateDirectory(Path.Combine(BuiDirectory, Verdeling[0], Verdeling[1]));
                        }
                        try
                        {
                            // A file already present is not fetched again, so repeat imports in
                            // the same months only download new cells.
                            if (!File.Exists(Path.Combine(BuiDirectory, Verdeling[0], Verdeling[1], VakBestand + ".txt")))
                            {
                                using (var client = new WebClient { Proxy = null })
                                {
                                    client.DownloadFile(ViewModel.Instellingen.Dataset.WebCode + "/" + Verdeling[0] + "/" + Verdeling[1] + "/" + VakBestand + ".txt",
                                        Path.Combine(BuiDirectory, Verdeling[0], Verdeling[1], VakBestand + ".txt"));
                                }
                            }
                        }
                        catch (WebException E)
                        {

                        }
                    }
                    Teller++;
                }
            }
        }
    }
}
