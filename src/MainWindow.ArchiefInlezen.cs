/*
 * Saves and reloads two kinds of archive entries as XML files under the projects directory:
 * Netatmo searches in the "netatmo" folder as .xml, and radar events in the "radar" folder as
 * .valnemex. Each save method writes the file, adds the entry to a ViewModel collection, switches
 * the menu to the archive tab, refills the table and opens the folder in the shell. Each read
 * method scans its folder, parses the root element's attributes and skips any file that fails. In
 * either case the table is filled only with entries whose Location lies inside the archive map's
 * visible rectangle. Selecting an entry opens a Logboek window for it, restores its settings in
 * the main view and queues a reload at Loaded priority. Saving a radar event also downloads
 * monthly text files for an 11 by 11 block of surrounding cells into temp/<dataset code>.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Maps.MapControl.WPF;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using ValneMex.Properties;
using Location = Microsoft.Maps.MapControl.WPF.Location;

namespace ValneMex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Shows an input dialog and saves in its continuation. That continuation may run off the
        /// UI thread, so every UI access in the save goes through the Dispatcher.
        /// </summary>
        private void NetatmoZoekopdrachtArchiveren(object sender, RoutedEventArgs e)
        {
            DialogManager.ShowInputAsync(this, "NETATMO ZOEKOPDRACHT OPSLAAN", "Geef een omschrijving op.", null).ContinueWith(Input =>
            {
                // A null result, which comes from cancelling the dialog, saves nothing.
                if (Input.Result != null)
                {
                    // A failed save is reported, since nothing observes this continuation.
                    try
                    {
                        NetatmoZoekopdrachtOpslaan(Input.Result);
                    }
                    catch (Exception)
                    {
                        // ShowMessage touches the window, so it is marshalled to the UI thread
                        // like the rest of the save.
                        Dispatcher.Invoke(() => ShowMessage("NETATMO ZOEKOPDRACHT OPSLAAN", "Er is een fout opgetreden bij het opslaan.", MessageDialogStyle.Affirmative));
                    }
                }
            });
        }
        /// <summary>
        /// Writes one XML file for the current map view and Netatmo settings, then adds the search
        /// to the archive list. It expects to be called off the UI thread, which is why map and
        /// view model reads go through Dispatcher.Invoke.
        /// </summary>
        private void NetatmoZoekopdrachtOpslaan(string Omschrijving)
        {

            // This placeholder is replaced inside the Invoke below. Invoke blocks until the
            // delegate has run, so the new object is set before the file name is built from it.
            NetatmoZoekopdracht NieuweZoekopdracht = new NetatmoZoekopdracht();

            // The folder is created on demand, so the first save works on a fresh projects
            // directory.
            string NetatmoMap = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "netatmo");

            if (!Directory.Exists(NetatmoMap))
            {
                Directory.CreateDirectory(NetatmoMap);
            }

            Dispatcher.Invoke(() =>
            {
                // Neerslag and M60 are the largest values over all loaded stations. DefaultIfEmpty
                // makes an empty station list give 0 instead of Max throwing
                // InvalidOperationException.
                NieuweZoekopdracht = new NetatmoZoekopdracht
                {
                    Omschrijving = Omschrijving,
                    NW = NetatmoKaart.BoundingRectangle.Northwest,
                    SW = NetatmoKaart.BoundingRectangle.Southwest,
                    SE = NetatmoKaart.BoundingRectangle.Southeast,
                    NE = NetatmoKaart.BoundingRectangle.Northeast,
                    Breedtegraad = NetatmoKaart.Center.Latitude.ToString(CultureInfo.InvariantCulture),
                    Lengtegraad = NetatmoKaart.Center.Longitude.ToString(CultureInfo.InvariantCulture),
                    Zoom = NetatmoKaart.ZoomLevel,
                    DatumArchief = DateTime.Now,
                    Datum = ViewModel.NetatmoInstellingen.Datum,
                    Duur = ViewModel.NetatmoInstellingen.Duur,
                    Neerslag = ViewModel.NetatmoStations.Select(Parameter => Parameter.Neerslag).DefaultIfEmpty().Max(),
                    M60 = ViewModel.NetatmoStations.Select(Parameter => Parameter.M60).DefaultIfEmpty().Max(),
                };
            });

            // The name is Omschrijving, an underscore and the search date as yyyyMMdd.
            // XmlWriter.Create overwrites an existing file, so saving the same description and
            // date again replaces the earlier file.
            using (XmlWriter Xml = XmlWriter.Create(Path.Combine(NetatmoMap, NieuweZoekopdracht.Omschrijving + "_" + NieuweZoekopdracht.Datum.ToString("yyyyMMdd") + ".xml")))
            {
                Xml.WriteStartDocument();
                // The reader finds this root with //netatmo, and every value is stored as an
                // attribute of it.
                Xml.WriteStartElement("netatmo");
                Xml.WriteAttributeString("omschrijving", NieuweZoekopdracht.Omschrijving);
                // Both date formats must match the TryParseExact formats in
                // NetatmoZoekopdrachtenInlezen, or the reader gets DateTime.MinValue.
                Xml.WriteAttributeString("datum_archief", NieuweZoekopdracht.DatumArchief.ToString("yyyyMMdd HH:mm"));
                Xml.WriteAttributeString("datum", NieuweZoekopdracht.Datum.ToString("yyyyMMdd"));
                // The cast drops any fraction, so a Duur of 1.5 is written as "1" and read back as
                // 1.
                Xml.WriteAttributeString("duur", ((int)NieuweZoekopdracht.Duur).ToString());
                // Invariant culture keeps '.' as the decimal separator on any locale, which
                // matches the invariant parsing on read.
                Xml.WriteAttributeString("neerslag", NieuweZoekopdracht.Neerslag.ToString(CultureInfo.InvariantCulture));
                Xml.WriteAttributeString("m60", NieuweZoekopdracht.M60.ToString(CultureInfo.InvariantCulture));
                // Each corner is stored as "latitude;longitude", and the reader splits on ';' to
                // get both back.
                Xml.WriteAttributeString("nw", NieuweZoekopdracht.NW.Latitude.ToString(CultureInfo.InvariantCulture) + ";" + NieuweZoekopdracht.NW.Longitude.ToString(CultureInfo.InvariantCulture));
                Xml.WriteAttributeString("sw", NieuweZoekopdracht.SW.Latitude.ToString(CultureInfo.InvariantCulture) + ";" + NieuweZoekopdracht.SW.Longitude.ToString(CultureInfo.InvariantCulture));
                Xml.WriteAttributeString("se", NieuweZoekopdracht.SE.Latitude.ToString(CultureInfo.InvariantCulture) + ";" + NieuweZoekopdracht.SE.Longitude.ToString(CultureInfo.InvariantCulture));
                Xml.WriteAttributeString("ne", NieuweZoekopdracht.NE.Latitude.ToString(CultureInfo.InvariantCulture) + ";" + NieuweZoekopdracht.NE.Longitude.ToString(CultureInfo.InvariantCulture));
                // The centre was already turned into invariant strings when the object was built.
                Xml.WriteAttributeString("breedtegraad", NieuweZoekopdracht.Breedtegraad);
                Xml.WriteAttributeString("lengtegraad", NieuweZoekopdracht.Lengtegraad);
                Xml.WriteAttributeString("zoom", NieuweZoekopdracht.Zoom.ToString(CultureInfo.InvariantCulture));
                Xml.WriteEndElement();
                Xml.WriteEndDocument();

                // The list update and tab switch run only after every attribute has been written.
                Dispatcher.Invoke(() =>
                {
                    ViewModel.NetatmoZoekopdrachten.Add(NieuweZoekopdracht);

                    Menu.SelectedItem = Archief;
                    ArchiefControl.SelectedItem = Zoekopdrachten;

                    // A LocationRect built from a single point makes Intersects a
                    // point-in-rectangle test. A new search outside the archive map's current view
                    // is added to the collection but is not listed.
                    ZoekopdrachtenTabel.ItemsSource = new ObservableCollection<NetatmoZoekopdracht>(ViewModel.NetatmoZoekopdrachten.Where(Parameter => ZoekopdrachtenKaart.BoundingRectangle.Intersects(new LocationRect(new List<Location> { Parameter.Location }))));
                    NetatmoZoekopdrachtenTekenen();
                });

                Process.Start(new ProcessStartInfo(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "netatmo")) { UseShellExecute = true });
            }
        }
        /// <summary>
        /// Loads every saved Netatmo search into ViewModel.NetatmoZoekopdrachten and then fills the
        /// table. It appends to whatever the collection already holds.
        /// </summary>
        private void NetatmoZoekopdrachtenInlezen()
        {
            #region OPGESLAGEN ZOEKOPDRACHTEN INLEZEN

            string NetatmoMap = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "netatmo");

            if (Directory.Exists(NetatmoMap))
            {
                foreach (string Bestand in Directory.GetFiles(NetatmoMap))
                {
                    // The comparison is case-sensitive, so a file ending in ".XML" is skipped.
                    if (Path.GetExtension(Bestand).Equals(".xml"))
                    {
                        NetatmoZoekopdracht Zoekopdracht = new NetatmoZoekopdracht();

                        // A missing attribute gives a NullReferenceException on .Value, and
                        // malformed XML throws on Load. Either one lands in the catch, and the
                        // file is skipped. The entry is only added at the end, so a partly read
                        // file never shows up.
                        try
                        {
                            XmlDocument XmlDoc = new XmlDocument();
                            XmlDoc.Load(Bestand);

                            XmlNode Node = XmlDoc.SelectSingleNode("//netatmo");

                            Zoekopdracht.Omschrijving = Node.Attributes["omschrijving"].Value;
                            Zoekopdracht.Breedtegraad = Node.Attributes["breedtegraad"].Value;
                            Zoekopdracht.Lengtegraad = Node.Attributes["lengtegraad"].Value;

                            // A failed parse leaves the out value at DateTime.MinValue, and the
                            // entry is still added.
                            DateTime.TryParseExact(Node.Attributes["datum_archief"].Value, "yyyyMMdd HH:mm", null, DateTimeStyles.None, out DateTime DatumArchief);
                            DateTime.TryParseExact(Node.Attributes["datum"].Value, "yyyyMMdd", null, DateTimeStyles.None, out DateTime Datum);

                            Zoekopdracht.DatumArchief = DatumArchief;
                            Zoekopdracht.Datum = Datum;

                            // A value without ';' makes index [1] throw, which skips the file. A
                            // number that fails to parse becomes 0.
                            double.TryParse(Node.Attributes["nw"].Value.Split(';')[0], NumberStyles.Any, CultureInfo.InvariantCulture, out double NW_Breedtegraad);
                            double.TryParse(Node.Attributes["nw"].Value.Split(';')[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double NW_Lengtegraad);
                            double.TryParse(Node.Attributes["sw"].Value.Split(';')[0], NumberStyles.Any, CultureInfo.InvariantCulture, out double SW_Breedtegraad);
                            double.TryParse(Node.Attributes["sw"].Value.Split(';')[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double SW_Lengtegraad);
                            double.TryParse(Node.Attributes["se"].Value.Split(';')[0], NumberStyles.Any, CultureInfo.InvariantCulture, out double SE_Breedtegraad);
                            double.TryParse(Node.Attributes["se"].Value.Split(';')[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double SE_Lengtegraad);
                            double.TryParse(Node.Attributes["ne"].Value.Split(';')[0], NumberStyles.Any, CultureInfo.InvariantCulture, out double NE_Breedtegraad);
                            double.TryParse(Node.Attributes["ne"].Value.Split(';')[1], NumberStyles.Any, CultureInfo.InvariantCulture, out double NE_Lengtegraad);
                            double.TryParse(Node.Attributes["zoom"].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double Zoom);
                            // Duur is written as an int but read as a double, so "3" gives 3.0.
                            double.TryParse(Node.Attributes["duur"].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double Duur);
                            double.TryParse(Node.Attributes["neerslag"].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double Neerslag);
                            double.TryParse(Node.Attributes["m60"].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double M60);

                            Zoekopdracht.NW = new Location { Latitude = NW_Breedtegraad, Longitude = NW_Lengtegraad };
                            Zoekopdracht.SW = new Location { Latitude = SW_Breedtegraad, Longitude = SW_Lengtegraad };
                            Zoekopdracht.SE = new Location { Latitude = SE_Breedtegraad, Longitude = SE_Lengtegraad };
                            Zoekopdracht.NE = new Location { Latitude = NE_Breedtegraad, Longitude = NE_Lengtegraad };

                            Zoekopdracht.Zoom = Zoom;
                            Zoekopdracht.Duur = Duur;
                            Zoekopdracht.Neerslag = Neerslag;
                            Zoekopdracht.M60 = M60;

                            ViewModel.NetatmoZoekopdrachten.Add(Zoekopdracht);
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            }

            // Same visible-rectangle filter as after a save.
            ZoekopdrachtenTabel.ItemsSource = new ObservableCollection<NetatmoZoekopdracht>(ViewModel.NetatmoZoekopdrachten.Where(Parameter => ZoekopdrachtenKaart.BoundingRectangle.Intersects(new LocationRect(new List<Location> { Parameter.Location }))));

            #endregion
        }
        /// <summary>
        /// Handles clicks both from the search object itself and from the table. A click from the
        /// object opens the search only on a double click. For the table, any click opens the row
        /// that is selected at that moment.
        /// </summary>
        private void NetatmoZoekopdrachtSelecteren(object sender, MouseButtonEventArgs e)
        {
            // Marked handled first, so the click does not bubble on to parent handlers.
            e.Handled = true;

            bool SelecteerKlik = false;

            if (sender is NetatmoZoekopdracht Zoekopdracht)
            {
                if (e.ClickCount.Equals(2))
                {
                    SelecteerKlik = true;
                }
            }
            else
            {
                // When nothing is selected this is null, and there is no search to open.
                Zoekopdracht = ZoekopdrachtenTabel.SelectedItem as NetatmoZoekopdracht;
                SelecteerKlik = Zoekopdracht != null;
            }

            if (SelecteerKlik)
            {
                Settings Settings = Settings.Default;
                // Counts archive openings in the application settings.
                Settings.AantalArchief += 1;

                // Only one Logboek window is kept: the previous one is closed before a new one is
                // made.
                if (Logboek != null)
                {
                    Logboek.Close();
                    Logboek = null;
                }

                // The Logboek shares this window's DataContext, so its bindings see the same
                // ViewModel.
                Logboek = new Logboek(Zoekopdracht)
                {
                    DataContext = DataContext
                };

                Logboek.Show();

                // Restoring date, duration, centre and zoom makes the reload below repeat the
                // archived search.
                ViewModel.NetatmoInstellingen.Datum = Zoekopdracht.Datum;
                ViewModel.NetatmoInstellingen.Duur = Zoekopdracht.Duur;

                NetatmoKaart.Center = Zoekopdracht.Location;
                NetatmoKaart.ZoomLevel = Zoekopdracht.Zoom;

                // On the UI thread Invoke runs the delegate at once.
                Dispatcher.Invoke(() =>
                {
                    Menu.SelectedItem = Netatmo;
                });

                // Loaded priority is below Render, so NetatmoLaden runs after the tab switch and
                // map changes have been laid out.
                Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                {
                    NetatmoLaden(this, new EventArgs());
                }));
            }
        }
        /// <summary>
        /// Loads every saved radar event from the "radar" folder into ViewModel.RadarGebeurtenissen
        /// and then fills the table. It appends to what the collection already holds.
        /// </summary>
        private void RadarGebeurtenissenInlezen()
        {
            #region OPGESLAGEN GEBEURTENISSEN INLEZEN

            string ProjectenRadar = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "radar");

            if (Directory.Exists(ProjectenRadar))
            {
                foreach (string File in Directory.GetFiles(ProjectenRadar))
                {
                    // Only the exact, case-sensitive ".valnemex" extension is read.
                    if (Path.GetExtension(File).Equals(".valnemex"))
                    {
                        RadarGebeurtenis Gebeurtenis = new RadarGebeurtenis();

                        try
                        {
                            XmlDocument XmlDoc = new XmlDocument();
                            XmlDoc.Load(File);

                            XmlNode Node = XmlDoc.SelectSingleNode("//radar");

                            // A failed parse gives 0, so the file is looked up as cell 0,0.
                            int.TryParse(Node.Attributes["x"].Value, out int X);
                            int.TryParse(Node.Attributes["y"].Value, out int Y);

                            // Takes the first Gemeente that contains cell (X, Y), then that
                            // Gemeente's own cell object. If no Gemeente has the cell,
                            // FirstOrDefault returns null, .RadarVakken throws, and the catch
                            // skips the file.
                            Gebeurtenis.Vak = ViewModel.Gemeenten.Where(Parameter => Parameter.RadarVakken.Count(SubParameter => SubParameter.X.Equals(X) && SubParameter.Y.Equals(Y)) > 0).FirstOrDefault().RadarVakken.Where(Parameter => Parameter.X.Equals(X) && Parameter.Y.Equals(Y)).FirstOrDefault();

                            DateTime DatumBegin = new DateTime();
                            DateTime DatumEind = new DateTime();

                            // The format matches the one RadarOpslaan writes.
                            DateTime.TryParseExact(Node.Attributes["datum_begin"].Value, "yyyyMMdd HH:mm", null, DateTimeStyles.None, out DatumBegin);
                            DateTime.TryParseExact(Node.Attributes["datum_eind"].Value, "yyyyMMdd HH:mm", null, DateTimeStyles.None, out DatumEind);

                            Gebeurtenis.DatumBegin = DatumBegin;
                            Gebeurtenis.DatumEind = DatumEind;

                            // The file holds the raw sum. Both read and save divide it by 10000,
                            // so a sum of 25000 gives 2.5.
                            double.TryParse(Node.Attributes["neerslag"].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out double NeerslagSom);

                            Gebeurtenis.Neerslag = NeerslagSom / 10000;
                            // Rounded hours between begin and the end of the end day, the same
                            // AddDays(1) as RadarOpslaan. A failed date parse leaves
                            // DateTime.MinValue, which can give a very large or negative value.
                            Gebeurtenis.Duur = (int)Math.Round((Gebeurtenis.DatumEind.AddDays(1) - Gebeurtenis.DatumBegin).TotalHours);

                            ViewModel.RadarGebeurtenissen.Add(Gebeurtenis);
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }
            }

            // The same visible-rectangle filter as for Netatmo searches, using the radar events
            // map.
            GebeurtenissenTabel.ItemsSource = new ObservableCollection<RadarGebeurtenis>(ViewModel.RadarGebeurtenissen.Where(Parameter => RadarGebeurtenissenKaart.BoundingRectangle.Intersects(new LocationRect(new List<Location> { Parameter.Location }))));
            #endregion
        }
        /// <summary>
        /// Same click rules as NetatmoZoekopdrachtSelecteren. It also reopens the event's saved
        /// file before switching to the radar view.
        /// </summary>
        private void RadarGebeurtenisSelecteren(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            // The sender is the event only when the click came from the event object itself.
            RadarGebeurtenis Gebeurtenis = sender as RadarGebeurtenis;
            bool SelecteerKlik = false;

            if (Gebeurtenis != null)
            {
                if (e.ClickCount.Equals(2))
                {
                    SelecteerKlik = true;
                }
            }
            else
            {
                // Null when no row is selected, and then nothing is opened.
                Gebeurtenis = GebeurtenissenTabel.SelectedItem as RadarGebeurtenis;
                SelecteerKlik = Gebeurtenis != null;
            }

            if (SelecteerKlik)
            {
                Settings Settings = Settings.Default;
                // Shares the archive opening counter with the Netatmo handler.
                Settings.AantalArchief += 1;

                if (Logboek != null)
                {
                    Logboek.Close();
                    Logboek = null;
                }

                Logboek = new Logboek(Gebeurtenis)
                {
                    DataContext = DataContext
                };

                // The new Logboek replaces any open one, as in the Netatmo handler.
                Logboek.Show();

                // This must build the same name as RadarOpslaan: X_Y_yyyyMMddHHmm.valnemex. Any
                // change to either side means saved events no longer reopen.
                BestandOpenen(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "radar", (int)Gebeurtenis.Vak.X + "_" + (int)Gebeurtenis.Vak.Y + "_" + Gebeurtenis.DatumBegin.ToString("yyyyMMddHHmm") + ".valnemex"));

                Menu.SelectedItem = Radarmetingen;

                e.Handled = true;

                // Queued at Loaded priority so RadarZoeken runs after the switch to the radar tab
                // has been laid out.
                Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                {
                    RadarZoeken(this, new EventArgs());
                }));
            }
        }
        /// <summary>
        /// Saves the searched radar cell as an event and writes a log entry. It then downloads the
        /// neighbouring cells' monthly files and shows the event in the archive. Folders are
        /// created first, because both the event file and the downloads need them.
        /// </summary>
        private void RadarOpslaan(object sender, RoutedEventArgs e)
        {
            // CHECKEN OP BESTAAN MAPPEN EN AANMAKEN INDIEN NODIG

            string TempMap = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "temp");
            // Downloads are kept per dataset code, then per year and month below this folder.
            string TempFtpMap = Path.Combine(TempMap, ViewModel.Instellingen.Dataset.Code);
            string ProjectenRadar = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "radar");

            if (!Directory.Exists(TempMap))
            {
                Directory.CreateDirectory(TempMap);
            }

            if (!Directory.Exists(TempFtpMap))
            {
                Directory.CreateDirectory(TempFtpMap);
            }

            if (!Directory.Exists(ProjectenRadar))
            {
                Directory.CreateDirectory(ProjectenRadar);
            }

            // GEBEURTENIS AANMAKEN VIA MEDEGEGEVEN WAARDEN

            int.TryParse(ViewModel.RadarInstellingen.VakX, out int X);
            // A failed parse gives 0 for either coordinate.
            int.TryParse(ViewModel.RadarInstellingen.VakY, out int Y);

            // Same lookup as when reading events. A cell outside every Gemeente gives null, and
            // nothing is saved below.
            RadarVak Vak = ViewModel.Gemeenten.Where(Parameter => Parameter.RadarVakken.Count(SubParameter => SubParameter.X.Equals(X) && SubParameter.Y.Equals(Y)) > 0).FirstOrDefault()?.RadarVakken.Where(Parameter => Parameter.X.Equals(X) && Parameter.Y.Equals(Y)).FirstOrDefault();

            RadarGebeurtenis RadarGebeurtenis = new RadarGebeurtenis
            {
                Vak = Vak,
                DatumBegin = ViewModel.RadarInstellingen.DatumBegin,
                DatumEind = ViewModel.RadarInstellingen.DatumEind
            };

            // NEERSLAG AGGREGEREN EN MAANDEN BIJHOUDEN EN LOGGEN

            List<string> Maanden = new List<string>();

            // A failed parse gives a Raster of 0.
            int.TryParse(ViewModel.RadarInstellingen.Raster, out int Raster);

            // Index of the centre cell in a Raster by Raster list. With Raster 5 the half-width is
            // (5-1)/2 = 2, and the index is 2*5+2 = 12, the middle of 25. A Raster of 0 gives
            // (0-1)/2 = 0 in C# integer division, so the index is 0.
            int Index = (((Raster - 1) / 2) * Raster) + ((Raster - 1) / 2);

            // Without a Gemeente for the cell, or before a search has filled the cells, there is
            // no event to save.
            if (Vak == null || Index >= ViewModel.RadarInstellingen.RadarVakken.Count)
            {
                // The dialog is shown without awaiting, and the method returns before any file is
                // created.
                ShowMessage("RADAR OPSLAAN", "Zoek eerst de radargegevens van een vak binnen een gemeente.", MessageDialogStyle.Affirmative).ConfigureAwait(false);
                return;
            }

            // Counting starts at midnight of the begin day; the time of day is dropped.
            DateTime TempDatum = new DateTime(RadarGebeurtenis.DatumBegin.Year, RadarGebeurtenis.DatumBegin.Month, RadarGebeurtenis.DatumBegin.Day);

            using (XmlWriter XmlWriter = XmlWriter.Create(Path.Combine(ProjectenRadar, RadarGebeurtenis.Vak.X + "_" + RadarGebeurtenis.Vak.Y + "_" + RadarGebeurtenis.DatumBegin.ToString("yyyyMMddHHmm") + ".valnemex")))
            {
                XmlWriter.WriteStartDocument();
                XmlWriter.WriteStartElement("radar");
                XmlWriter.WriteAttributeString("datum_begin", RadarGebeurtenis.DatumBegin.ToString("yyyyMMdd HH:mm"));
                XmlWriter.WriteAttributeString("datum_eind", RadarGebeurtenis.DatumEind.ToString("yyyyMMdd HH:mm"));
                XmlWriter.WriteAttributeString("x", ((int)RadarGebeurtenis.Vak.X).ToString());
                XmlWriter.WriteAttributeString("y", ((int)RadarGebeurtenis.Vak.Y).ToString());

                double NeerslagSom = 0;

                // Each value in the centre cell's series is one 5-minute step. TempDatum moves
                // forward before it is used, so the first value falls at 00:05. Each step's
                // "year;month" key is added once, so a series that crosses a month end yields two
                // keys.
                foreach (double Neerslag in ViewModel.RadarInstellingen.RadarVakken[Index].Neerslagen)
                {
                    TempDatum = TempDatum.AddMinutes(5);

                    if (!Maanden.Contains(TempDatum.Year + ";" + TempDatum.Month))
                    {
                        Maanden.Add(TempDatum.Year + ";" + TempDatum.Month);
                    }

                    NeerslagSom += Neerslag;
                }

                RadarGebeurtenis.Neerslag = NeerslagSom / 10000;
                // The AddDays(1) counts the end day as a whole day, so one start date with the
                // same end date gives 24 hours. RadarGebeurtenissenInlezen adds the same day.
                RadarGebeurtenis.Duur = (RadarGebeurtenis.DatumEind.AddDays(1) - RadarGebeurtenis.DatumBegin).TotalHours;

                // The raw sum is stored, and the reader divides it by 10000 again.
                XmlWriter.WriteAttributeString("neerslag", NeerslagSom.ToString(CultureInfo.InvariantCulture));

                // The event is listed before the root element is closed.
                Dispatcher.Invoke(() =>
                {
                    ViewModel.RadarGebeurtenissen.Add(RadarGebeurtenis);
                });

                XmlWriter.WriteEndElement();
                XmlWriter.WriteEndDocument();

                // Three lines are appended to the shared log file at LogPad: the months covered,
                // the cell's coordinates and its X and Y.
                using (StreamWriter Logbestand = System.IO.File.AppendText(LogPad))
                {
                    Logbestand.WriteLine("radar opslaan (maanden: " + string.Join(",", Maanden.ToArray()) + ")");
                    Logbestand.WriteLine("radar opslaan (coordinaten: " + RadarGebeurtenis.Vak.Breedtegraad.ToString(CultureInfo.InvariantCulture) + "," + RadarGebeurtenis.Vak.Lengtegraad.ToString(CultureInfo.InvariantCulture) + ")");
                    Logbestand.WriteLine("radar opslaan (vakken: " + RadarGebeurtenis.Vak.X + "," + RadarGebeurtenis.Vak.Y + ")");
                }

                // DE BESTANDEN UIT HET ARCHIEF DOWNLOADEN

                int GevraagdRaster = 11;

                for (int BuurX = (int)RadarGebeurtenis.Vak.X - ((GevraagdRaster - 1) / 2); BuurX <= (int)RadarGebeurtenis.Vak.X + ((GevraagdRaster - 1) / 2); BuurX++)
                {
                    for (int BuurY = (int)RadarGebeurtenis.Vak.Y - ((GevraagdRaster - 1) / 2); BuurY <= (int)RadarGebeurtenis.Vak.Y + ((GevraagdRaster - 1) / 2); BuurY++)
                    {
                        // The cell name "X_Y" is used both in the URL and as the local file name.
                        string Buur = BuurX + "_" + BuurY;

                        foreach (string Maand in Maanden)
                        {
                            string[] Splitsing = Maand.Split(';');

                            // Year and month folders are made before the download, since
                            // DownloadFile does not create them.
                            if (!Directory.Exists(Path.Combine(TempFtpMap, Splitsing[0])))
                            {
                                Directory.CreateDirectory(Path.Combine(TempFtpMap, Splitsing[0]));
                            }

                            if (!Directory.Exists(Path.Combine(TempFtpMap, Splitsing[0], Splitsing[1])))
                            {
                                Directory.CreateDirectory(Path.Combine(TempFtpMap, Splitsing[0], Splitsing[1]));
                            }

                            try
                            {
                                // An existing local file is not downloaded again, so a later save
                                // of a nearby event reuses it.
                                if (!System.IO.File.Exists(Path.Combine(TempFtpMap, Splitsing[0], Splitsing[1], Buur + ".txt")))
                                {
                                    // A null Proxy makes WebClient skip the system proxy.
                                    using (WebClient Http = new WebClient
                                    {
                                        Proxy = null
                                    })
                                    {
                                        // The URL is WebCode/year/month/X_Y.txt. A WebException,
                                        // such as a missing file, is ignored for that cell alone,
                                        // and the loop goes on; other exceptions are not caught.
                                        Http.DownloadFile(ViewModel.Instellingen.Dataset.WebCode + "/" + Splitsing[0] + "/" + Splitsing[1] + "/" + Buur + ".txt", Path.Combine(TempFtpMap, Splitsing[0], Splitsing[1], Buur + ".txt"));
                                    }
                                }
                            }
                            catch (WebException)
                            {
                                // ignored
                            }
                        }
                    }
                }

                // HET ARCHIEF BIJWERKEN

                Menu.SelectedItem = Archief;
                // Shows the events tab, refilters the table to the map's current view and redraws
                // the events.
                ArchiefControl.SelectedItem = Gebeurtenissen;
                GebeurtenissenTabel.ItemsSource = new ObservableCollection<RadarGebeurtenis>(ViewModel.RadarGebeurtenissen.Where(Parameter => RadarGebeurtenissenKaart.BoundingRectangle.Intersects(new LocationRect(new List<Location> { Parameter.Location }))));
                RadarGebeurtenissenTekenen();

                // Opens the radar folder in the shell so the new .valnemex file can be seen.
                System.Diagnostics.Process.Start(new ProcessStartInfo(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "radar")) { UseShellExecute = true });
            }
        }
    }
}
