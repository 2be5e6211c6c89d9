/*
 * Exports radar precipitation for a grid of radar cells to an Excel workbook through Office
 * interop, running as a BackgroundWorker DoWork handler whose argument is a RadarExporteren
 * carrying an export type and a metadata flag. It first builds a list of grid positions. It can
 * then write a "samenvatting" sheet with one row per cell: location data looked up in
 * ViewModel.Gemeenten, sums, maxima per duration and return periods from
 * Formules.HerhalingstijdBerekenen. Unless the type is 2, it also writes one sheet per cell
 * holding the 5-minute series and the longer-duration series. Excel state is held in the fields
 * ExcelApplicatie, Werkboek and Sheet, which this method sets and then clears after saving and
 * quitting, while progress goes to VoortgangsDialoog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using DotSpatial.Projections;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Maps.MapControl.WPF;
using RestSharp;
using tot = Itenso.TimePeriod;
using Microsoft.Win32;
using Excel = Microsoft.Office.Interop.Excel;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using System.Windows.Forms;
using System.Windows.Shapes;
using NGif;

namespace ValneMex
{
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Type 1 writes the summary and a sheet per grid cell, type 2 only the summary, and any
        /// other type one sheet for the selected cell; an exception from SaveAs leaves DoWork and
        /// ends the worker with an error.
        /// </summary>
        private void RadarExport(object sender, DoWorkEventArgs e)
        {
            // Resetten
            List<int[]> RadarVakken = new List<int[]>();

            RadarExporteren Argument = (RadarExporteren)e.Argument;
            int Type = Argument.Type;
            bool Meta = Argument.Meta;

            // Bepaal instellingen
            int.TryParse(ViewModel.RadarInstellingen.Raster, out int Raster);
            // As with Raster above, text that fails to parse leaves 0; with Raster 0 the grid
            // loops add nothing, so types 1 and 2 write a summary with only its header row.
            int.TryParse(ViewModel.RadarInstellingen.VakX, out int VakX);
            int.TryParse(ViewModel.RadarInstellingen.VakY, out int VakY);
            // Every export type writes into this "export" folder under ProjectenDirectory,
            // creating it on first use.
            string ExportenDirectoryNaam = System.IO.Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "export");
            string ProjectDirectoryNaam = ExportenDirectoryNaam;
            string ProjectBestandsnaam, ProjectPad;

            if (!Directory.Exists(ExportenDirectoryNaam))
            {
                Directory.CreateDirectory(ExportenDirectoryNaam);
            }

            // The name starts with the local time to the minute, then the dataset code and the
            // centre cell, e.g. "<yyyyMMddHHmm>_<code>_<VakX>_<VakY>".
            ProjectBestandsnaam = $"{DateTime.Now.ToString("yyyyMMddHHmm")}_{ViewModel.Instellingen.Dataset.Code}";
            ProjectBestandsnaam = $"{ProjectBestandsnaam}_{VakX}_{VakY}";

            // X is the outer loop, so the list order matches the index X * Raster + Y used below;
            // with Raster 3 the nine positions run (0,0), (0,1) … (2,2) and list position i is
            // settings cell i.
            if (Type.Equals(1) || Type.Equals(2))
            {
                ProjectBestandsnaam = $"{ProjectBestandsnaam}_{Raster}";

                for (int X = 0; X < Raster; X++)
                {
                    for (int Y = 0; Y < Raster; Y++)
                    {
                        RadarVakken.Add(new[] { X, Y });
                    }
                }
            }
            else
            {
                // The selected position is still offset and indexed with Raster below, so
                // SelectieX and SelectieY are grid positions that must lie inside the current
                // grid.
                RadarVakken.Add(new[] { ViewModel.RadarInstellingen.SelectieX, ViewModel.RadarInstellingen.SelectieY });
            }

            // Excel runs hidden with alerts off, so the sheet deletion and SaveAs further down do
            // not wait on dialogs no one can see.
            ExcelApplicatie = new Excel.Application
            {
                Visible = false,
                DisplayAlerts = false
            };

            // The date range follows a space, giving e.g.
            // "<timestamp>_<code>_<VakX>_<VakY>_<Raster> <begin>-<end>.xlsx" for the grid types.
            ProjectBestandsnaam = $"{ProjectBestandsnaam} {ViewModel.RadarInstellingen.DatumBegin:yyyyMMdd}-{ViewModel.RadarInstellingen.DatumEind:yyyyMMdd}";

            ProjectBestandsnaam += $".xlsx";
            ProjectPad = System.IO.Path.Combine(ExportenDirectoryNaam, ProjectBestandsnaam);

            // The new workbook starts with a default first sheet; every sheet below is added after
            // the last one, and that first sheet is deleted before saving.
            Werkboek = ExcelApplicatie.Workbooks.Add();

            if (Type.Equals(1) || Type.Equals(2))
            {
                // Because the sheet is added after the last one, Worksheets[Sheets.Count] right
                // afterwards is the new sheet.
                Werkboek.Worksheets.Add(After: Werkboek.Sheets[Werkboek.Sheets.Count]).Name = "samenvatting";
                Sheet = (Excel.Worksheet)Werkboek.Worksheets[Werkboek.Sheets.Count];

                int Rij = 1;

                // Column 9 holds the sum, columns 11 to 21 the maxima per duration, and columns 23
                // to 33 the values computed for the same durations under the return-period heading
                // in 22.
                Sheet.Cells[Rij, 1] = "id";
                Sheet.Cells[Rij, 2] = "sheet";
                Sheet.Cells[Rij, 3] = "breedtegraad";
                Sheet.Cells[Rij, 4] = "lengtegraad";
                Sheet.Cells[Rij, 5] = "cbs";
                Sheet.Cells[Rij, 6] = "gemeente";
                Sheet.Cells[Rij, 7] = "kern";
                Sheet.Cells[Rij, 8] = "bebouwd";
                Sheet.Cells[Rij, 9] = "som (mm)";
                Sheet.Cells[Rij, 10] = "max (mm)";
                Sheet.Cells[Rij, 11] = "5 minuten";
                Sheet.Cells[Rij, 12] = "10 minuten";
                Sheet.Cells[Rij, 13] = "15 minuten";
                Sheet.Cells[Rij, 14] = "30 minuten";
                Sheet.Cells[Rij, 15] = "60 minuten";
                Sheet.Cells[Rij, 16] = "120 minuten";
                Sheet.Cells[Rij, 17] = "180 minuten";
                Sheet.Cells[Rij, 18] = "360 minuten";
                Sheet.Cells[Rij, 19] = "720 minuten";
                Sheet.Cells[Rij, 20] = "1440 minuten";
                Sheet.Cells[Rij, 21] = "2880 minuten";
                Sheet.Cells[Rij, 22] = "herhalingstijd (jaar)";
                Sheet.Cells[Rij, 23] = "5 minuten";
                Sheet.Cells[Rij, 24] = "10 minuten";
                Sheet.Cells[Rij, 25] = "15 minuten";
                Sheet.Cells[Rij, 26] = "30 minuten";
                Sheet.Cells[Rij, 27] = "60 minuten";
                Sheet.Cells[Rij, 28] = "120 minuten";
                Sheet.Cells[Rij, 29] = "180 minuten";
                Sheet.Cells[Rij, 30] = "360 minuten";
                Sheet.Cells[Rij, 31] = "720 minuten";
                Sheet.Cells[Rij, 32] = "1440 minuten";
                Sheet.Cells[Rij, 33] = "2880 minuten";

                Rij++;

                for (int Index = 0; Index < RadarVakken.Count; Index++)
                {
                    // The grid is centred on VakX/VakY by subtracting (Raster - 1) / 2 in integer
                    // division: with Raster 3 and VakX 100, X 0..2 gives 99..101; with Raster 4
                    // the offset is still 1, so X 0..3 gives 99..102.
                    int SelectieVakX = VakX + (RadarVakken[Index][0] - ((Raster - 1) / 2));
                    int SelectieVakY = VakY + (RadarVakken[Index][1] - ((Raster - 1) / 2));
                    // Position in the settings list, e.g. X 2, Y 1 with Raster 3 gives 2 * 3 + 1 =
                    // 7.
                    int Vak = RadarVakken[Index][0] * Raster + RadarVakken[Index][1];

                    // The id joins both numbers without a separator, while the sheet column uses
                    // the "X_Y" form that names the cell's own sheet.
                    Sheet.Cells[Rij, 1] = $"{SelectieVakX.ToString()}{SelectieVakY.ToString()}";
                    Sheet.Cells[Rij, 2] = $"{SelectieVakX.ToString()}_{SelectieVakY.ToString()}";

                    // Scans every municipality for a radar cell whose X and Y equal these
                    // coordinates as doubles; when none matches, columns 3 to 8 stay empty.
                    Gemeente Gemeente = ViewModel.Gemeenten.Where(Parameter => Parameter.RadarVakken.Where(SubParameter => SubParameter.X.Equals((double)SelectieVakX) && SubParameter.Y.Equals((double)SelectieVakY)).Count() > 0).FirstOrDefault();

                    if (Gemeente != null)
                    {
                        RadarVak RadarVak = Gemeente.RadarVakken.Where(Parameter => Parameter.X.Equals((double)SelectieVakX) && Parameter.Y.Equals((double)SelectieVakY)).FirstOrDefault();

                        if(RadarVak != null)
                        {
                            Sheet.Cells[Rij, 3] = RadarVak.Breedtegraad;
                            Sheet.Cells[Rij, 4] = RadarVak.Lengtegraad;
                            Sheet.Cells[Rij, 5] = RadarVak.GemeenteCBS;
                            Sheet.Cells[Rij, 6] = RadarVak.Gemeente;
                            Sheet.Cells[Rij, 7] = RadarVak.Kern;
                            Sheet.Cells[Rij, 8] = RadarVak.BebouwdString;
                        }
                    }

                    // Dividing by 10000 gives the mm named in the header; Max and Sum need
                    // non-empty series, as Max throws on an empty sequence of doubles.
                    Sheet.Cells[Rij, 9] = ViewModel.RadarInstellingen.RadarVakken[Vak].Neerslagen.Sum() / 10000;

                    Sheet.Cells[Rij, 11] = ViewModel.RadarInstellingen.RadarVakken[Vak].Neerslagen.Max() / 10000;
                    Sheet.Cells[Rij, 12] = ViewModel.RadarInstellingen.RadarVakken[Vak].N10.Max() / 10000;
                    Sheet.Cells[Rij, 13] = ViewModel.RadarInstellingen.RadarVakken[Vak].N15.Max() / 10000;
                    Sheet.Cells[Rij, 14] = ViewModel.RadarInstellingen.RadarVakken[Vak].N30.Max() / 10000;
                    Sheet.Cells[Rij, 15] = ViewModel.RadarInstellingen.RadarVakken[Vak].N60.Max() / 10000;
                    Sheet.Cells[Rij, 16] = ViewModel.RadarInstellingen.RadarVakken[Vak].N120.Max() / 10000;
                    Sheet.Cells[Rij, 17] = ViewModel.RadarInstellingen.RadarVakken[Vak].N180.Max() / 10000;
                    Sheet.Cells[Rij, 18] = ViewModel.RadarInstellingen.RadarVakken[Vak].N360.Max() / 10000;
                    Sheet.Cells[Rij, 19] = ViewModel.RadarInstellingen.RadarVakken[Vak].N720.Max() / 10000;
                    Sheet.Cells[Rij, 20] = ViewModel.RadarInstellingen.RadarVakken[Vak].N1440.Max() / 10000;
                    Sheet.Cells[Rij, 21] = ViewModel.RadarInstellingen.RadarVakken[Vak].N2880.Max() / 10000;

                    // Each call gets the maximum in mm and the duration in minutes of its column,
                    // so column 24 is fed the 10-minute maximum with 10.
                    Sheet.Cells[Rij, 23] = Formules.HerhalingstijdBerekenen(ViewModel.RadarInstellingen.RadarVakken[Vak].Neerslagen.Max() / 10000, 5);
                    Sheet.Cells[Rij, 24] = Formules.HerhalingstijdBerekenen(ViewModel.RadarInstellingen.RadarVakken[Vak].N10.Max() / 10000, 10);
                    Sheet.Cells[Rij, 25] = Formules.HerhalingstijdBerekenen(ViewModel.RadarInstellingen.RadarVakken[Vak].N15.Max() / 10000, 15);
                    Sheet.Cells[Rij, 26] = Formules.HerhalingstijdBerekenen(ViewModel.RadarInstellingen.RadarVakken[Vak].N30.Max() / 10000, 30);
                    Sheet.Cells[Rij, 27] = Formules.HerhalingstijdBerekenen(ViewModel.RadarInstellingen.RadarVakken[Vak].N60.Max() / 10000, 60);
                    Sheet.Cells[Rij, 28] = Formules.HerhalingstijdBerekenen(ViewModel.RadarInstellingen.RadarVakken[Vak].N120.Max() / 10000, 120);
                    Sheet.Cells[Rij, 29] = Formules.HerhalingstijdBerekenen(ViewModel.RadarInstellingen.RadarVakken[Vak].N180.Max() / 10000, 180);
                    Sheet.Cells[Rij, 30] = Formules.HerhalingstijdBerekenen(ViewModel.RadarInstellingen.RadarVakken[Vak].N360.Max() / 10000, 360);
                    Sheet.Cells[Rij, 31] = Formules.HerhalingstijdBerekenen(ViewModel.RadarInstellingen.RadarVakken[Vak].N720.Max() / 10000, 720);
                    Sheet.Cells[Rij, 32] = Formules.HerhalingstijdBerekenen(ViewModel.RadarInstellingen.RadarVakken[Vak].N1440.Max() / 10000, 1440);
                    Sheet.Cells[Rij, 33] = Formules.HerhalingstijdBerekenen(ViewModel.RadarInstellingen.RadarVakken[Vak].N2880.Max() / 10000, 2880);

                    Rij++;
                }
            }

            // Per-cell sheets are written for type 1 and for the single-cell export, but not for
            // the summary-only type 2.
            if (!Type.Equals(2))
            {
                for (int Index = 0; Index < RadarVakken.Count; Index++)
                {
                    // Same centring as in the summary loop, recomputed because the two loops are
                    // separate.
                    int SelectieVakX = VakX + (RadarVakken[Index][0] - (Raster - 1) / 2);
                    int SelectieVakY = VakY + (RadarVakken[Index][1] - (Raster - 1) / 2);

                    // The counter shows Index + 1 so the first cell reads as 1 of the total.
                    VoortgangsDialoog.SetMessage($"Bezig met het exporteren naar Excel.{Environment.NewLine}{Environment.NewLine}Huidige vak: {SelectieVakX}{SelectieVakY} ({Index + 1}/{RadarVakken.Count})");

                    // Excel requires unique sheet names; grid positions all have different
                    // coordinates, so names like "99_101" do not repeat, and none equals
                    // "samenvatting".
                    Werkboek.Worksheets.Add(After: Werkboek.Sheets[Werkboek.Sheets.Count]).Name = $"{SelectieVakX.ToString()}_{SelectieVakY.ToString()}";
                    Sheet = (Excel.Worksheet)Werkboek.Worksheets[Werkboek.Sheets.Count];

                    int Vak = RadarVakken[Index][0] * Raster + RadarVakken[Index][1];
                    // Aantal serves only as the denominator of the progress fraction below.
                    int Aantal = ViewModel.RadarInstellingen.RadarVakken[Vak].Neerslagen.Count;

                    int Rij = 1;

                    // With metadata the sheet gets a header row, a value row, a blank row and a
                    // sum/max row, pushing the series header from row 1 to row 5.
                    if (Meta)
                    {
                        Sheet.Cells[Rij, 1] = "dataset";
                        Sheet.Cells[Rij, 2] = "rij";
                        Sheet.Cells[Rij, 3] = "kolom";
                        Sheet.Cells[Rij, 4] = "breedtegraad";
                        Sheet.Cells[Rij, 5] = "lengtegraad";
                        Sheet.Cells[Rij, 6] = "cbs";
                        Sheet.Cells[Rij, 7] = "gemeente";
                        Sheet.Cells[Rij, 8] = "kern";
                        Sheet.Cells[Rij, 9] = "bebouwd";

                        Rij++;

                        Sheet.Cells[Rij, 1] = ViewModel.Instellingen.Dataset.Code;
                        Sheet.Cells[Rij, 2] = SelectieVakX;
                        Sheet.Cells[Rij, 3] = SelectieVakY;

                        Gemeente Gemeente = ViewModel.Gemeenten.Where(Parameter => Parameter.RadarVakken.Where(SubParameter => SubParameter.X.Equals((double)SelectieVakX) && SubParameter.Y.Equals((double)SelectieVakY)).Count() > 0).FirstOrDefault();

                        if (Gemeente != null)
                        {
                            RadarVak RadarVak = Gemeente.RadarVakken.Where(Parameter => Parameter.X.Equals((double)SelectieVakX) && Parameter.Y.Equals((double)SelectieVakY)).FirstOrDefault();

                            if (RadarVak != null)
                            {
                                Sheet.Cells[Rij, 4] = RadarVak.Breedtegraad;
                                Sheet.Cells[Rij, 5] = RadarVak.Lengtegraad;
                                Sheet.Cells[Rij, 6] = RadarVak.GemeenteCBS;
                                Sheet.Cells[Rij, 7] = RadarVak.Gemeente;
                                Sheet.Cells[Rij, 8] = RadarVak.Kern;
                                Sheet.Cells[Rij, 9] = RadarVak.BebouwdString;
                            }
                        }

                        // This step leaves the value row; the next one leaves row 3 blank.
                        Rij++;

                        Rij++;
                        Sheet.Cells[Rij, 1] = "som/max (mm)";

                        // The sum goes in column 2, and the maxima for 10 to 2880 minutes fill
                        // columns 3 to 12, matching the columns of the series header written next.
                        Sheet.Cells[Rij, 2] = ViewModel.RadarInstellingen.RadarVakken[Vak].Neerslagen.Sum() / 10000;
                        Sheet.Cells[Rij, 3] = ViewModel.RadarInstellingen.RadarVakken[Vak].N10.Max() / 10000;
                        Sheet.Cells[Rij, 4] = ViewModel.RadarInstellingen.RadarVakken[Vak].N15.Max() / 10000;
                        Sheet.Cells[Rij, 5] = ViewModel.RadarInstellingen.RadarVakken[Vak].N30.Max() / 10000;
                        Sheet.Cells[Rij, 6] = ViewModel.RadarInstellingen.RadarVakken[Vak].N60.Max() / 10000;
                        Sheet.Cells[Rij, 7] = ViewModel.RadarInstellingen.RadarVakken[Vak].N120.Max() / 10000;
                        Sheet.Cells[Rij, 8] = ViewModel.RadarInstellingen.RadarVakken[Vak].N180.Max() / 10000;
                        Sheet.Cells[Rij, 9] = ViewModel.RadarInstellingen.RadarVakken[Vak].N360.Max() / 10000;
                        Sheet.Cells[Rij, 10] = ViewModel.RadarInstellingen.RadarVakken[Vak].N720.Max() / 10000;
                        Sheet.Cells[Rij, 11] = ViewModel.RadarInstellingen.RadarVakken[Vak].N1440.Max() / 10000;
                        Sheet.Cells[Rij, 12] = ViewModel.RadarInstellingen.RadarVakken[Vak].N2880.Max() / 10000;

                        Rij++;
                    }

                    // The series header and the unit row come next, so data starts at row 3, or at
                    // row 7 with metadata.
                    Sheet.Cells[Rij, 1] = "datum";
                    Sheet.Cells[Rij, 2] = "5 minuten";
                    Sheet.Cells[Rij, 3] = "10 minuten";
                    Sheet.Cells[Rij, 4] = "15 minuten";
                    Sheet.Cells[Rij, 5] = "30 minuten";
                    Sheet.Cells[Rij, 6] = "60 minuten";
                    Sheet.Cells[Rij, 7] = "120 minuten";
                    Sheet.Cells[Rij, 8] = "180 minuten";
                    Sheet.Cells[Rij, 9] = "360 minuten";
                    Sheet.Cells[Rij, 10] = "720 minuten";
                    Sheet.Cells[Rij, 11] = "1440 minuten";
                    Sheet.Cells[Rij, 12] = "2880 minuten";

                    Rij++;

                    Sheet.Cells[Rij, 1] = "UTC";
                    Sheet.Cells[Rij, 2] = "mm";
                    Sheet.Cells[Rij, 3] = "mm";
                    Sheet.Cells[Rij, 4] = "mm";
                    Sheet.Cells[Rij, 5] = "mm";
                    Sheet.Cells[Rij, 6] = "mm";
                    Sheet.Cells[Rij, 7] = "mm";
                    Sheet.Cells[Rij, 8] = "mm";
                    Sheet.Cells[Rij, 9] = "mm";
                    Sheet.Cells[Rij, 10] = "mm";
                    Sheet.Cells[Rij, 11] = "mm";
                    Sheet.Cells[Rij, 12] = "mm";

                    Rij++;

                    int Teller = 0;

                    // One row per 5-minute value; the N10 … N2880 lists are read at the same
                    // Teller, so each must have at least as many entries as Neerslagen or indexing
                    // throws.
                    foreach (double Data in ViewModel.RadarInstellingen.RadarVakken[Vak].Neerslagen)
                    {
                        // Fraction of this cell's rows done, e.g. Teller 144 of Aantal 288 gives
                        // 0.5; an empty series never enters the loop, so no 0 / 0 arises.
                        VoortgangsDialoog.SetProgress((double)Teller / (double)Aantal);

                        // Text format is set before the value so Excel keeps the string instead of
                        // turning it into a date; the time is DatumBegin plus Teller * 5 minutes,
                        // e.g. Teller 3 adds 15 minutes.
                        Sheet.Cells[Rij, 1].NumberFormat = "@";
                        Sheet.Cells[Rij, 1] = $"{ViewModel.RadarInstellingen.DatumBegin.AddMinutes(Teller * 5).ToString("dd-MM-yyyy HH:mm")}";

                        Sheet.Cells[Rij, 2] = Data / 10000;
                        Sheet.Cells[Rij, 3] = ViewModel.RadarInstellingen.RadarVakken[Vak].N10[Teller] / 10000;
                        Sheet.Cells[Rij, 4] = ViewModel.RadarInstellingen.RadarVakken[Vak].N15[Teller] / 10000;
                        Sheet.Cells[Rij, 5] = ViewModel.RadarInstellingen.RadarVakken[Vak].N30[Teller] / 10000;
                        Sheet.Cells[Rij, 6] = ViewModel.RadarInstellingen.RadarVakken[Vak].N60[Teller] / 10000;
                        Sheet.Cells[Rij, 7] = ViewModel.RadarInstellingen.RadarVakken[Vak].N120[Teller] / 10000;
                        Sheet.Cells[Rij, 8] = ViewModel.RadarInstellingen.RadarVakken[Vak].N180[Teller] / 10000;
                        Sheet.Cells[Rij, 9] = ViewModel.RadarInstellingen.RadarVakken[Vak].N360[Teller] / 10000;
                        Sheet.Cells[Rij, 10] = ViewModel.RadarInstellingen.RadarVakken[Vak].N720[Teller] / 10000;
                        Sheet.Cells[Rij, 11] = ViewModel.RadarInstellingen.RadarVakken[Vak].N1440[Teller] / 10000;
                        Sheet.Cells[Rij, 12] = ViewModel.RadarInstellingen.RadarVakken[Vak].N2880[Teller] / 10000;

                        Rij++;
                        Teller++;
                    }

                    // Dropping the sheet reference after each cell; the next iteration assigns the
                    // new sheet.
                    Sheet = null;
                }
            }

            // Index 1 is still the workbook's default first sheet, since every sheet was added
            // after the last one; with alerts off Excel deletes it without asking.
            Werkboek.Worksheets[1].Delete();

            try
            {
                // xlNoChange keeps the access mode and System.Type.Missing lets Excel use its
                // defaults for the other optional arguments.
                Werkboek.SaveAs(ProjectPad, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, Excel.XlSaveAsAccessMode.xlNoChange, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
                Werkboek.Close();

                // Releasing the COM reference and clearing the field lets Excel shut down later
                // and shows other members of the class that no workbook is open.
                Marshal.ReleaseComObject(Werkboek);
                Werkboek = null;
            }
            catch (Exception)
            {
                // RadarExportCompleet closes the workbook, quits Excel and reports the failure.
                throw;
            }

            // Quit runs in its own try after a successful save, so a failure to quit is not
            // reported as a failed export.
            try
            {
                // Quit comes only after the workbook was saved and closed, so no unsaved workbook
                // remains in the Excel process.
                ExcelApplicatie.Quit();

                Marshal.ReleaseComObject(ExcelApplicatie);
                ExcelApplicatie = null;
            }
            catch (Exception)
            {

            }

            // Two collect-and-wait passes: the first gathers unreachable COM wrappers and runs
            // their finalizers, and the second collects what those finalizers freed, so no interop
            // reference keeps Excel alive.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
