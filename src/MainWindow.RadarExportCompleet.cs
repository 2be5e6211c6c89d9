/*
 * Handles the end of a background radar export to Excel, plus two small window event handlers.
 * When the export worker finishes, the progress dialog is closed first. On failure, the shared
 * workbook, sheet and Excel application fields are torn down before the error is shown. On
 * success, the project's export folder is opened instead. Clicked hyperlinks are opened outside
 * the window.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using DotSpatial.Projections;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using RestSharp;
using System.ComponentModel;
using Microsoft.Maps.MapControl.WPF;
using System.Threading.Tasks;
using System.Diagnostics;
using Color = System.Drawing.Color;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using Task = System.Threading.Tasks.Task;
using Excel = Microsoft.Office.Interop.Excel;
using System.Diagnostics.Eventing.Reader;
using System.Security.Policy;

namespace ValneMex
{
    public partial class MainWindow
    {
        private async void RadarExportCompleet(object sender, RunWorkerCompletedEventArgs e)
        {
            await VoortgangsDialoog.CloseAsync();

            // On failure each COM object is closed in its own swallowed try block, so a failing
            // Close still lets Quit run and the fields still get nulled.
            if (e.Error != null)
            {
                Sheet = null;

                try
                {
                    Werkboek.Close(null, null, null);
                    Marshal.ReleaseComObject(Werkboek);
                    Werkboek = null;
                }
                catch (Exception) { }

                try
                {
                    ExcelApplicatie.Quit();
                    Marshal.ReleaseComObject(ExcelApplicatie);
                    ExcelApplicatie = null;
                }
                catch (Exception) { }

                // Two collect-and-finalize passes are the usual way to make leftover COM wrappers
                // release Excel so its process is not held open.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();

                await ShowMessage("RADAR EXPORTEREN", "Er is een fout opgetreden bij het exporteren.");
            }
            else
            {
                await ShowMessage("RADAR EXPORTEREN", "Radar data geëxporteerd naar Excel.");
                // The folder path goes through the shell, so Explorer opens the "export" subfolder
                // of the projects directory.
                Process.Start(new ProcessStartInfo(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "export")) { UseShellExecute = true });
            }
        }

        // Voert de argumenten uit als die er zijn
        private void ArgumentTest(object sender, RoutedEventArgs e)
        {
            // Wanneer er een tab open is, het Radartab is en het een command line argument is die er aankomt
            if (Menu.SelectedItem != null && Menu.SelectedItem.Equals(Radarmetingen) && ArgumentStart) { RadarZoeken(sender, e); }
        }

        private void HyperlinkOpenen(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the shell hand the URL to the default browser.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            // Marking it handled stops WPF from navigating the hyperlink itself.
            e.Handled = true;
        }
    }
}
