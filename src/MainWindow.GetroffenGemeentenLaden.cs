/*
 * Derives, for every municipality, short, middle and long precipitation summaries from seven radar
 * histograms, and handles the related window events. GetroffenGemeentenLaden reads each
 * histogram's per-cell events, condenses them into surface shares and mean log return periods on
 * each Gemeente, and then refills and sorts two country tables. HistogramFiltersAanpassen
 * normalises an edited filter row and saves all rows. It then calls RadarTellingenLegen(false),
 * which keeps the per-cell histogram data, and recomputes through GetroffenGemeentenLaden. Other
 * handlers persist a semicolon-separated Netatmo blacklist, open a map window after confirmation
 * and load reports from a dataset file, all through the shared ViewModel.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
namespace ValneMex
{
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Static reference to a main window; it starts out null.
        /// </summary>
        public static MainWindow Window = null;
        /// <summary>
        /// Histograms 0–2 feed the short class, 3–4 the middle class and 5–6 the long class. The
        /// index order of ViewModel.RadarInstellingen.Histogrammen must therefore keep at least
        /// seven entries in this order.
        /// </summary>
        private void GetroffenGemeentenLaden()
        {
            foreach (Gemeente Gemeente in ViewModel.Gemeenten)
            {
                // Every summary is reset first, so a municipality with no hits in this run keeps
                // nothing from an earlier run.
                Gemeente.OppervlakKort = null;
                Gemeente.OppervlakMidden = null;
                Gemeente.OppervlakLang = null;
                Gemeente.HerhalingstijdKort = null;
                Gemeente.HerhalingstijdMidden = null;
                Gemeente.HerhalingstijdLang = null;
                Gemeente.MaxOppervlak = 0;
                Gemeente.MaxHerhalingstijd = 0;
                Gemeente.MaxHerhalingstijdSub = "-";
                int Kort20 = 0;
                int Kort25 = 0;
                int Kort30 = 0;
                int Midden35 = 0;
                int Midden40 = 0;
                int Lang45 = 0;
                int Lang50 = 0;
                double Kort20Log = 0;
                double Kort25Log = 0;
                double Kort30Log = 0;
                double Midden35Log = 0;
                double Midden40Log = 0;
                double Lang45Log = 0;
                double Lang50Log = 0;
                int Kort20AantalLog = 0;
                int Kort25AantalLog = 0;
                int Kort30AantalLog = 0;
                int Midden35AantalLog = 0;
                int Midden40AantalLog = 0;
                int Lang45AantalLog = 0;
                int Lang50AantalLog = 0;
                // Only built-up cells count. This number is the divisor that turns summed hit
                // counts into a share per built-up cell.
                int AantalVakken = Gemeente.RadarVakken.Where(Parameter => Parameter.Bebouwd).Count();
                foreach (RadarVak Vak in Gemeente.RadarVakken.Where(Parameter => Parameter.Bebouwd))
                {
                    int SubAantalVakken = Gemeente.RadarVakken.Where(Parameter => Parameter.Kern.Equals(Vak.Kern) && Parameter.Bebouwd).Count();
                    // For this cell, takes the histogram event with the highest Neerslag. The
                    // result is null when the histogram holds no event for the cell, and the
                    // checks below then skip that histogram.
                    HistogramGebeurtenis KortStat20 = ViewModel.RadarInstellingen.Histogrammen[0].HistogramVakken.Where(Parameter => Parameter.Vak.Equals(Vak)).OrderByDescending(Parameter => Parameter.Neerslag).FirstOrDefault();
                    HistogramGebeurtenis KortStat25 = ViewModel.RadarInstellingen.Histogrammen[1].HistogramVakken.Where(Parameter => Parameter.Vak.Equals(Vak)).OrderByDescending(Parameter => Parameter.Neerslag).FirstOrDefault();
                    HistogramGebeurtenis KortStat30 = ViewModel.RadarInstellingen.Histogrammen[2].HistogramVakken.Where(Parameter => Parameter.Vak.Equals(Vak)).OrderByDescending(Parameter => Parameter.Neerslag).FirstOrDefault();
                    HistogramGebeurtenis MiddenStat35 = ViewModel.RadarInstellingen.Histogrammen[3].HistogramVakken.Where(Parameter => Parameter.Vak.Equals(Vak)).OrderByDescending(Parameter => Parameter.Neerslag).FirstOrDefault();
                    HistogramGebeurtenis MiddenStat40 = ViewModel.RadarInstellingen.Histogrammen[4].HistogramVakken.Where(Parameter => Parameter.Vak.Equals(Vak)).OrderByDescending(Parameter => Parameter.Neerslag).FirstOrDefault();
                    HistogramGebeurtenis LangStat45 = ViewModel.RadarInstellingen.Histogrammen[5].HistogramVakken.Where(Parameter => Parameter.Vak.Equals(Vak)).OrderByDescending(Parameter => Parameter.Neerslag).FirstOrDefault();
                    HistogramGebeurtenis LangStat50 = ViewModel.RadarInstellingen.Histogrammen[6].HistogramVakken.Where(Parameter => Parameter.Vak.Equals(Vak)).OrderByDescending(Parameter => Parameter.Neerslag).FirstOrDefault();
                    if (KortStat20 is not null)
                    {
                        // Drempel is kept to a multiple of 5 by HistogramFiltersAanpassen, so this
                        // maps a threshold to its bucket. For example, Drempel 25 gives (25 - 5) /
                        // 5 = 4, and Drempel 5 gives bucket 0.
                        int Element = KortStat20.Aantal[(ViewModel.RadarInstellingen.Histogrammen[0].Drempel - 5) / 5];
                        // Only cells with a positive count add to the count sum, the log sum and
                        // the number of contributing cells. This keeps the log average below
                        // limited to cells that were actually hit.
                        if (Element > 0)
                        {
                            Kort20 += Element;
                            // Return periods are summed as log10. For example, return periods of
                            // 10 and 1000 give logs 1 and 3, and later a mean of 2. The mean stays
                            // in log form and is never converted back.
                            Kort20Log += Math.Log10(KortStat20.Herhalingstijd);
                            Kort20AantalLog++;
                        }
                    }
                    if (KortStat25 is not null)
                    {
                        int Element = KortStat25.Aantal[(ViewModel.RadarInstellingen.Histogrammen[1].Drempel - 5) / 5];
                        if (Element > 0)
                        {
                            Kort25 += Element;
                            Kort25Log += Math.Log10(KortStat25.Herhalingstijd);
                            Kort25AantalLog++;
                        }
                    }
                    if (KortStat30 is not null)
                    {
                        int Element = KortStat30.Aantal[(ViewModel.RadarInstellingen.Histogrammen[2].Drempel - 5) / 5];
                        if (Element > 0)
                        {
                            Kort30 += Element;
                            Kort30Log += Math.Log10(KortStat30.Herhalingstijd);
                            Kort30AantalLog++;
                        }
                    }
                    if (MiddenStat35 is not null)
                    {
                        int Element = MiddenStat35.Aantal[(ViewModel.RadarInstellingen.Histogrammen[3].Drempel - 5) / 5];
                        if (Element > 0)
                        {
                            Midden35 += Element;
                            Midden35Log += Math.Log10(MiddenStat35.Herhalingstijd);
                            Midden35AantalLog++;
                        }
                    }
                    if (MiddenStat40 is not null)
                    {
                        int Element = MiddenStat40.Aantal[(ViewModel.RadarInstellingen.Histogrammen[4].Drempel - 5) / 5];
                        if (Element > 0)
                        {
                            Midden40 += Element;
                            Midden40Log += Math.Log10(MiddenStat40.Herhalingstijd);
                            Midden40AantalLog++;
                        }
                    }
                    if (LangStat45 is not null)
                    {
                        int Element = LangStat45.Aantal[(ViewModel.RadarInstellingen.Histogrammen[5].Drempel - 5) / 5];
                        if (Element > 0)
                        {
                            Lang45 += Element;
                            Lang45Log += Math.Log10(LangStat45.Herhalingstijd);
                            Lang45AantalLog++;
                        }
                    }
                    if (LangStat50 is not null)
                    {
                        int Element = LangStat50.Aantal[(ViewModel.RadarInstellingen.Histogrammen[6].Drempel - 5) / 5];
                        if (Element > 0)
                        {
                            Lang50 += Element;
                            Lang50Log += Math.Log10(LangStat50.Herhalingstijd);
                            Lang50AantalLog++;
                        }
                    }
                }
                // Within each class, the histogram with the most hits gives the class count. For
                // example, Kort20 = 8, Kort25 = 12 and Kort30 = 5 give 12.
                Gemeente.OppervlakKort = Kort20;
                if (Kort25 > Gemeente.OppervlakKort) Gemeente.OppervlakKort = Kort25;
                if (Kort30 > Gemeente.OppervlakKort) Gemeente.OppervlakKort = Kort30;
                Gemeente.OppervlakMidden = Midden35;
                if (Midden40 > Gemeente.OppervlakMidden) Gemeente.OppervlakMidden = Midden40;
                Gemeente.OppervlakLang = Lang45;
                if (Lang50 > Gemeente.OppervlakLang) Gemeente.OppervlakLang = Lang50;
                // Turns the class count into a share of built-up cells. For example, 12 hits over
                // 40 built-up cells gives 12 / 40.
                Gemeente.OppervlakKort /= AantalVakken;
                Gemeente.OppervlakMidden /= AantalVakken;
                Gemeente.OppervlakLang /= AantalVakken;
                // A class gets a value only if one of its log sums is above zero. The divisor
                // counts every contributing cell of the class, including those whose return period
                // of 1 added a log of 0. For example, log sums 2 and 0 over 1 and 1 cells give 2 /
                // 2 = 1.
                if (Kort20Log > 0 || Kort25Log > 0 || Kort30Log > 0) Gemeente.HerhalingstijdKort = (Kort20Log + Kort25Log + Kort30Log) / (Kort20AantalLog + Kort25AantalLog + Kort30AantalLog);
                if (Midden35Log > 0 || Midden40Log > 0) Gemeente.HerhalingstijdMidden = (Midden35Log + Midden40Log) / (Midden35AantalLog + Midden40AantalLog);
                if (Lang45Log > 0 || Lang50Log > 0) Gemeente.HerhalingstijdLang = (Lang45Log + Lang50Log) / (Lang45AantalLog + Lang50AantalLog);
                // Short, middle and long are compared in that order against the maximum, reset
                // above for this run, so on a tie the class checked first keeps it.
                if (Gemeente.HerhalingstijdKort != null)
                {
                    // MaxHerhalingstijd starts at 0, so a class whose mean log is 0 or below never
                    // wins. If no class wins, MaxHerhalingstijdSub stays "-" and MaxOppervlak
                    // stays 0.
                    if (Gemeente.HerhalingstijdKort > Gemeente.MaxHerhalingstijd)
                    {
                        Gemeente.MaxHerhalingstijd = Gemeente.HerhalingstijdKort;
                        // The label is the class letter, two spaces and the mean log10 with two
                        // decimals and a dot as separator. For example, 2.5 gives "K  2.50".
                        Gemeente.MaxHerhalingstijdSub = "K  " + ((double)Gemeente.HerhalingstijdKort).ToString("F", CultureInfo.InvariantCulture);
                        // The winning class's surface share travels with its return period, so the
                        // two maxima always describe the same class.
                        Gemeente.MaxOppervlak = Gemeente.OppervlakKort;
                    }
                }
                if (Gemeente.HerhalingstijdMidden != null)
                {
                    if (Gemeente.HerhalingstijdMidden > Gemeente.MaxHerhalingstijd)
                    {
                        Gemeente.MaxHerhalingstijd = Gemeente.HerhalingstijdMidden;
                        Gemeente.MaxHerhalingstijdSub = "M  " + ((double)Gemeente.HerhalingstijdMidden).ToString("F", CultureInfo.InvariantCulture);
                        Gemeente.MaxOppervlak = Gemeente.OppervlakMidden;
                    }
                }
                if (Gemeente.HerhalingstijdLang != null)
                {
                    if (Gemeente.HerhalingstijdLang > Gemeente.MaxHerhalingstijd)
                    {
                        Gemeente.MaxHerhalingstijd = Gemeente.HerhalingstijdLang;
                        Gemeente.MaxHerhalingstijdSub = "L  " + ((double)Gemeente.HerhalingstijdLang).ToString("F", CultureInfo.InvariantCulture);
                        Gemeente.MaxOppervlak = Gemeente.OppervlakLang;
                    }
                }
                // Caps the share at 1. For example, 1.4 becomes 1 and 0.3 stays 0.3.
                if (Gemeente.MaxOppervlak > 1) Gemeente.MaxOppervlakSub = 1;
                else Gemeente.MaxOppervlakSub = Gemeente.MaxOppervlak;
            }
            // A null return period compares as false, so only municipalities with a positive mean
            // log in at least one class appear here. Each table gets its own new collection built
            // from the same filter.
            LandGemeentenTabel.ItemsSource = new ObservableCollection<Gemeente>(ViewModel.Gemeenten.Where(Parameter =>
            Parameter.HerhalingstijdKort > 0 || Parameter.HerhalingstijdMidden > 0 || Parameter.HerhalingstijdLang > 0));
            LandFactorenTabel.ItemsSource = new ObservableCollection<Gemeente>(ViewModel.Gemeenten.Where(Parameter =>
            Parameter.HerhalingstijdKort > 0 || Parameter.HerhalingstijdMidden > 0 || Parameter.HerhalingstijdLang > 0));
            // Sorting runs after both sources are set, so it acts on the freshly filtered rows.
            LandGemeentenTabelSorteren();
        }
        private void OpenWebsite(object sender, RoutedEventArgs e)
        {
            // UseShellExecute lets the operating system open the link with its default handler
            // instead of starting it as an executable.
            Process.Start(new ProcessStartInfo("https://www.neerslagkaart.example") { UseShellExecute = true });
        }
        private void GemeenteRijSelecteren(object sender, SelectionChangedEventArgs e)
        {
            // A click on the row's tick box selects the row too; the box's own Click handler
            // chooses the municipality then, so the row does not choose it a second time.
            if ((GemeentenTabel.SelectedItem as Gemeente) is Gemeente Gemeente && !(System.Windows.Input.Mouse.Captured is CheckBox))
            {
                // The row's municipality is marked active before GemeenteSelecteren receives it.
                Gemeente.Actief = true;
                GemeenteSelecteren(Gemeente);
            }
        }
        private void LandOpenen(object sender, RoutedEventArgs e)
        {
            // The question shows the current NeerslagFilter and the Code of the selected
            // histogram. The answer comes back through a continuation that may run off the UI
            // thread.
            ShowMessage("LANDKAART OPENEN", "U staat op het punt de maxima te tekenen voor " +
                ">" + ViewModel.RadarInstellingen.NeerslagFilter.ToString() + " mm in " + ViewModel.RadarInstellingen.HistogramSelectie.Code + "." + Environment.NewLine + Environment.NewLine + "Dit kan enkele minuten duren, wilt u doorgaan?", MessageDialogStyle.AffirmativeAndNegative).ContinueWith(Parameter =>
            {
                // Any answer other than Affirmative, including cancelling the dialog, opens
                // nothing.
                if (Parameter.Result.Equals(MessageDialogResult.Affirmative))
                { 
                    // The window is created through the Dispatcher because WPF windows need the UI
                    // thread. It shares this window's DataContext, so it sees the same view model.
                    Dispatcher.Invoke(new Action(() => { new Kaart() { DataContext = DataContext }.Show(); }));
                }
            });
        }
        private void NetatmoBlacklistToevoegen(object sender, RoutedEventArgs e)
        {
            // The action runs only for a loaded cell under the mouse pointer, so events from cells
            // that are not under the pointer change nothing.
            if ((sender as DataGridCell).IsLoaded && (sender as DataGridCell).IsMouseOver)
            {
                NetatmoStation NetatmoStation = (sender as DataGridCell).DataContext as NetatmoStation;
                // The new entry carries only the station ID, so it is saved with an empty reason
                // field after the separator.
                ViewModel.NetatmoBlacklist.Add(new NetatmoStationBlacklist() { ID = NetatmoStation.ID });
                // After every change the whole list is written back, so the file mirrors the
                // in-memory list.
                NetatmoBlacklistOpslaan();
            }
        }
        private void NetatmoBlacklistVerwijderen(object sender, RoutedEventArgs e)
        {
            if ((sender as DataGridCell).IsLoaded && (sender as DataGridCell).IsMouseOver)
            {
                NetatmoStation NetatmoStation = (sender as DataGridCell).DataContext as NetatmoStation;
                // Removes the first entry with the station's ID. Any duplicates of that ID stay in
                // the list.
                ViewModel.NetatmoBlacklist.Remove(ViewModel.NetatmoBlacklist.Where(Parameter => Parameter.ID.Equals(NetatmoStation.ID)).FirstOrDefault());
                NetatmoBlacklistOpslaan();
            }
        }
        public void NetatmoBlacklistLaden()
        {
            // The list is cleared first, so a missing folder or file leaves an empty blacklist.
            ViewModel.NetatmoBlacklist.Clear();
            string Map = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "netatmo");
            if (Directory.Exists(Map))
            {
                string Bestand = Path.Combine(Map, "blacklist.log");
                if (File.Exists(Bestand))
                {
                    using (StreamReader Lezer = new(Bestand))
                    {
                        while (!Lezer.EndOfStream)
                        {
                            // Each line is read as ID, then reason, separated by ';'. This is the
                            // shape NetatmoBlacklistOpslaan writes. Duplicate IDs are kept as
                            // separate entries.
                            string[] Data = Lezer.ReadLine().Split(';');
                            ViewModel.NetatmoBlacklist.Add(new NetatmoStationBlacklist() { ID = Data[0], Reden = Data[1] });
                        }
                    }
                }
            }
        }
        public void NetatmoBlacklistOpslaan()
        {
            string Map = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "netatmo");
            if (!Directory.Exists(Map)) Directory.CreateDirectory(Map);
            // Opening the writer on the path replaces the file's contents, so the file always
            // holds the current list only.
            using (StreamWriter Schrijver = new(Path.Combine(Map, "blacklist.log")))
            {
                foreach (NetatmoStationBlacklist NetatmoStationBlacklist in ViewModel.NetatmoBlacklist) Schrijver.WriteLine(NetatmoStationBlacklist.ID + ";" + NetatmoStationBlacklist.Reden);
            }
        }
        /// <summary>
        /// Runs when a histogram row edit ends. It normalises that row's Filter and Drempel, saves
        /// every row and recomputes the municipality summaries.
        /// </summary>
        private void HistogramFiltersAanpassen(object sender, DataGridCellEditEndingEventArgs e)
        {
            Histogram Data = e.Row.DataContext as Histogram;
            int Maximum = 120;
            // A Filter within [MinFilter, Drempel] is rounded down to a multiple of 5, so 23
            // becomes 20. Any value outside that range is reset to MinFilter. The check uses
            // Drempel before Drempel itself is normalised below.
            if (Data.Filter >= Data.MinFilter && Data.Filter <= Data.Drempel)
            {
                if (Data.Filter % 5 > 0) Data.Filter -= Data.Filter % 5;
            }
            else Data.Filter = Data.MinFilter;
            // Both values are capped at 120, which is also a multiple of 5.
            if (Data.Filter > Maximum) Data.Filter = Maximum;
            if (Data.Drempel >= Data.MinDrempel)
            {
                // A Drempel of at least MinDrempel is rounded down to a multiple of 5, so 47
                // becomes 45. This keeps the bucket index (Drempel - 5) / 5 used by
                // GetroffenGemeentenLaden whole.
                if (Data.Drempel % 5 > 0) Data.Drempel -= Data.Drempel % 5;
            }
            else Data.Drempel = Data.MinDrempel;
            if (Data.Drempel > Maximum) Data.Drempel = Maximum;
            // Settings are written only when a project folder is set. Each histogram becomes one
            // line of Code;Filter;Drempel, which HistogramFiltersLaden reads back.
            if (!String.IsNullOrWhiteSpace(ViewModel.Instellingen.ProjectenDirectory))
            {
                string Map = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "instellingen");
                if (!Directory.Exists(Map)) Directory.CreateDirectory(Map);
                using (StreamWriter Schrijver = new(Path.Combine(Map, "radartellingen.txt")))
                {
                    foreach (Histogram Histogram in ViewModel.RadarInstellingen.Histogrammen) Schrijver.WriteLine(Histogram.Code + ";" + Histogram.Filter.ToString() + ";" + Histogram.Drempel.ToString());
                }
            }
            // Passing false keeps HistogramVakken. GetroffenGemeentenLaden needs those per-cell
            // events to recompute, so this call must come first.
            RadarTellingenLegen(false);
            GetroffenGemeentenLaden();
        }
        private void HistogramFiltersLaden()
        {
            // Reads the settings file that HistogramFiltersAanpassen writes.
            string Bestand = Path.Combine(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "instellingen"), "radartellingen.txt");
            if (File.Exists(Bestand))
            {
                using (StreamReader Lezer = new(Bestand))
                {
                    while (!Lezer.EndOfStream)
                    {
                        string[] FilterData = Lezer.ReadLine().Split(';');
                        // Only lines with exactly three fields are used. A line whose Code matches
                        // no histogram is skipped.
                        if (FilterData.Count().Equals(3))
                        {
                            Histogram Histogram = ViewModel.RadarInstellingen.Histogrammen.Where(Parameter => Parameter.Code.Equals(FilterData[0])).FirstOrDefault();
                            // A field that does not parse as an integer leaves 0, and that 0 is
                            // still assigned to the matched histogram.
                            int.TryParse(FilterData[1].Replace(',', '.'), out int Filter);
                            int.TryParse(FilterData[2].Replace(',', '.'), out int Drempel);
                            if (Histogram != null)
                            {
                                Histogram.Filter = Filter;
                                Histogram.Drempel = Drempel;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clears radar counts and overlays. With Land set, it also drops the per-cell histogram
        /// data, replaces the country map and resets every return period. Without it, the cell data
        /// survives so summaries can be recomputed from it.
        /// </summary>
        private void RadarTellingenLegen(bool Land)
        {
            ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht.Clear();
            foreach (Histogram Histogram in ViewModel.RadarInstellingen.Histogrammen)
            {
                Histogram.HistogramOverzicht.Clear();
                Histogram.HistogramGemeenten.Clear();
                if (Land) Histogram.HistogramVakken.Clear();
            }
            // The radar layer is emptied and then gets a white reference rectangle at z-index 0.
            // Its opacity follows RadarInstellingen.Opacity one-way through the inherited
            // DataContext.
            RadarLaag.Children.Clear();
            // this.Land refers to the window's element, not to the bool parameter of the same
            // name.
            if (Land) this.Land.Content = new LandKaart();
            HerhalingstijdCanvas.Children.Clear();
            Binding OpacityBinding = new()
            {
                Path = new PropertyPath("RadarInstellingen.Opacity"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            System.Windows.Shapes.Rectangle ReferentieVierkant = new()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Fill = Brushes.White
            };
            ReferentieVierkant.SetBinding(UIElement.OpacityProperty, OpacityBinding);
            Panel.SetZIndex(ReferentieVierkant, 0);
            RadarLaag.Children.Add(ReferentieVierkant);
            HistogramTabellenFilteren();
            foreach (Gemeente Gemeente in ViewModel.Gemeenten)
            {
                // Every municipality is marked not loaded, whether or not Land is set.
                Gemeente.Geladen = false;
                if (Land)
                {
                    Gemeente.HerhalingstijdKort = null;
                    Gemeente.HerhalingstijdMidden = null;
                    Gemeente.HerhalingstijdLang = null;
                }
            }
        }
        /// <summary>
        /// Removes only one municipality's entries, matched on Omschrijving. It builds new
        /// collections and assigns them, leaving HistogramVakken untouched.
        /// </summary>
        private void RadarTellingenLegen(Gemeente Gemeente)
        {
            ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht = new ObservableCollection<HistogramGemeenteGebeurtenis>(ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht.Where(Parameter => !Parameter.Gemeente.Equals(Gemeente.Omschrijving)));
            foreach (Histogram Histogram in ViewModel.RadarInstellingen.Histogrammen)
            {
                Histogram.HistogramOverzicht = new ObservableCollection<HistogramGebeurtenis>(Histogram.HistogramOverzicht.Where(Parameter => !Parameter.Vak.Gemeente.Equals(Gemeente.Omschrijving)));
                Histogram.HistogramGemeenten = new ObservableCollection<HistogramGemeenteGebeurtenis>(Histogram.HistogramGemeenten.Where(Parameter => !Parameter.Gemeente.Equals(Gemeente.Omschrijving)));
            }
            Gemeente.Geladen = false;
        }
        /// <summary>
        /// Reads reports from a dataset file under the application's folder. Each line is expected
        /// as X;Y;yyyyMMddHHmm.
        /// </summary>
        private void MeldingenLaden()
        {
            // Twitter.
            string Bestand = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "datasets", "twitter.txt");
            if (File.Exists(Bestand))
            {
                using (StreamReader Lezer = new(Bestand))
                {
                    while (!Lezer.EndOfStream)
                    {
                        string[] Onderdeel = Lezer.ReadLine().Split(';');
                        // Coordinates that fail to parse become 0. A date that fails to parse
                        // becomes DateTime.MinValue.
                        int.TryParse(Onderdeel[0], out int X);
                        int.TryParse(Onderdeel[1], out int Y);
                        DateTime.TryParseExact(Onderdeel[2], "yyyyMMddHHmm", null, DateTimeStyles.None, out DateTime Datum);
                        // The first municipality that owns a radar cell at these coordinates
                        // receives the report. A report outside every municipality is dropped.
                        Gemeente Gemeente = ViewModel.Gemeenten.Where(Parameter => Parameter.RadarVakken.Where(SubParameter => SubParameter.X.Equals(X) && SubParameter.Y.Equals(Y)).Count() > 0).FirstOrDefault();
                        if (Gemeente != null)
                        {
                            RadarVak Vak = Gemeente.RadarVakken.Where(Parameter => Parameter.X.Equals(X) && Parameter.Y.Equals(Y)).FirstOrDefault();
                            // Every report from this file is tagged with the same fixed platform
                            // name.
                            ViewModel.Meldingen.Add(new Melding() { Vak = Vak, Datum = Datum, Platform = "Twitter" });
                        }
                    }
                }
            }
        }
    }
}
