/*
 * Exports precipitation histogram results to a new Excel workbook, running as a BackgroundWorker
 * DoWork handler whose argument is an int array holding the render type and the analysis mode. It
 * builds a timestamped file name under the project's export folder and starts a hidden Excel
 * instance through COM interop. The application, workbook and current sheet are kept in the
 * window's ExcelApplicatie, Werkboek and Sheet fields. In Analyse mode it writes one row per
 * filtered event of each municipality marked for export, onto one or two sheets. Otherwise it
 * lists the selected histogram's events per radar cell, plus a per-municipality summary of maxima
 * and threshold counts. Municipalities are loaded on demand, progress is reported to
 * VoortgangsDialoog, and at the end the workbook is saved, Excel is quit and the COM references
 * are released.
 */
using MahApps.Metro.Controls;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;
using Exception = System.Exception;

namespace ValneMex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        #region histogram_exporteren

        /// <summary>
        /// ExportParameters[0] chooses between the Analyse layout and the histogram-selection
        /// layout; ExportParameters[1] is read only in Analyse mode, where it selects AlleRasters,
        /// GemeentenKernen or Kernen.
        /// </summary>
        private void HistogramExport(object sender, DoWorkEventArgs e)
        {
            // The as cast gives null for any argument that is not an int array, and the first
            // index access then throws; Analyse mode needs at least two elements.
            int[] ExportParameters = e.Argument as int[];
            // The export folder is created up front so that SaveAs at the end has a place to
            // write; CreateDirectory also creates any missing parent folders.
            string directory = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "export");
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            // This is the default name, used unless an Analyse mode below picks a more specific
            // prefix; the twelve-digit stamp runs only to the minute, so two exports of the same
            // kind within one minute get the same name.
            string fileName = Path.Combine(directory, $"export_{ViewModel.Instellingen.Dataset.Code}_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".xlsx");
            if (ExportParameters[0].Equals((int)Render.RenderType.Analyse))
            {
                if (ExportParameters[1].Equals((int)Render.RenderAnalyse.AlleRasters))
                {
                    fileName = Path.Combine(directory, $"export_gemeenten_{ViewModel.Instellingen.Dataset.Code}_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".xlsx");
                }
                else if (ExportParameters[1].Equals((int)Render.RenderAnalyse.GemeentenKernen))
                {
                    fileName = Path.Combine(directory, $"export_gemeenten_kernen_{ViewModel.Instellingen.Dataset.Code}_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".xlsx");
                }
                else if (ExportParameters[1].Equals((int)Render.RenderAnalyse.Kernen))
                {
                    fileName = Path.Combine(directory, $"export_kernen_{ViewModel.Instellingen.Dataset.Code}_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".xlsx");
                }
            }
            // Excel runs hidden and with alerts off, so that the sheet Delete and SaveAs below do
            // not wait on dialogs that nobody on the worker thread could answer.
            ExcelApplicatie = new Excel.Application();
            ExcelApplicatie.Visible = false;
            ExcelApplicatie.DisplayAlerts = false;
            // Workbooks.Add creates a workbook with Excel's default number of sheets; the code
            // below adds its own sheets after those and then deletes the first one.
            Werkboek = ExcelApplicatie.Workbooks.Add();
            int aantalWerkbladen = 0;
            // rij holds the next free row for each output sheet, indexed by sheetNo; rows 1 to 4
            // hold headers, so data starts at row 5.
            int[] rij = new int[] { 5 };
            if (ExportParameters[0].Equals((int)Render.RenderType.Analyse))
            {
                aantalWerkbladen = 1;
                rij = new int[] { 5 };
                // Each sheet is appended after the last one, and the default first sheet of the
                // new workbook is deleted afterwards. The added sheets are then the last
                // aantalWerkbladen sheets, whatever number of sheets Excel starts a workbook with.
                switch (ExportParameters[1])
                {
                    // AlleRasters puts whole-municipality events on one sheet named gemeenten, and
                    // aantalWerkbladen stays 1.
                    case (int)Render.RenderAnalyse.AlleRasters:
                        { Werkboek.Worksheets.Add(After: Werkboek.Sheets[Werkboek.Sheets.Count]).Name = "gemeenten"; }
                        break;
                    case (int)Render.RenderAnalyse.GemeentenKernen:
                        Werkboek.Worksheets.Add(After: Werkboek.Sheets[Werkboek.Sheets.Count]).Name = "gemeenten";
                        Werkboek.Worksheets.Add(After: Werkboek.Sheets[Werkboek.Sheets.Count]).Name = "kernen";
                        // Only GemeentenKernen uses two sheets: "gemeenten" first for
                        // whole-municipality events and "kernen" second for events with a
                        // core.
                        aantalWerkbladen = 2;
                        rij = new int[] { 5, 5 };
                        break;
                    // Kernen puts only events with a core on one sheet named kernen.
                    case (int)Render.RenderAnalyse.Kernen:
                        Werkboek.Worksheets.Add(After: Werkboek.Sheets[Werkboek.Sheets.Count]).Name = "kernen";
                        break;
                }
                // With a default of one sheet and GemeentenKernen, Count goes from 1 to 3 and then
                // to 2, so sheets 1 and 2 are gemeenten and kernen.
                Werkboek.Worksheets[1].Delete();
                for (int i = 1; i <= aantalWerkbladen; i++)
                {
                    // Worked example: with three default sheets, GemeentenKernen ends with Count
                    // 4, and i = 1 and 2 select sheets 3 and 4, the two added ones.
                    Sheet = Werkboek.Worksheets[Werkboek.Worksheets.Count - aantalWerkbladen + i];
                    Sheet.Cells[1, 14] = "weegfactoren";
                    Sheet.Cells[1, 23] = "herhalingstijd";
                    Sheet.Cells[2, 30] = "bebouwd";
                    // Only sheets that carry whole-municipality events get the bebouwd+onbebouwd
                    // and onbebouwd group labels, which match the NG and OG columns written per
                    // row later.
                    if (ExportParameters[1].Equals((int)Render.RenderAnalyse.AlleRasters) ||
                       (ExportParameters[1].Equals((int)Render.RenderAnalyse.GemeentenKernen) && i.Equals(1)))
                    {
                        Sheet.Cells[2, 37] = "bebouwd+onbebouwd";
                        Sheet.Cells[2, 44] = "onbebouwd";
                    };
                    // Rows 3 and 4 hold the column labels; columns 11 to 13, 18 and 22 are never
                    // written, either here or in the data rows.
                    Sheet.Cells[3, 1] = "#";
                    Sheet.Cells[3, 2] = "gemeente";
                    Sheet.Cells[3, 3] = "cbs";
                    Sheet.Cells[3, 4] = "kern";
                    Sheet.Cells[3, 5] = "code";
                    Sheet.Cells[3, 6] = "oppervlak";
                    Sheet.Cells[3, 8] = "datum";
                    Sheet.Cells[3, 9] = "duur";
                    Sheet.Cells[3, 10] = "twitter";
                    Sheet.Cells[3, 14] = "log(T)";
                    Sheet.Cells[3, 15] = "oppervlak";
                    Sheet.Cells[3, 19] = "log(T)";
                    Sheet.Cells[4, 6] = "bebouwd";
                    Sheet.Cells[4, 7] = "onbebouwd";
                    Sheet.Cells[4, 8] = "jjjjmmdd hh:mm";
                    Sheet.Cells[4, 9] = "hh:mm";
                    Sheet.Cells[4, 14] = "max";
                    Sheet.Cells[4, 15] = "kort";
                    Sheet.Cells[4, 16] = "midden";
                    Sheet.Cells[4, 17] = "lang";
                    Sheet.Cells[4, 19] = "kort";
                    Sheet.Cells[4, 20] = "midden";
                    Sheet.Cells[4, 21] = "lang";
                    // n is the number of seven-column histogram header blocks: three on sheets
                    // with whole-municipality events, otherwise one.
                    int n = 1;
                    if (ExportParameters[1].Equals((int)Render.RenderAnalyse.AlleRasters) ||
                       (ExportParameters[1].Equals((int)Render.RenderAnalyse.GemeentenKernen) && i.Equals(1)))
                    {
                        n = 3;
                    }
                    for (int j = 0; j < n; j++)
                    {
                        foreach (var histogram in ViewModel.RadarInstellingen.Histogrammen)
                        {
                            if (j.Equals(0))
                            {
                                // Recurrence headers are written once, from column 23 on, above
                                // the T1/TV1 to T7/TV7 ratios of each row; the j * 7 term is
                                // always 0 here.
                                Sheet.Cells[4, 23 + ViewModel.RadarInstellingen.Histogrammen.IndexOf(histogram) + (j * 7)] = histogram.Code;
                            }
                            // Block j starts at column 30 + 7j, so block 0 covers 30 to 36 (BG),
                            // block 1 covers 37 to 43 (NG) and block 2 covers 44 to 50 (OG);
                            // IndexOf gives the column offset, so a block holds at most seven
                            // histograms before it runs into the next block.
                            Sheet.Cells[3, 30 + ViewModel.RadarInstellingen.Histogrammen.IndexOf(histogram) + (j * 7)] = histogram.Code;
                            Sheet.Cells[4, 30 + ViewModel.RadarInstellingen.Histogrammen.IndexOf(histogram) + (j * 7)] = ">" + histogram.Drempel.ToString() + "mm";
                        }
                    }
                }
                // Only municipalities with Exporteren set are processed; each one is loaded first
                // when Geladen is false, before its events and RadarVakken are read.
                foreach (var gemeente in ViewModel.Gemeenten)
                {
                    if (gemeente.Exporteren)
                    {
                        if (!gemeente.Geladen)
                        {
                            HistogramGemeenteLaden(gemeente);
                        }
                        // gelezen counts the filtered events seen for this municipality and drives
                        // progress, while geexporteerd numbers the whole-municipality events.
                        int gelezen = 0;
                        int geexporteerd = 0;
                        // An event passes when it belongs to this municipality and either both
                        // built-up and non-built-up are selected, or it has classes of the selected
                        // kind (BG or OG), as the overview table decides it. Events are ordered by
                        // start date, then Index, so rows come out chronologically with a stable
                        // order for equal start times.
                        foreach (HistogramGemeenteGebeurtenis gebeurtenis in ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht.Where(item => ((item.GemeenteCBS.Equals(gemeente.CBS) && (ViewModel.RadarInstellingen.Bebouwd && ViewModel.RadarInstellingen.Onbebouwd || (ViewModel.RadarInstellingen.Bebouwd && (item.BG7 > 0 || item.BG6 > 0 || item.BG5 > 0 || item.BG4 > 0 || item.BG3 > 0 || item.BG2 > 0 || item.BG1 > 0)) ||
                        (ViewModel.RadarInstellingen.Onbebouwd && (item.OG7 > 0 || item.OG6 > 0 || item.OG5 > 0 || item.OG4 > 0 || item.OG3 > 0 || item.OG2 > 0 || item.OG1 > 0))))))
                            .OrderBy(item => item.DatumBegin)
                            .ThenBy(item => item.Index))
                        {
                            // sheetNo is 0 unless the GemeentenKernen export has an event with a
                            // core; in the single-sheet modes every event goes to the one added
                            // sheet.
                            int sheetNo = 0;
                            if (ExportParameters[1].Equals((int)Render.RenderAnalyse.GemeentenKernen))
                            {
                                if (!string.IsNullOrWhiteSpace(gebeurtenis.Kern))
                                {
                                    sheetNo = 1;
                                }
                            }
                            // Worked example: GemeentenKernen leaves two sheets after the delete,
                            // so an event with a core gives sheetNo 1 and index 2 - 2 + 1 + 1 = 2,
                            // the kernen sheet.
                            Sheet = Werkboek.Worksheets[Werkboek.Worksheets.Count - aantalWerkbladen + sheetNo + 1];
                            VoortgangsDialoog.SetMessage($"Bezig met het exporteren naar Excel.{Environment.NewLine}{Environment.NewLine}Huidige gemeente: {gemeente.Omschrijving}");
                            // Progress is the share of this municipality's filtered events seen so
                            // far, counted again for every event; with four events it reports 0,
                            // 0.25, 0.5 and 0.75, then starts again at 0 for the next
                            // municipality.
                            VoortgangsDialoog.SetProgress(gelezen / (double)ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht.Where(
                            item => ((item.GemeenteCBS.Equals(gemeente.CBS) && (ViewModel.RadarInstellingen.Bebouwd && ViewModel.RadarInstellingen.Onbebouwd || (ViewModel.RadarInstellingen.Bebouwd && (item.BG7 > 0 || item.BG6 > 0 || item.BG5 > 0 || item.BG4 > 0 || item.BG3 > 0 || item.BG2 > 0 || item.BG1 > 0)) ||
                        (ViewModel.RadarInstellingen.Onbebouwd && (item.OG7 > 0 || item.OG6 > 0 || item.OG5 > 0 || item.OG4 > 0 || item.OG3 > 0 || item.OG2 > 0 || item.OG1 > 0)))))).Count());
                            // Because only events without a core are counted, an event with a core
                            // repeats the number of the latest whole-municipality event of that
                            // municipality in the # column, or gets 0 if there was none yet.
                            if (string.IsNullOrWhiteSpace(gebeurtenis.Kern))
                            {
                                geexporteerd++;
                            }
                            // By operator precedence, this writes events without a core for
                            // AlleRasters, every event for GemeentenKernen and events with a core
                            // for Kernen; other events are counted but not written.
                            if ((ExportParameters[1].Equals((int)Render.RenderAnalyse.AlleRasters) && string.IsNullOrWhiteSpace(gebeurtenis.Kern)) ||
                                        (ExportParameters[1].Equals((int)Render.RenderAnalyse.GemeentenKernen) || ExportParameters[1].Equals((int)Render.RenderAnalyse.Kernen) && !string.IsNullOrWhiteSpace(gebeurtenis.Kern)))
                            {
                                int oppervlak = 0;
                                Sheet.Cells[rij[sheetNo], 1] = geexporteerd;
                                // The leading apostrophe makes Excel store the value as text, so
                                // names, codes and the date string are not read as numbers or
                                // dates.
                                Sheet.Cells[rij[sheetNo], 2] = "'" + gebeurtenis.Gemeente;
                                Sheet.Cells[rij[sheetNo], 3] = "GM" + gebeurtenis.GemeenteCBS;
                                Sheet.Cells[rij[sheetNo], 4] = "'" + gebeurtenis.Kern;
                                if (string.IsNullOrWhiteSpace(gebeurtenis.Kern))
                                {
                                    // For a whole-municipality event the area is the count of
                                    // radar cells without a core, and column 7 gets the count of
                                    // non-built-up cells; for a core it is the count of cells in
                                    // that core.
                                    oppervlak = gemeente.RadarVakken.Where(item => string.IsNullOrWhiteSpace(item.Kern)).Count();
                                    Sheet.Cells[rij[sheetNo], 7] = gemeente.RadarVakken.Where(item => !item.Bebouwd).Count();
                                }
                                else
                                {
                                    Sheet.Cells[rij[sheetNo], 5] = "GM" + gebeurtenis.KernCBS;
                                    oppervlak = gemeente.RadarVakken.Where(item => item.Kern.Equals(gebeurtenis.Kern)).Count();
                                }
                                Sheet.Cells[rij[sheetNo], 6] = oppervlak;
                                // Date and duration come from the precipitation fields, not from
                                // the DatumBegin used above to order the events.
                                Sheet.Cells[rij[sheetNo], 8] = "'" + gebeurtenis.DatumBeginNeerslag.ToString("yyyyMMdd HH:mm");
                                Sheet.Cells[rij[sheetNo], 9] = "'" + gebeurtenis.DuurStringNeerslag;
                                // Optional values leave their cell empty when null, so a blank
                                // cell stays distinct from a zero.
                                if (gebeurtenis.Twitter.HasValue)
                                {
                                    Sheet.Cells[rij[sheetNo], 10] = gebeurtenis.Twitter.Value;
                                }
                                if (gebeurtenis.MaxHerhalingstijd.HasValue)
                                {
                                    Sheet.Cells[rij[sheetNo], 14] = gebeurtenis.MaxHerhalingstijdSub;
                                }
                                if (gebeurtenis.OppervlakKort.HasValue)
                                {
                                    // F with the invariant culture gives two decimals and a period
                                    // separator, for example 3.5 is written as the string "3.50".
                                    Sheet.Cells[rij[sheetNo], 15] = gebeurtenis.OppervlakKort.Value.ToString("F", CultureInfo.InvariantCulture);
                                }
                                if (gebeurtenis.OppervlakMidden.HasValue)
                                {
                                    Sheet.Cells[rij[sheetNo], 16] = gebeurtenis.OppervlakMidden.Value.ToString("F", CultureInfo.InvariantCulture);
                                }
                                if (gebeurtenis.OppervlakLang.HasValue)
                                {
                                    Sheet.Cells[rij[sheetNo], 17] = gebeurtenis.OppervlakLang.Value.ToString("F", CultureInfo.InvariantCulture);
                                }
                                if (gebeurtenis.HerhalingstijdKort.HasValue)
                                {
                                    Sheet.Cells[rij[sheetNo], 19] = gebeurtenis.HerhalingstijdKort.Value.ToString("F", CultureInfo.InvariantCulture);
                                }
                                if (gebeurtenis.HerhalingstijdMidden.HasValue)
                                {
                                    Sheet.Cells[rij[sheetNo], 20] = gebeurtenis.HerhalingstijdMidden.Value.ToString("F", CultureInfo.InvariantCulture);
                                }
                                if (gebeurtenis.HerhalingstijdLang.HasValue)
                                {
                                    Sheet.Cells[rij[sheetNo], 21] = gebeurtenis.HerhalingstijdLang.Value.ToString("F", CultureInfo.InvariantCulture);
                                }
                                // Each ratio TN/TVN is written only when TN is positive, filling
                                // columns 23 to 29 under the histogram codes; when TN is zero or
                                // less, the cell stays empty.
                                if (gebeurtenis.T1 > 0)
                                {
                                    Sheet.Cells[rij[sheetNo], 23] = (gebeurtenis.T1 / gebeurtenis.TV1).ToString("F", CultureInfo.InvariantCulture);
                                }
                                if (gebeurtenis.T2 > 0)
                                {
                                    Sheet.Cells[rij[sheetNo], 24] = (gebeurtenis.T2 / gebeurtenis.TV2).ToString("F", CultureInfo.InvariantCulture);
                                }
                                if (gebeurtenis.T3 > 0)
                                {
                                    Sheet.Cells[rij[sheetNo], 25] = (gebeurtenis.T3 / gebeurtenis.TV3).ToString("F", CultureInfo.InvariantCulture);
                                }
                                if (gebeurtenis.T4 > 0)
                                {
                                    Sheet.Cells[rij[sheetNo], 26] = (gebeurtenis.T4 / gebeurtenis.TV4).ToString("F", CultureInfo.InvariantCulture);
                                }
                                if (gebeurtenis.T5 > 0)
                                {
                                    Sheet.Cells[rij[sheetNo], 27] = (gebeurtenis.T5 / gebeurtenis.TV5).ToString("F", CultureInfo.InvariantCulture);
                                }
                                if (gebeurtenis.T6 > 0)
                                {
                                    Sheet.Cells[rij[sheetNo], 28] = (gebeurtenis.T6 / gebeurtenis.TV6).ToString("F", CultureInfo.InvariantCulture);
                                }
                                if (gebeurtenis.T7 > 0)
                                {
                                    Sheet.Cells[rij[sheetNo], 29] = (gebeurtenis.T7 / gebeurtenis.TV7).ToString("F", CultureInfo.InvariantCulture);
                                }
                                // Built-up class values always go to columns 30 to 36, while the
                                // NG and OG values follow only on sheets that have those header
                                // blocks.
                                Sheet.Cells[rij[sheetNo], 30] = gebeurtenis.BG1;
                                Sheet.Cells[rij[sheetNo], 31] = gebeurtenis.BG2;
                                Sheet.Cells[rij[sheetNo], 32] = gebeurtenis.BG3;
                                Sheet.Cells[rij[sheetNo], 33] = gebeurtenis.BG4;
                                Sheet.Cells[rij[sheetNo], 34] = gebeurtenis.BG5;
                                Sheet.Cells[rij[sheetNo], 35] = gebeurtenis.BG6;
                                Sheet.Cells[rij[sheetNo], 36] = gebeurtenis.BG7;
                                if (ExportParameters[1].Equals((int)Render.RenderAnalyse.AlleRasters) ||
                                (ExportParameters[1].Equals((int)Render.RenderAnalyse.GemeentenKernen) && sheetNo.Equals(0)))
                                {
                                    Sheet.Cells[rij[sheetNo], 37] = gebeurtenis.NG1;
                                    Sheet.Cells[rij[sheetNo], 38] = gebeurtenis.NG2;
                                    Sheet.Cells[rij[sheetNo], 39] = gebeurtenis.NG3;
                                    Sheet.Cells[rij[sheetNo], 40] = gebeurtenis.NG4;
                                    Sheet.Cells[rij[sheetNo], 41] = gebeurtenis.NG5;
                                    Sheet.Cells[rij[sheetNo], 42] = gebeurtenis.NG6;
                                    Sheet.Cells[rij[sheetNo], 43] = gebeurtenis.NG7;
                                    Sheet.Cells[rij[sheetNo], 44] = gebeurtenis.OG1;
                                    Sheet.Cells[rij[sheetNo], 45] = gebeurtenis.OG2;
                                    Sheet.Cells[rij[sheetNo], 46] = gebeurtenis.OG3;
                                    Sheet.Cells[rij[sheetNo], 47] = gebeurtenis.OG4;
                                    Sheet.Cells[rij[sheetNo], 48] = gebeurtenis.OG5;
                                    Sheet.Cells[rij[sheetNo], 49] = gebeurtenis.OG6;
                                    Sheet.Cells[rij[sheetNo], 50] = gebeurtenis.OG7;
                                }
                                // Only written events move their sheet's row forward, so skipped
                                // events leave no gaps.
                                rij[sheetNo]++;
                            }
                            // gelezen counts every filtered event, written or not, so it stays in
                            // step with the count used for progress.
                            gelezen++;
                        }
                        // For a municipality that is not active, RadarTellingenLegen is called
                        // once its events are done; active municipalities keep what was loaded.
                        if (!gemeente.Actief)
                        {
                            RadarTellingenLegen(gemeente);
                        }
                    }
                }
            }
            else
            {
                // Exports outside Analyse mode name the file after the selected histogram's code,
                // replacing the name chosen above.
                fileName = Path.Combine(directory, $"export_{ViewModel.RadarInstellingen.HistogramSelectie.Code}_" + DateTime.Now.ToString("yyyyMMddHHmm") + ".xlsx");
                // The summary sheet name records which cell types are selected: both flags give
                // gemeenten_bebouwd_onbebouwd, and neither gives plain gemeenten.
                string werkbladNaam = "gemeenten";
                if (ViewModel.RadarInstellingen.Bebouwd)
                {
                    werkbladNaam = werkbladNaam + "_bebouwd";
                }
                if (ViewModel.RadarInstellingen.Onbebouwd)
                {
                    werkbladNaam = werkbladNaam + "_onbebouwd";
                }
                Werkboek.Worksheets.Add(After: Werkboek.Sheets[Werkboek.Sheets.Count]).Name = werkbladNaam;
                Werkboek.Worksheets.Add(After: Werkboek.Sheets[Werkboek.Sheets.Count]).Name = ViewModel.RadarInstellingen.HistogramSelectie.Code;
                Werkboek.Worksheets[1].Delete();
                // After the first sheet is deleted, both sheets are looked up by name rather than
                // by position.
                Sheet = Werkboek.Worksheets[ViewModel.RadarInstellingen.HistogramSelectie.Code];
                Excel.Worksheet gemeentenSheet = Werkboek.Worksheets[werkbladNaam];
                // i is the next row on the event sheet, where rows 1 and 2 are headers, and j is
                // the next row on the summary sheet, where row 1 is the header.
                int i = 3;
                int j = 2;
                Sheet.Cells[1, 1] = "#";
                Sheet.Cells[1, 2] = "gemeente";
                Sheet.Cells[1, 3] = "datum";
                Sheet.Cells[1, 4] = "neerslag";
                Sheet.Cells[1, 5] = "RID";
                Sheet.Cells[1, 6] = "kern";
                Sheet.Cells[1, 7] = "type";
                Sheet.Cells[2, 3] = "jjjjmmdd hh:mm";
                Sheet.Cells[2, 4] = "mm";
                gemeentenSheet.Cells[1, 1] = "CBS";
                gemeentenSheet.Cells[1, 2] = "max";
                // There are twelve threshold columns, 3 to 14, labelled from >10 mm up to >120 mm
                // in steps of 10.
                for (int n = 0; n < 12; n++)
                {
                    gemeentenSheet.Cells[1, 3 + n] = ">" + 10 * (n + 1) + " mm";
                }
                int teller = 0;
                foreach (var gemeente in ViewModel.Gemeenten.Where(item => item.Exporteren))
                {
                    if (!gemeente.Geladen)
                    {
                        HistogramGemeenteLaden(gemeente);
                    }
                    int nummer = 1;
                    // nummer restarts at 1 per municipality so "#" numbers events within the
                    // municipality, while teller counts on over all municipalities and only drives
                    // progress.
                    int[] overMaxArray = new int[12];
                    // maxNeerslag starts at 0, so a municipality without matching events still
                    // gets a summary row, with 0 as its maximum and all counts at zero.
                    double maxNeerslag = 0;
                    // Every event of the municipality is listed on the event sheet whatever its
                    // cell type; the type check below affects only the summary.
                    foreach (HistogramGebeurtenis gebeurtenis in ViewModel.RadarInstellingen.HistogramSelectie.HistogramOverzicht.Where(item => item.Vak.GemeenteCBS.Equals(gemeente.CBS)))
                    {
                        VoortgangsDialoog.SetMessage($"Bezig met het exporteren naar Excel.{Environment.NewLine}{Environment.NewLine}Huidige gemeente: {gemeente.Omschrijving}");
                        // Progress is teller over the whole overview list, across all
                        // municipalities, including those not marked for export.
                        VoortgangsDialoog.SetProgress((double)teller / ViewModel.RadarInstellingen.HistogramSelectie.HistogramOverzicht.Count);
                        Sheet.Cells[i, 1] = nummer;
                        Sheet.Cells[i, 2] = "'" + gebeurtenis.Vak.Gemeente;
                        Sheet.Cells[i, 3] = "'" + gebeurtenis.Datum.ToString("yyyyMMdd HH:mm");
                        Sheet.Cells[i, 4] = gebeurtenis.Neerslag;
                        Sheet.Cells[i, 5] = gebeurtenis.Vak.XY;
                        Sheet.Cells[i, 6] = "'" + gebeurtenis.Vak.Kern;
                        Sheet.Cells[i, 7] = gebeurtenis.Vak.BebouwdString;
                        // An event counts towards the summary only when its cell's built-up state
                        // is among the selected types.
                        if ((gebeurtenis.Vak.Bebouwd && ViewModel.RadarInstellingen.Bebouwd) ||
                           (!gebeurtenis.Vak.Bebouwd && ViewModel.RadarInstellingen.Onbebouwd))
                        {
                            if (gebeurtenis.Neerslag > maxNeerslag)
                            {
                                maxNeerslag = gebeurtenis.Neerslag;
                            }
                            // Thresholds are strict and cumulative: 35 mm raises the counts for
                            // >10, >20 and >30 mm, while exactly 30 mm raises only >10 and >20.
                            for (int n = 0; n < overMaxArray.Length; n++)
                            {
                                if (gebeurtenis.Neerslag > 10 * (n + 1))
                                {
                                    overMaxArray[n]++;
                                }
                            }
                        }
                        i++;
                        teller++;
                        nummer++;
                    }
                    if (!gemeente.Actief)
                    {
                        RadarTellingenLegen(gemeente);
                    }
                    gemeentenSheet.Cells[j, 1] = "GM" + gemeente.CBS;
                    gemeentenSheet.Cells[j, 2] = maxNeerslag;
                    for (int n = 0; n < overMaxArray.Length; n++)
                    {
                        gemeentenSheet.Cells[j, 3 + n] = overMaxArray[n];
                    }
                    j++;
                };
                // Dropping this reference lets its COM wrapper be collected by the GC calls at the
                // end.
                gemeentenSheet = null;
            }
            Sheet = null;
            try
            {
                // A failed save is passed on to HistogramExportCompleet, which closes the workbook,
                // quits Excel and reports the failure.
                Werkboek.SaveAs(fileName);
                // The workbook is closed and released only after a successful save.
                Werkboek.Close();
                Marshal.ReleaseComObject(Werkboek);
                Werkboek = null;
            }
            catch (Exception)
            {
                throw;
            }
            try
            {
                // A failure while quitting or releasing Excel is ignored, so the collection below
                // still runs.
                ExcelApplicatie.Quit();
                Marshal.ReleaseComObject(ExcelApplicatie);
                ExcelApplicatie = null;
            }
            catch (Exception)
            {
            }
            // Two rounds of collect and wait finalize the remaining COM wrappers, such as sheet
            // and cell objects that were never released explicitly, which lets the hidden Excel
            // process exit.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
        #endregion
    }
}
