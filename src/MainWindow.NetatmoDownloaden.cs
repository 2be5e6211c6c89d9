/*
 * Exports the selected Netatmo rain stations to Excel through COM interop as a DoWork handler, and
 * holds the window's smaller handlers for station selection, flyouts, terms and menu navigation.
 * NetatmoDownloaden starts one hidden Excel instance and uses it to write one workbook per station
 * with the raw readings. It also fills an overview workbook with one column per station and one
 * row per 5-minute slot, spreading each reading over the slots it overlaps. StationOpenen
 * resamples one station on the same 5-minute grid into the radar settings, switches to the radar
 * tab and then queues RadarZoeken.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using DotSpatial.Projections;
using Itenso.TimePeriod;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace ValneMex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Download gegevens van Netatmo stations na het opstarten van de applicatie.
        /// </summary>
        private void NetatmoDownloaden(object sender, DoWorkEventArgs e)
        {
            // The "as" cast gives null for a non-string argument, and the null then concatenates
            // as an empty string, so the folder name becomes just the date and an underscore.
            String Omschrijving = e.Argument as String;

            // Every export path below is built from this folder plus the same date_description
            // subfolder.
            String NetatmoMap = Path.Combine(this.ViewModel.Instellingen.ProjectenDirectory, "netatmo");
            // One output folder per date and description. The per-station files and
            // overview.xlsx all go into it.
            if (!Directory.Exists(Path.Combine(NetatmoMap, this.ViewModel.NetatmoInstellingen.Datum.ToString("yyyyMMdd") + "_" + Omschrijving)))
            {
                // CreateDirectory also creates the "netatmo" parent when it does not exist yet.
                Directory.CreateDirectory(Path.Combine(NetatmoMap, this.ViewModel.NetatmoInstellingen.Datum.ToString("yyyyMMdd") + "_" + Omschrijving));
            }

            //Stel de tijdzone in
            TimeZoneInfo Tijdzone = TimeZoneInfo.FindSystemTimeZoneById("W. Europe Standard Time");

            // Teller is the zero-based station index and picks the overview column 2 + Teller.
            // Column 1 is kept for the slot time strings.
            int Teller = 0;
            // Full path of the overview workbook, saved only after every station has been
            // processed.
            String Bestand = Path.Combine(NetatmoMap, this.ViewModel.NetatmoInstellingen.Datum.ToString("yyyyMMdd") + "_" + Omschrijving, "overzicht.xlsx");

            // Creates Excel from its COM class id and keeps it in a field. The one instance serves
            // the overview and every station workbook until Quit at the end.
            this.ExcelApplicatie = (Microsoft.Office.Interop.Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
            this.ExcelApplicatie.Visible = false;
            // With alerts off, SaveAs overwrites existing files from an earlier export without a
            // prompt that would block this worker.
            this.ExcelApplicatie.DisplayAlerts = false;
            Microsoft.Office.Interop.Excel.Workbook OverzichtWerkboek = ExcelApplicatie.Workbooks.Add(Type.Missing);
            // A new sheet is added after the last one and the first sheet is then deleted, so the
            // sheet called "Worksheet" is the last one, also when Excel starts a new workbook
            // with more than one sheet.
            OverzichtWerkboek.Worksheets.Add(After: OverzichtWerkboek.Sheets[OverzichtWerkboek.Sheets.Count]).Name = "Worksheet";
            OverzichtWerkboek.Worksheets[1].Delete();

            // Overview layout: rows 1–3 hold radar cell, municipality and core, rows 4–5 longitude
            // and latitude, row 6 the station IDs, and rows from 7 on one 5-minute slot each.
            Microsoft.Office.Interop.Excel.Worksheet OverzichtSheet = (Microsoft.Office.Interop.Excel.Worksheet)OverzichtWerkboek.Worksheets[OverzichtWerkboek.Sheets.Count];
            OverzichtSheet.Cells[6, 1] = "Datum";
           
            int count = 0;
            // When no station is selected, both loops are empty and count / total is never
            // evaluated.
            int total = this.ViewModel.NetatmoStations.Where(Parameter => Parameter.Downloaden).Count();
            // A failed save is kept until Excel has been closed, and then thrown so the
            // completion handler reports it.
            System.Exception OpslaanFout = null;

            //Onderzoek de datum
            DateTime Start = DateTime.Now;
            // The first pass only finds Start, the earliest first reading rounded down to 5
            // minutes. If no selected station has readings, Start stays at the current time.
            foreach (NetatmoStation Station in this.ViewModel.NetatmoStations.Where(Parameter => Parameter.Downloaden))
            {
                if (Station.BronWaarden.Count > 0)
                {
                    long Ticks = Station.BronWaarden.FirstOrDefault().Datum.Ticks;
                    // Subtracting the remainder rounds down to a 5-minute boundary. Example: a
                    // reading at 10:07:30 gives 10:05:00.
                    long Rounded = Ticks - (Ticks % TimeSpan.FromMinutes(5).Ticks);
                    // Kind is carried over so the later UTC conversion treats the rounded value
                    // like the original reading.
                    DateTime RoundedTimeStamp = new DateTime(Rounded, Station.BronWaarden.FirstOrDefault().Datum.Kind);

                    if (RoundedTimeStamp < Start)
                    {
                        Start = RoundedTimeStamp;
                    }
                }
            }

           
            foreach (NetatmoStation Station in this.ViewModel.NetatmoStations.Where(Parameter => Parameter.Downloaden))
            {
                // Progress is set before the station is written. Example: the third of eight
                // stations shows 2/8 = 0.25.
                VoortgangsDialoog.SetProgress((double)count / total);
                OverzichtSheet.Cells[6, 2 + Teller] = Station.ID;

                // Colons are replaced because Windows file names cannot contain them. Example: ID
                // "ab:cd" gives "ab-cd.xlsx".
                String Path = System.IO.Path.Combine(NetatmoMap, this.ViewModel.NetatmoInstellingen.Datum.ToString("yyyyMMdd") + "_" + Omschrijving, Station.ID.Replace(":", "-") + ".xlsx");
                // The station workbook and sheet live in fields rather than locals and are cleared
                // again before the next station.
                this.Werkboek = ExcelApplicatie.Workbooks.Add(Type.Missing);
                this.Werkboek.Worksheets.Add(After: this.Werkboek.Sheets[this.Werkboek.Sheets.Count]).Name = "Worksheet";
                this.Werkboek.Worksheets[1].Delete();

                this.Sheet = (Microsoft.Office.Interop.Excel.Worksheet)this.Werkboek.Worksheets[this.Werkboek.Sheets.Count];
                // Rows 1–2 hold station metadata, row 3 the column titles, and readings start at
                // row 4.
                this.Sheet.Cells[1, 1] = "StationName";
                this.Sheet.Cells[1, 2] = "Long";
                this.Sheet.Cells[1, 3] = "Lat";
                this.Sheet.Cells[1, 4] = "ModuleNaam";
                this.Sheet.Cells[1, 5] = "ModuleType";
                this.Sheet.Cells[2, 1] = Station.ID;
                this.Sheet.Cells[2, 2] = Station.Lengtegraad;
                this.Sheet.Cells[2, 3] = Station.Breedtegraad;
                this.Sheet.Cells[2, 4] = Station.Module;
                this.Sheet.Cells[2, 5] = "Rain";
                this.Sheet.Cells[3, 1] = "Timestamp";
                this.Sheet.Cells[3, 2] = "Tijdzone : Europe/Amsterdam";
                this.Sheet.Cells[3, 3] = "Rain";

                int Rij = 4;
                int AantalWaarden = 0;
                foreach (RegenmeterWaarde Waarde in Station.BronWaarden)
                {

                    // Column 1 holds whole Unix seconds from ToUnixTime.
                    Sheet.Cells[Rij, 1] = ToUnixTime(Waarde.Datum);
                    // The text format is set before the value so Excel keeps the date string as
                    // typed and does not parse it into a date.
                    Sheet.Cells[Rij, 2].NumberFormat = "@";
                    Sheet.Cells[Rij, 2] = TimeZoneInfo.ConvertTimeFromUtc(Waarde.Datum, Tijdzone).ToString("yyyy/MM/dd HH:mm:ss");
                    
                    // The invariant culture always writes a decimal point, whatever the machine
                    // locale.
                    Sheet.Cells[Rij, 3] = Waarde.Neerslag.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    Rij++;
                    AantalWaarden++;
                }

                //Onderzoek de datum
                if (Station.BronWaarden.Count > 0)
                {
                    // This is the same rounding as the first pass, so the station's first slot
                    // falls on the same 5-minute grid as Start and Stap comes out as a whole
                    // number.
                    long Ticks = Station.BronWaarden.FirstOrDefault().Datum.Ticks;
                    long Rounded = Ticks - (Ticks % TimeSpan.FromMinutes(5).Ticks);
                    DateTime RoundedTimeStamp = new DateTime(Rounded, Station.BronWaarden.FirstOrDefault().Datum.Kind);

                    //Bepaal de projectiecoordinaat
                    ProjectionInfo Wereld = new ProjectionInfo();
                    Wereld = KnownCoordinateSystems.Geographic.World.WGS1984;
                    // Polar stereographic projection with the ellipsoid axes given in kilometres,
                    // so the projected coordinates come out in kilometres.
                    ProjectionInfo Radar = ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");
                    double Breedtegraad;
                    double Lengtegraad;
                    // If parsing fails, TryParse leaves the out value at 0.
                    double.TryParse(Station.Breedtegraad, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out Breedtegraad);
                    double.TryParse(Station.Lengtegraad, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out Lengtegraad);
                    // The reprojector takes the pair as x then y, so longitude goes first.
                    double[] XY = new double[2] { Lengtegraad, Breedtegraad };
                    double[] Z = new double[1];
                    // Reprojects the single point in place, so XY then holds the projected x and
                    // y.
                    Reproject.ReprojectPoints(XY, Z, Wereld, Radar, 0, 1);
                    // The grid indices are floored from the projected values. Example: x = 120.4
                    // and y = -4100.7 give X = floor(|-450.7|) = 450 and Y = 120.
                    double X = (int)Math.Floor(Math.Abs(XY[1] + 3650));
                    double Y = (int)Math.Floor(XY[0]);

                    //Zie of het vak qua locatie voorkomt in een gemeente
                    Gemeente SelectieGemeente = this.ViewModel.Gemeenten.Where(Parameter => Parameter.RadarVakken.Where(SubParameter => SubParameter.X.Equals(X) && SubParameter.Y.Equals(Y)).Count() > 0).FirstOrDefault();
                    // Without a match, overview rows 1–3 stay empty for this station's column, but
                    // rows 4 and 5 are still filled.
                    if (SelectieGemeente != null)
                    {
                        //Onderzoek het radarvak in de gemeente en zoek de kernnaar op
                        RadarVak SelectieVak = SelectieGemeente.RadarVakken.Where(Parameter => Parameter.X.Equals(X) && Parameter.Y.Equals(Y)).FirstOrDefault();
                        if (SelectieVak != null)
                        {
                            // Rows 1–3 of the station's column get the radar cell, the
                            // municipality and the core name.
                            OverzichtSheet.Cells[1, 2 + Teller] = SelectieVak.XY;
                            OverzichtSheet.Cells[2, 2 + Teller] = SelectieGemeente.Omschrijving;
                            OverzichtSheet.Cells[3, 2 + Teller] = SelectieVak.Kern;
                        }
                    }

                    // Rows 4–5 repeat the raw coordinate strings as stored on the station.
                    OverzichtSheet.Cells[4, 2 + Teller] = Station.Lengtegraad;
                    OverzichtSheet.Cells[5, 2 + Teller] = Station.Breedtegraad;

                    //Schrijf de waarde
                    while (RoundedTimeStamp < Station.BronWaarden.LastOrDefault().Datum)
                    {
                        //Welke nummer in de array hoort hierbij
                        TimeSpan Duration = RoundedTimeStamp - Start;
                        // The overview row comes from the offset of this slot from Start, the
                        // earliest rounded first reading over all selected stations, so every
                        // station writes the same time into the same row. Example: Start 10:00 and
                        // slot 10:25 give Stap 5 and row 12.
                        int Stap = (int)(Duration.TotalMinutes / 5);
                        // Slots are half-open 5-minute ranges, and the loop ends once a slot
                        // starts at or after the last reading's Datum.
                        DateTime EndTimeStamp = RoundedTimeStamp.AddMinutes(5);

                        //Maak een array aan
                        TimeRange RadarRange = new TimeRange(RoundedTimeStamp, EndTimeStamp);

                        //Maak het getal aan
                        double IntervalNeerslag = 0;

                        // Picks every reading whose own time range overlaps the slot, so one
                        // reading can add to two adjacent slots.
                        IEnumerable<RegenmeterWaarde> Waarden = Station.BronWaarden.Where(Parameter => Parameter.DatumRange.OverlapsWith(RadarRange));

                        foreach (RegenmeterWaarde Waarde in Waarden)
                        {
                            // Each reading adds the share of its rain that matches the fraction of
                            // its duration inside the slot. Example: 2.0 over 10:00–10:10 adds 1.0
                            // to the 10:05–10:10 slot.
                            IntervalNeerslag += Waarde.Neerslag * Waarde.DatumRange.GetIntersection(RadarRange).Duration.TotalSeconds / Waarde.DatumRange.Duration.TotalSeconds;
                        }

                        // Each station writes the time label of its own rows. Stations sharing a
                        // row write the same text, because the row comes from Stap.
                        OverzichtSheet.Cells[7 + Stap, 1].NumberFormat = "@";
                        OverzichtSheet.Cells[7 + Stap, 1] = TimeZoneInfo.ConvertTimeFromUtc(RoundedTimeStamp, Tijdzone).ToString("yyyy/MM/dd HH:mm:ss");
                        OverzichtSheet.Cells[7 + Stap, 2 + Teller] = IntervalNeerslag;

                        // Moves to the next slot, which starts exactly where this one ended.
                        RoundedTimeStamp = EndTimeStamp;
                    }
                }

                // Drops the sheet reference before the workbook is closed and released.
                this.Sheet = null;
                try
                {
                    // SaveAs writes the file at the Path built above. If it throws, the error is
                    // kept and the loop goes on with the next station.
                    this.Werkboek.SaveAs(Path, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    this.Werkboek.Close();
                    // Releases the workbook's COM wrapper so Excel does not keep a reference to
                    // it.
                    Marshal.ReleaseComObject(this.Werkboek);
                    this.Werkboek = null;
                }
                catch (System.Exception Fout) { OpslaanFout = Fout; }

                // Collecting and finalising twice clears wrappers for intermediate COM objects
                // such as Cells and Sheets, which would otherwise keep Excel alive.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();

                // Teller and count rise together once per selected station, so column and progress
                // stay in step.
                Teller++;
                count++;
            }

            //Sluit de map
            OverzichtSheet = null;
            try
            {
                // The overview is saved last, after every station column and slot row is filled.
                // Its failure is stored the same way.
                OverzichtWerkboek.SaveAs(Bestand, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                OverzichtWerkboek.Close();
                Marshal.ReleaseComObject(OverzichtWerkboek);
                OverzichtWerkboek = null;
            }
            catch (System.Exception Fout) { OpslaanFout = Fout; }

            //Stop het Excel proces
            try
            {
                // Quitting is attempted even after a failed save, and any error here is ignored,
                // so the process gets shut down before any error is rethrown.
                ExcelApplicatie.Quit();
                Marshal.ReleaseComObject(ExcelApplicatie);
                ExcelApplicatie = null;
            }
            catch (System.Exception) { }

            //Ruim het object op
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();

            // Only the last stored save error reaches the completion handler. Earlier ones are
            // replaced.
            if (OpslaanFout != null)
            {
                throw OpslaanFout;
            }

            //Return meta data
            e.Result = Omschrijving;
        }

        /// <summary>
        /// Maakt een nieuwe datum op basis van unixtime.
        /// </summary>
        private DateTime FromUnixTime(long unixTime)
        {
            // Returns a DateTime of kind Unspecified, counted from the Unix epoch.
            DateTime Referentie = new DateTime(1970, 1, 1, 0, 0, 0);
            return Referentie.AddSeconds(unixTime);
        }

        /// <summary>
        /// Maak een nieuwe unixdatum aan op basis van een datum.
        /// </summary>
        private long ToUnixTime(DateTime date)
        {
            DateTime Referentie = new DateTime(1970, 1, 1, 0, 0, 0);
            // Kind is ignored when subtracting, and Convert.ToInt64 rounds the seconds to the
            // nearest whole number rather than truncating them.
            return Convert.ToInt64((date - Referentie).TotalSeconds);
        }

        /// <summary>
        /// Open het geselecteerde station in de radarmetingen.
        /// </summary>
        private void StationOpenen(object sender, System.Windows.RoutedEventArgs e)
        {
            // The radar view is unlocked before its settings are filled and it is selected.
            RadarOntgrendelen(this, new EventArgs());

            //Pak het geselecteerde station
            NetatmoStation Station = NetatmoTabel.SelectedItem as NetatmoStation;

            //Bereken hele uren
            ViewModel.RadarInstellingen.DatumBegin = ViewModel.NetatmoInstellingen.Datum;
            // The radar end lies Duur minus 24 hours after the begin, clamped at zero. Example:
            // Duur 48 gives an end 24 hours after the begin, and Duur 12 gives an end equal to the
            // begin.
            double duur = ViewModel.NetatmoInstellingen.Duur - 24;
            if (duur < 0)
            {
                duur = 0;
            }

            ViewModel.RadarInstellingen.DatumEind = ViewModel.NetatmoInstellingen.Datum.AddHours(duur);
            ViewModel.RadarInstellingen.Breedtegraad = Station.Breedtegraad;
            ViewModel.RadarInstellingen.Lengtegraad = Station.Lengtegraad;

            // The series is cleared first, so opening another station replaces the old values
            // instead of appending to them.
            this.ViewModel.RadarInstellingen.RegenmeterWaarden.Clear();

            //Zoek iedere 5 minuten waarden op
            for (int i = 0; i < ((this.ViewModel.NetatmoInstellingen.Duur * 60) / 5); i++)
            {
                // The loop covers Duur * 60 / 5 slots from DatumBegin. Example: 24 hours give 288
                // slots.
                DateTime Begindatum = ViewModel.RadarInstellingen.DatumBegin.AddMinutes(i * 5);
                DateTime Einddatum = ViewModel.RadarInstellingen.DatumBegin.AddMinutes((i + 1) * 5);

                //Maak een array aan
                TimeRange RadarRange = new TimeRange(Begindatum, Einddatum);

                //Maak het getal aan
                double IntervalNeerslag = 0;

                IEnumerable<RegenmeterWaarde> Waarden = Station.BronWaarden.Where(Parameter => Parameter.DatumRange.OverlapsWith(RadarRange));

                foreach (RegenmeterWaarde Waarde in Waarden)
                {
                    // Proportional split as in the export: each overlapping reading adds the part
                    // of its rain matching its overlap with the slot.
                    IntervalNeerslag += Waarde.Neerslag * Waarde.DatumRange.GetIntersection(RadarRange).Duration.TotalSeconds / Waarde.DatumRange.Duration.TotalSeconds;
                }

                // The stored value is the slot sum multiplied by 10,000.
                this.ViewModel.RadarInstellingen.RegenmeterWaarden.Add(new RegenmeterWaarde() { Datum = Begindatum, Neerslag = IntervalNeerslag * (1000 * 10) });
            }

            this.Menu.SelectedItem = Radarmetingen;

            //De actie is afgerond.
            e.Handled = true;
            // RadarZoeken is queued at Loaded priority, so it runs after the dispatcher has
            // handled pending higher-priority work such as laying out the newly selected tab.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(delegate ()
            {
                RadarZoeken(this, new EventArgs());
            }));
        }

        /// <summary>
        /// Alles selecteren.
        /// </summary>
        private void StationsSelecteren(object sender, System.Windows.RoutedEventArgs e)
        {
            // Selects only stations that are shown in the table and marked Betrouwbaar. Others
            // keep their current Downloaden value.
            foreach (NetatmoStation Station in this.ViewModel.NetatmoStations.Where(Parameter => Parameter.Tabel && Parameter.Betrouwbaar))
            {
                Station.Downloaden = true;
            }
        }

        /// <summary>
        /// Alles deselecteren.
        /// </summary>
        private void StationsDeselecteren(object sender, System.Windows.RoutedEventArgs e)
        {
            // Deselecting clears every station, including stations not shown in the table.
            foreach (NetatmoStation Station in this.ViewModel.NetatmoStations)
            {
                Station.Downloaden = false;
            }
        }

        /// <summary>
        /// Als de combobox mit historgrammen is veranderd.
        /// </summary>
        private void HistogramSelecteren(object sender, SelectionChangedEventArgs e)
        {
            //Rebuild
            if (IsLoaded)
            {
                // Rebuilding is skipped before the window is loaded, because SelectionChanged can
                // fire while the XAML is still initialising.
                HistogramTabellenFilteren();
            }

            //Betrouwbaarheid
            if (this.ViewModel.RadarInstellingen.NeerslagFilter < this.ViewModel.RadarInstellingen.HistogramSelectie.Filter)
            {
                // The precipitation filter is only ever raised to the histogram's minimum, never
                // lowered.
                this.ViewModel.RadarInstellingen.NeerslagFilter = this.ViewModel.RadarInstellingen.HistogramSelectie.Filter;
            }
        }

        /// <summary>
        /// Verander de bebouwdheid.
        /// </summary>
        private void BebouwdFilterAanpassen(object sender, EventArgs e)
        {
            //Rebuild
            if (this.ViewModel.RadarInstellingen.HistogramSelectie.HistogramOverzicht != null)
            {
                // Filtering runs only once a histogram overview exists for the current selection.
                HistogramTabellenFilteren();
            }
        }

        /// <summary>
        /// Toggle een fly-out met een bepaald nummer.
        /// </summary>
        public void ToggleFlyout(int index)
        {
            // Flyouts stay shut until the terms have been accepted.
            if (!VoorwaardenGeaccepteerd)
            {
                return;
            }
            var flyout = (Flyout)this.Flyouts.Items[index];
            if (flyout == null)
            {
                return;
            }

            // Flips the open state, so the same hotkey or button both opens and closes the flyout.
            flyout.IsOpen = !flyout.IsOpen;
        }

        /// <summary>
        /// Hotkeys openen.
        /// </summary>
        private void OpenHotkeyFlyout(object sender, RoutedEventArgs e)
        {
            // Flyout index 1 is the hotkey panel.
            ToggleFlyout(1);
        }

        /// <summary>
        /// Instellingen openen.
        /// </summary>
        private void OpenInstellingenFlyout(object sender, RoutedEventArgs e)
        {
            // Flyout index 0 is the settings panel.
            ToggleFlyout(0);
        }

        /// <summary>
        /// Open het venster van het geselecteerde station.
        /// </summary>
        private void NetatmoOpenen(object sender, EventArgs e)
        {
            //Toon het venster
            Netatmo Window = new Netatmo(NetatmoTabel.SelectedItem as NetatmoStation);
            // The window is shown modelessly, and the selection is passed as null when it is not a
            // NetatmoStation.
            Window.Show();
        }

        /// <summary>
        /// Open de radarhistorie rond het geselecteerde station over de gezochte periode.
        /// </summary>
        private void RadarHistorieOpenen(object sender, EventArgs e)
        {
            if (NetatmoTabel.SelectedItem is NetatmoStation Station)
            {
                // Runs only when the selection is a station. The window covers Datum to Datum plus
                // Duur hours and is owned by this window, sharing its DataContext.
                new Radar(Station.Location, ViewModel.NetatmoInstellingen.Datum, ViewModel.NetatmoInstellingen.Datum.AddHours(ViewModel.NetatmoInstellingen.Duur)) { Owner = this, DataContext = DataContext }.Show();
            }
        }

        /// <summary>
        /// Voorwaarden accepteren.
        /// </summary>
        private void VoorwaardenAccepteren(object sender, RoutedEventArgs e)
        {
            // Saves the current version number as the accepted terms, then returns to Home and
            // runs the version check.
            Properties.Settings.Default.Voorwaarden = this.ViewModel.Instellingen.VersieNummer;
            Properties.Settings.Default.Save();
            this.Menu.SelectedItem = Home;
            VersieControle();
        }

        /// <summary>
        /// Voorwaarden weigeren.
        /// </summary>
        private void VoorwaardenWeigeren(object sender, RoutedEventArgs e)
        {
            // Declining the terms ends the application.
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Als de applicatie wordt afgesloten.
        /// </summary>
        private void Afsluiten(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Legend changes are handled before shutdown when the window is closing.
            LegendasWijzigen(sender, new EventArgs());
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Ga naar de radartellingen.
        /// </summary>
        private void OpenTellingen(object sender, RoutedEventArgs e)
        {
            // Selects the radar counts page in the menu.
            this.Menu.SelectedItem = Radartellingen;
        }

        /// <summary>
        /// Ga naar de radarmetingen.
        /// </summary>
        private void OpenMetingen(object sender, RoutedEventArgs e)
        {
            // Selects the radar measurements page in the menu.
            this.Menu.SelectedItem = Radarmetingen;
        }

        /// <summary>
        /// Ga naar het netatmo-scherm.
        /// </summary>
        private void OpenNetatmo(object sender, RoutedEventArgs e)
        {
            // Selects the Netatmo page in the menu.
            this.Menu.SelectedItem = Netatmo;
        }
    }
}
