/*
 * Manages the three radar legend sets (precipitation "neerslag", frequency "frequentie", coverage
 * "bedekking"): renaming and deleting legends, tracking unsaved edits, writing legends to text
 * files, and remembering the selected legend in user settings. It also starts the Excel export.
 * Each legend file sits in a "legendas/<type>" folder under the application folder when the
 * legend's Default flag is set, and under the projects directory otherwise. The three
 * *LegendaGewijzigd flags are the shared state: edit handlers and renames set them, save paths
 * read them, and selection or deletion clears them.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WinForms = System.Windows.Forms;

namespace ValneMex
{
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Renames the currently selected legend of the type whose button raised the event. The
        /// name is checked against that type's collection, then the legend's file is moved and the
        /// in-memory name is changed.
        /// </summary>
        private async void LegendaWijzigen(object sender, RoutedEventArgs e)
        {
            ObservableCollection<Legenda> Legendas = null;
            string OudeLegendaNaam = string.Empty;
            string NieuweLegendaNaam = string.Empty;
            // The sender picks both the collection to check for duplicates and the name offered as
            // the default text in the dialog.
            if (sender.Equals(NeerslagLegendaWijzigen))
            {
                Legendas = ViewModel.NeerslagLegendas;
                OudeLegendaNaam = ViewModel.RadarInstellingen.NeerslagLegenda.Naam;
            }
            else if (sender.Equals(FrequentieLegendaWijzigen))
            {
                Legendas = ViewModel.FrequentieLegendas;
                OudeLegendaNaam = ViewModel.RadarInstellingen.FrequentieLegenda.Naam;
            }
            else if (sender.Equals(BedekkingLegendaWijzigen))
            {
                Legendas = ViewModel.BedekkingLegendas;
                OudeLegendaNaam = ViewModel.RadarInstellingen.BedekkingLegenda.Naam;
            }

            // Awaiting the ContinueWith task, not only the dialog, makes sure NieuweLegendaNaam
            // has been assigned before the check below reads it.
            await DialogManager.ShowInputAsync(this, "WIJZIG LEGENDA", "Geef een nieuwe legendacode op.", new MetroDialogSettings { DefaultText = OudeLegendaNaam }).ContinueWith(Input =>
            {

                // A null result means the dialog was cancelled, and nothing changes.
                if (Input.Result != null)
                {
                    // The duplicate test ignores case. For example, with "Regen" in the list,
                    // typing "REGEN" counts as taken.
                    if (Legendas.Where(Parameter => Parameter.Naam.Equals(Input.Result, StringComparison.InvariantCultureIgnoreCase)).Count().Equals(0))
                    {
                        NieuweLegendaNaam = Input.Result;
                    }
                    else if (!Input.Result.Equals(OudeLegendaNaam))
                    {
                        // The continuation is not bound to the UI thread, so the message is
                        // marshalled through the Dispatcher.
                        Dispatcher.Invoke(() => ShowMessage("WIJZIG LEGENDA", $"\"{Input.Result}\" bestaat al."));
                    }
                }
            });

            // Input that is empty or only whitespace was stored above but is dropped here, so no
            // file is moved.
            if (!string.IsNullOrWhiteSpace(NieuweLegendaNaam))
            {
                if (sender.Equals(NeerslagLegendaWijzigen))
                {
                    string LegendaMap = Path.Combine(ViewModel.RadarInstellingen.NeerslagLegenda.Default ? AppDomain.CurrentDomain.BaseDirectory : ViewModel.Instellingen.ProjectenDirectory, "legendas", "neerslag");
                    // The legend's file goes with the new name, so no file under the old name is
                    // left to load it a second time.
                    if (File.Exists(Path.Combine(LegendaMap, $"{OudeLegendaNaam}.txt"))) File.Move(Path.Combine(LegendaMap, $"{OudeLegendaNaam}.txt"), Path.Combine(LegendaMap, $"{NieuweLegendaNaam}.txt"), true);
                    // Setting the flag makes the next save path write the legend under its new
                    // name.
                    ViewModel.RadarInstellingen.NeerslagLegenda.Naam = NieuweLegendaNaam;
                    NeerslagLegendaGewijzigd = true;
                }
                else if (sender.Equals(FrequentieLegendaWijzigen))
                {
                    string LegendaMap = Path.Combine(ViewModel.RadarInstellingen.FrequentieLegenda.Default ? AppDomain.CurrentDomain.BaseDirectory : ViewModel.Instellingen.ProjectenDirectory, "legendas", "frequentie");
                    if (File.Exists(Path.Combine(LegendaMap, $"{OudeLegendaNaam}.txt"))) File.Move(Path.Combine(LegendaMap, $"{OudeLegendaNaam}.txt"), Path.Combine(LegendaMap, $"{NieuweLegendaNaam}.txt"), true);
                    ViewModel.RadarInstellingen.FrequentieLegenda.Naam = NieuweLegendaNaam;
                    FrequentieLegendaGewijzigd = true;
                }
                else if (sender.Equals(BedekkingLegendaWijzigen))
                {
                    string LegendaMap = Path.Combine(ViewModel.RadarInstellingen.BedekkingLegenda.Default ? AppDomain.CurrentDomain.BaseDirectory : ViewModel.Instellingen.ProjectenDirectory, "legendas", "bedekking");
                    if (File.Exists(Path.Combine(LegendaMap, $"{OudeLegendaNaam}.txt"))) File.Move(Path.Combine(LegendaMap, $"{OudeLegendaNaam}.txt"), Path.Combine(LegendaMap, $"{NieuweLegendaNaam}.txt"), true);
                    ViewModel.RadarInstellingen.BedekkingLegenda.Naam = NieuweLegendaNaam;
                    BedekkingLegendaGewijzigd = true;
                }
            }
        }

        /// <summary>
        /// Deletes the selected legend of the type whose button was pressed, then selects the last
        /// remaining legend of that type.
        /// </summary>
        private void LegendaVerwijderen(object sender, RoutedEventArgs e)
        {
            if (sender.Equals(NeerslagLegendaVerwijderen))
            {
                string BestandLocatie = Path.Combine(ViewModel.RadarInstellingen.NeerslagLegenda.Default ? AppDomain.CurrentDomain.BaseDirectory : ViewModel.Instellingen.ProjectenDirectory, "legendas", "neerslag", $"{ViewModel.RadarInstellingen.NeerslagLegenda.Naam}.txt");

                // The file is deleted where the legend was loaded from: the application folder for
                // a default legend, the projects directory for the user's own. A missing file is
                // not an error, and the legend is still removed from the list.
                if (File.Exists(BestandLocatie))
                {
                    File.Delete(BestandLocatie);
                }

                // Removal works by reference to the selected legend object, not by name.
                ViewModel.NeerslagLegendas.Remove(ViewModel.RadarInstellingen.NeerslagLegenda);

                // The flag is cleared before the selection moves, so the removed legend's unsaved
                // edits don't cause a later save of the newly selected legend.
                NeerslagLegendaGewijzigd = false;
                // If the list is now empty, LastOrDefault leaves the selection null.
                ViewModel.RadarInstellingen.NeerslagLegenda = ViewModel.NeerslagLegendas.LastOrDefault();
            }
            else if (sender.Equals(FrequentieLegendaVerwijderen))
            {
                string BestandLocatie = Path.Combine(ViewModel.RadarInstellingen.FrequentieLegenda.Default ? AppDomain.CurrentDomain.BaseDirectory : ViewModel.Instellingen.ProjectenDirectory, "legendas", "frequentie", $"{ViewModel.RadarInstellingen.FrequentieLegenda.Naam}.txt");

                if (File.Exists(BestandLocatie))
                {
                    File.Delete(BestandLocatie);
                }

                ViewModel.FrequentieLegendas.Remove(ViewModel.RadarInstellingen.FrequentieLegenda);

                FrequentieLegendaGewijzigd = false;
                ViewModel.RadarInstellingen.FrequentieLegenda = ViewModel.FrequentieLegendas.LastOrDefault();
            }
            else if (sender.Equals(BedekkingLegendaVerwijderen))
            {
                string BestandLocatie = Path.Combine(ViewModel.RadarInstellingen.BedekkingLegenda.Default ? AppDomain.CurrentDomain.BaseDirectory : ViewModel.Instellingen.ProjectenDirectory, "legendas", "bedekking", $"{ViewModel.RadarInstellingen.BedekkingLegenda.Naam}.txt");

                if (File.Exists(BestandLocatie))
                {
                    File.Delete(BestandLocatie);
                }

                ViewModel.BedekkingLegendas.Remove(ViewModel.RadarInstellingen.BedekkingLegenda);

                BedekkingLegendaGewijzigd = false;
                ViewModel.RadarInstellingen.BedekkingLegenda = ViewModel.BedekkingLegendas.LastOrDefault();
            }
        }

        /// <summary>
        /// Events raised while LoadedOverride is false leave the flag untouched, so only changes
        /// made after that point count as edits.
        /// </summary>
        private void NeerslagLegendaAanpassen(object sender, EventArgs e)
        {
            if (LoadedOverride)
            {
                NeerslagLegendaGewijzigd = true;
            }
        }

        private void FrequentieLegendaAanpassen(object sender, EventArgs e)
        {
            if (LoadedOverride)
            {
                FrequentieLegendaGewijzigd = true;
            }
        }

        private void BedekkingLegendaAanpassen(object sender, EventArgs e)
        {
            if (LoadedOverride)
            {
                BedekkingLegendaGewijzigd = true;
            }
        }

        /// <summary>
        /// Saves the current precipitation legend if it has unsaved edits, then stores the selected
        /// legend's position in the user settings. The frequency and coverage handlers below follow
        /// the same steps.
        /// </summary>
        private void NeerslagLegendaSelecteren(object sender, SelectionChangedEventArgs e)
        {
            if (NeerslagLegendaGewijzigd)
            {
                string LegendaMap = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "legendas", "neerslag");
                if (ViewModel.RadarInstellingen.NeerslagLegenda.Default)
                {
                    LegendaMap = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "legendas", "neerslag");
                }

                LegendaOpslaan(LegendaMap, ViewModel.RadarInstellingen.NeerslagLegenda);
            }

            NeerslagLegendaGewijzigd = false;
            // IndexOf returns -1 when the selection is null or not in the list, and that -1 is
            // what gets stored.
            Properties.Settings.Default.NeerslagLegenda = ViewModel.NeerslagLegendas.IndexOf(ViewModel.RadarInstellingen.NeerslagLegenda);
            Properties.Settings.Default.Save();
        }

        private void FrequentieLegendaSelecteren(object sender, SelectionChangedEventArgs e)
        {
            if (FrequentieLegendaGewijzigd)
            {
                string LegendaMap = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "legendas", "frequentie");
                if (ViewModel.RadarInstellingen.FrequentieLegenda.Default)
                {
                    LegendaMap = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "legendas", "frequentie");
                }

                LegendaOpslaan(LegendaMap, ViewModel.RadarInstellingen.FrequentieLegenda);
            }

            FrequentieLegendaGewijzigd = false;
            Properties.Settings.Default.FrequentieLegenda = ViewModel.FrequentieLegendas.IndexOf(ViewModel.RadarInstellingen.FrequentieLegenda);
            Properties.Settings.Default.Save();
        }

        private void BedekkingLegendaSelecteren(object sender, SelectionChangedEventArgs e)
        {
            if (BedekkingLegendaGewijzigd)
            {
                string LegendaMap = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "legendas", "bedekking");
                if (ViewModel.RadarInstellingen.BedekkingLegenda.Default)
                {
                    LegendaMap = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "legendas", "bedekking");
                }

                LegendaOpslaan(LegendaMap, ViewModel.RadarInstellingen.BedekkingLegenda);
            }

            BedekkingLegendaGewijzigd = false;
            Properties.Settings.Default.BedekkingLegenda = ViewModel.BedekkingLegendas.IndexOf(ViewModel.RadarInstellingen.BedekkingLegenda);
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Writes each legend type whose flag is set and notifies RadarInstellingen of that
        /// property. The flags stay set here; they are cleared in the selection and deletion
        /// handlers.
        /// </summary>
        private void LegendasWijzigen(object sender, EventArgs e)
        {
            if (NeerslagLegendaGewijzigd)
            {
                string LegendaMap = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "legendas", "neerslag");
                if (ViewModel.RadarInstellingen.NeerslagLegenda.Default)
                {
                    LegendaMap = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "legendas", "neerslag");
                }

                LegendaOpslaan(LegendaMap, ViewModel.RadarInstellingen.NeerslagLegenda);
                // The string must match the property name that RadarInstellingen uses for its
                // change notification.
                ViewModel.RadarInstellingen.Update("NeerslagLegenda");
            }

            if (FrequentieLegendaGewijzigd)
            {
                string LegendaMap = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "legendas", "frequentie");
                if (ViewModel.RadarInstellingen.FrequentieLegenda.Default)
                {
                    LegendaMap = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "legendas", "frequentie");
                }

                LegendaOpslaan(LegendaMap, ViewModel.RadarInstellingen.FrequentieLegenda);
                ViewModel.RadarInstellingen.Update("FrequentieLegenda");
            }

            if (BedekkingLegendaGewijzigd)
            {
                string LegendaMap = Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "legendas", "bedekking");
                if (ViewModel.RadarInstellingen.BedekkingLegenda.Default)
                {
                    LegendaMap = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "legendas", "bedekking");
                }

                LegendaOpslaan(LegendaMap, ViewModel.RadarInstellingen.BedekkingLegenda);
                ViewModel.RadarInstellingen.Update("BedekkingLegenda");
            }
        }

        /// <summary>
        /// Writes one legend as a text file named after the legend, replacing any existing file
        /// with that name. A null legend writes nothing.
        /// </summary>
        private void LegendaOpslaan(string Pad, Legenda Legenda)
        {
            if (Legenda != null)
            {
                // Creates the legendas/<type> folder on first save and does nothing if it already
                // exists.
                Directory.CreateDirectory(Pad);
                using (var LegendaWriter = new StreamWriter(Path.Combine(Pad, $"{Legenda.Naam}.txt")))
                {
                    // Opacity is written with the invariant culture, so 0.8 is always written as
                    // "0.8", never "0,8".
                    LegendaWriter.WriteLine(Legenda.Opacity.ToString(CultureInfo.InvariantCulture));
                    foreach (var Kleur in Legenda.Kleuren)
                    {
                        // Each colour stop becomes one "threshold;colour" line, in the order of
                        // the Kleuren collection.
                        LegendaWriter.WriteLine($"{Kleur.Grenswaarde};{Kleur.Kleur}");
                    }
                }
            }
        }

        /// <summary>
        /// Opens the export options window and, if it is confirmed, runs the Excel export off the
        /// UI thread behind a progress dialog.
        /// </summary>
        private async void RadarExporteren(object sender, RoutedEventArgs e)
        {
            RadarExporteren RadarExporterenWindow = new RadarExporteren()
            {
                DataContext = DataContext,
                Owner = this
            };

            // ShowDialog blocks until the window closes and is true only when the user confirmed.
            if (RadarExporterenWindow.ShowDialog().Value)
            {
                // The progress dialog is kept in VoortgangsDialoog so that other code can reach it
                // after the worker finishes.
                VoortgangsDialoog = await ShowProgressMessage("RADAR EXPORTEREN", "Bezig met het exporteren naar Excel.");
                var ExportWorker = new System.ComponentModel.BackgroundWorker()
                {
                    WorkerReportsProgress = false
                };
                ExportWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(RadarExport);
                ExportWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(RadarExportCompleet);

                // The options window is passed as the worker's argument, so RadarExport reads the
                // chosen settings from it. RadarExportCompleet runs after RadarExport returns.
                ExportWorker.RunWorkerAsync(RadarExporterenWindow);
            }
        }
    }
}
