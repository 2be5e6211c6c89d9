/*
 * Reads a workbook in a hidden Excel instance and resamples its timed amounts onto 5-minute radar
 * slots. Site name, coordinates and module details come from row 2, and every row whose time and
 * amount both parse becomes a UTC entry in RegenmeterWaardenBron. Each entry then gets an interval
 * ending at the next entry's time, and each radar slot sums the entries' amounts weighted by how
 * much of their interval overlaps it, filling RegenmeterWaarden. Excel COM objects are released at
 * the end.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using DotSpatial.Projections;
using Itenso.TimePeriod;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Maps.MapControl.WPF;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using Newtonsoft.Json;
using ValneMex.Properties;
using RestSharp;
using Debug = System.Diagnostics.Debug;
using File = System.IO.File;
using Pushpin = Microsoft.Maps.MapControl.WPF.Pushpin;
using Range = Microsoft.Office.Interop.Excel.Range;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace ValneMex
{
	/// <summary>
	/// MainWindow.xaml code behind
	/// </summary>
	public partial class MainWindow
	{
	    /// <summary>
	    /// Runs as a BackgroundWorker DoWork handler; e.Argument must hold the workbook path. Cells
	    /// A2, D2 and E2 must be non-empty, because ToString is called on their values directly.
	    /// </summary>
	    private void ImporteerRegenmeter(object sender, DoWorkEventArgs e)
	    {
	        ExcelApplicatie = new Microsoft.Office.Interop.Excel.Application();
	        ExcelApplicatie.Visible = false;
	        ExcelApplicatie.DisplayAlerts = false;
	        Werkboek = ExcelApplicatie.Workbooks.Open(e.Argument.ToString());
	        Sheet = Werkboek.Sheets[1];
	        Range Selectie = Sheet.UsedRange;
	        int i = 0;
	        int AantalRijen = Selectie.Rows.Count;

	        double Lengtegraad, Breedtegraad;
	        // The TryParse results are ignored, so a coordinate that does not parse stays 0.
	        Double.TryParse((Sheet.Cells[2, 2].Value2).ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture,out Lengtegraad);
	        Double.TryParse((Sheet.Cells[2, 3].Value2).ToString(CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out Breedtegraad);

	        this.ViewModel.RadarInstellingen.Locatie = Sheet.Cells[2, 1].Value2.ToString();
	        this.ViewModel.RadarInstellingen.MeterLengtegraad = Lengtegraad;
	        this.ViewModel.RadarInstellingen.MeterBreedtegraad = Breedtegraad;
	        this.ViewModel.RadarInstellingen.ModuleNaam = Sheet.Cells[2, 4].Value2.ToString();
	        this.ViewModel.RadarInstellingen.ModuleType = Sheet.Cells[2, 5].Value2.ToString();

	        foreach (Range Rij in Selectie.Rows)
	        {
                // Multiplying by 1d avoids integer division; for example, row 50 of 200 reports
                // 0.25.
                VoortgangsDialoog.SetProgress((i * 1d) / (AantalRijen * 1d));



                DateTime Datum = new DateTime();
	            double Neerslag = 0;
	            // Sheet times are read as W. Europe local time, including daylight saving. A
	            // summer 12:00 becomes 10:00 UTC and a winter 12:00 becomes 11:00 UTC.
	            TimeZoneInfo RadarTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById("W. Europe Standard Time");
	            string[] Formatters = new[] { "yyyy/MM/dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
	            // Rows whose time or amount is empty or does not parse, such as the header row, are
	            // skipped but still count toward progress.
	            if (DateTime.TryParseExact((string)(Rij).Cells[1, 2].Value2?.ToString(CultureInfo.InvariantCulture), Formatters, null, System.Globalization.DateTimeStyles.None, out Datum) == true
                    && double.TryParse((string)((Rij).Cells[1, 3].Value2)?.ToString(CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out Neerslag) == true)
	            {
	                // The stored amount is the cell value times 10000, so 0.2 becomes 2000.
	                this.ViewModel.RadarInstellingen.RegenmeterWaardenBron.Add(new RegenmeterWaarde()
	                {
                        Datum = TimeZoneInfo.ConvertTimeToUtc(Datum, RadarTimeZoneInfo),
	                    Neerslag = Neerslag*10000
	                });
	            }

	            i = i + 1;
	        }

            // Each entry's interval runs to the next entry's time, which assumes the rows are in
            // ascending time order. The loop stops one short because the last entry has no
            // successor.
            for (int j = 0; j < this.ViewModel.RadarInstellingen.RegenmeterWaardenBron.Count - 1; j++)
	        {
	            this.ViewModel.RadarInstellingen.RegenmeterWaardenBron[j].DatumRange = new TimeRange(this.ViewModel.RadarInstellingen.RegenmeterWaardenBron[j].Datum,
	                this.ViewModel.RadarInstellingen.RegenmeterWaardenBron[j + 1].Datum);
	        };

	        // The last entry gets a fixed 5-minute interval, the same length as a radar slot.
	        RegenmeterWaarde LaatsteWaarde = this.ViewModel.RadarInstellingen.RegenmeterWaardenBron.LastOrDefault();
	        LaatsteWaarde.DatumRange = new TimeRange(this.ViewModel.RadarInstellingen.RegenmeterWaardenBron.LastOrDefault().Datum, this.ViewModel.RadarInstellingen.RegenmeterWaardenBron.LastOrDefault().Datum.AddMinutes(5));

	        // The number of slots equals the Neerslagen count of the first RadarVakken entry that
	        // has a non-null Neerslagen.
	        for (int j = 0; j < this.ViewModel.RadarInstellingen.RadarVakken.Where(Parameter=>Parameter.Neerslagen!=null).FirstOrDefault().Neerslagen.Count; j++)
	        {
	            // Slot j covers DatumBegin plus 5j minutes up to 5(j+1) minutes, so slot 2 covers
	            // minutes 10 to 15.
	            DateTime StartDatum = this.ViewModel.RadarInstellingen.DatumBegin.AddMinutes(j*5);
	            DateTime EindDatum = this.ViewModel.RadarInstellingen.DatumBegin.AddMinutes((j+1) * 5);
	            TimeRange RadarRange = new TimeRange(StartDatum, EindDatum);
	            double RadarNeerslag = 0;
	            // Only entries that pass the filter's overlap test against this slot contribute.
	            foreach (RegenmeterWaarde Waarde in this.ViewModel.RadarInstellingen.RegenmeterWaardenBron.Where(new RadarPeriodeFilter { RadarRange = RadarRange }.OverlaptMetRadar))
	            {
	                // Each entry contributes in proportion to the overlapped share of its own
	                // interval. An amount of 3000 spread over 10 minutes, of which 5 minutes fall
	                // in the slot, adds 1500.
	                RadarNeerslag+=Waarde.Neerslag*Waarde.DatumRange.GetIntersection(RadarRange).Duration.TotalSeconds/Waarde.DatumRange.Duration.TotalSeconds;
                }

	            this.ViewModel.RadarInstellingen.RegenmeterWaarden.Add(new RegenmeterWaarde()
	            {
                    Datum = StartDatum,
	                Neerslag = RadarNeerslag
	            });
	        }


            Sheet = null;
            // Exceptions here are swallowed so that shutting down the Excel application below
            // still runs.
            try
            {
                Werkboek.Close();
                Marshal.ReleaseComObject(Werkboek);
                Werkboek = null;
            }
            catch (Exception)
            {
            }

            try
            {
                ExcelApplicatie.Quit();
                Marshal.ReleaseComObject(ExcelApplicatie);
                ExcelApplicatie = null;

            }
            catch (Exception)
            {
            }

            // Collecting twice, with finalizers in between, lets the remaining COM wrappers
            // release their references so the Excel process can exit.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();


        }
	}
}
