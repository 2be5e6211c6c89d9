/*
 * Handles the main window's menu, settings and export actions. Menu handlers switch tabs by
 * setting Menu.SelectedItem, and MenuChanged both keeps the user on the terms page until they are
 * accepted and opens the Netatmo flyout when that tab is chosen without complete credentials.
 * Folder, Netatmo and map opacity choices are written to Properties.Settings and saved at once,
 * and mostly mirrored into ViewModel.Instellingen. NetatmoChanged sets NetatmoOpen, which
 * MenuChanged reads to decide whether to prompt. The histogram export collects options from a
 * modal dialog and hands them to a BackgroundWorker.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;
using DataGrid = System.Windows.Controls.DataGrid;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;

namespace ValneMex
{
    /// <summary>
    /// Hoofdvenster van ValneMex.
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        private void OpenArchief(object sender, RoutedEventArgs e)
        {
            Menu.SelectedItem = Archief;
        }

        private void OpenLegenda(object sender, RoutedEventArgs e)
        {
            Menu.SelectedItem = Legenda;
        }

        private void OpenInfo(object sender, RoutedEventArgs e)
        {
            Menu.SelectedItem = Info;
        }

        private void GemeenteOpenen(object sender, RoutedEventArgs e)
        {
            // The as cast gives null when nothing is selected or the row is not a Gemeente. The
            // new window shares this window's DataContext, so it sees the same view model.
            new GemeenteKaart(GemeentenTabel.SelectedItem as Gemeente) { DataContext = DataContext }.Show();
        }

        /// <summary>
        /// Kiest de directory van online projecten.
        /// </summary>
        private void SelecteerProjectenDirectory(object sender, RoutedEventArgs e)
        {
            var MapDialoog = new System.Windows.Forms.FolderBrowserDialog();
            // Any result other than OK leaves settings and the view model unchanged.
            if(MapDialoog.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
            {
                Properties.Settings.Default.ProjectenDirectory = MapDialoog.SelectedPath;
                Properties.Settings.Default.Save();
                // Saving covers later runs, while the view model copy updates the current session.
                ViewModel.Instellingen.ProjectenDirectory = MapDialoog.SelectedPath;
                // When Open is set, OpenValnemex is called again with Online after the new path
                // has been stored.
                if(Open)
                {
                    OpenValnemex(Online);
                }
            }
        }
        /// <summary>
        /// Kiest de directory van lokale projectbestanden.
        /// </summary>
        private async void SelecteerLokaleDirectory(object sender, RoutedEventArgs e)
        {
            // The handler does not await. The continuation runs once the confirmation dialog
            // closes.
            ShowMessage("LOKALE DATA DIRECTORY", "LET OP: Als u een lokale data directory selecteert wordt er geen online data meer gebruikt." + Environment.NewLine + Environment.NewLine + "Wilt u doorgaan?", MessageDialogStyle.AffirmativeAndNegative).ContinueWith(Parameter =>
            {
                // Only an affirmative answer goes on to the folder picker. A negative answer does
                // nothing.
                if(Parameter.Result.Equals(MessageDialogResult.Affirmative))
                {
                    // The continuation may run off the UI thread, so the folder dialog and the
                    // settings writes are marshalled through the Dispatcher.
                    Dispatcher.Invoke(() =>
                    {
                        var MapDialoog = new System.Windows.Forms.FolderBrowserDialog();
                        if(MapDialoog.ShowDialog().Equals(System.Windows.Forms.DialogResult.OK))
                        {
                            Properties.Settings.Default.LokaleDirectory = MapDialoog.SelectedPath;
                            Properties.Settings.Default.Save();
                            ViewModel.Instellingen.LokaleDirectory = MapDialoog.SelectedPath;
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Verandert het scherm en roept de Netatmo kiezer op.
        /// </summary>
        private void MenuChanged(object sender, SelectionChangedEventArgs e)
        {
            // Before the terms are accepted every other page leads back to the terms page.
            if (e.Source == Menu && !VoorwaardenGeaccepteerd && Menu.SelectedItem != Voorwaarden)
            {
                // Setting SelectedItem raises SelectionChanged again. On that pass Voorwaarden is
                // selected, so the guard is skipped. The return keeps the Netatmo check from
                // running for the rejected tab.
                Menu.SelectedItem = Voorwaarden;
                return;
            }
            // SelectionChanged is a routed event that also bubbles up from nested selectors such
            // as the data grid, so the source must be the Menu tab control itself. The prompt
            // appears only while NetatmoOpen is false.
            if (e.Source.GetType().Equals(typeof(MetroAnimatedSingleRowTabControl)) && e.Source.Equals(Menu) && Menu.SelectedItem != null && Menu.SelectedItem.Equals(Netatmo) && ViewModel.Instellingen.NetatmoOpen == false)
            {
                ToggleFlyout(0);
                ShowMessage("NETATMO ACCOUNT", "Vul uw Netatmo accountgegevens in." + Environment.NewLine + Environment.NewLine + "Bezoek de website om informatie te vinden over Netatmo tokens.", MessageDialogStyle.Affirmative).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Wisselt de ingevulde autorisatiecode in voor Netatmo tokens.
        /// </summary>
        private void NetatmoAutoriseren(object sender, RoutedEventArgs e)
        {
            // The code is passed exactly as typed, with no trimming or empty check.
            NetatmoAuthenticatie(NetatmoAutorisatieCode.Text);
        }

        /// <summary>
        /// Opslaat netatmo toegangsgegevens.
        /// </summary>
        private void NetatmoChanged(object sender, EventArgs e)
        {
            // All five values are copied and saved on every change, even when only one field was
            // edited.
            Properties.Settings.Default.NetatmoID = ViewModel.Instellingen.NetatmoID;
            Properties.Settings.Default.NetatmoSecret = ViewModel.Instellingen.NetatmoSecret;
            Properties.Settings.Default.NetatmoToken = ViewModel.Instellingen.NetatmoToken;
            Properties.Settings.Default.NetatmoRefresh = ViewModel.Instellingen.NetatmoRefresh;
            Properties.Settings.Default.NetatmoStations = ViewModel.Instellingen.NetatmoStations;
            Properties.Settings.Default.Save();

            // The auth object is created only once, when none exists and both token strings are
            // filled. For example, if the token is entered first, nothing is created until the
            // refresh token is also filled in.
            if (ViewModel.NetatmoAuth == null && !string.IsNullOrWhiteSpace(ViewModel.Instellingen.NetatmoToken) && !string.IsNullOrWhiteSpace(ViewModel.Instellingen.NetatmoRefresh))
            {
                // A fixed expires_in value and the current time are recorded. The same pair is
                // persisted below, so the saved settings match the new object.
                ViewModel.NetatmoAuth = new NetatmoAuth() { access_token = ViewModel.Instellingen.NetatmoToken, refresh_token = ViewModel.Instellingen.NetatmoRefresh, expires_in = "10800", Datum = System.DateTime.Now };
                Properties.Settings.Default.NetatmoExpires = "10800";
                Properties.Settings.Default.NetatmoDatum = System.DateTime.Now;
                Properties.Settings.Default.Save();
            }

            if (!string.IsNullOrWhiteSpace(ViewModel.Instellingen.NetatmoID) && !string.IsNullOrWhiteSpace(ViewModel.Instellingen.NetatmoSecret) && !string.IsNullOrWhiteSpace(ViewModel.Instellingen.NetatmoToken) && !string.IsNullOrWhiteSpace(ViewModel.Instellingen.NetatmoRefresh))
            {
                // NetatmoOpen becomes true only when all four credential fields are non-blank.
                // Clearing any one of them sets it back to false, and MenuChanged will prompt
                // again.
                ViewModel.Instellingen.NetatmoOpen = true;
            }
            else
            {
                ViewModel.Instellingen.NetatmoOpen = false;
            }
        }

        /// <summary>
        /// Werkt de doorzichtigheid van de kaart bij.
        /// </summary>
        private void DoorzichtigheidSliderUpdaten(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The setting is saved on every value change while the slider is dragged.
            Properties.Settings.Default.KaartDoorzichtigheid = e.NewValue;
            Properties.Settings.Default.Save();
        }

        private async void HistogramExporteren(object sender, RoutedEventArgs e)
        {
            // Earlier export marks are cleared so that only this session's choices are exported.
            foreach(var Gemeente in ViewModel.Gemeenten.Where(Parameter => Parameter.Exporteren))
            {
                Gemeente.Exporteren = false;
            }
            if(ViewModel.Gemeenten.Where(Parameter => Parameter.Actief).FirstOrDefault() != null)
            {
                // The first active municipality, if there is one, is pre-marked as the dialog's
                // default selection.
                ViewModel.Gemeenten.Where(Parameter => Parameter.Actief).FirstOrDefault().Exporteren = true;
            }
            var GemeentenSelecteren = new GemeentenSelecteren() { DataContext = DataContext, Owner = this };
            // ShowDialog returns a nullable bool. Export starts only when the dialog result is
            // true.
            if(GemeentenSelecteren.ShowDialog().Value)
            {
                // The progress dialog is kept in a field rather than a local variable.
                VoortgangsDialoog = await ShowProgressMessage("RADAR EXPORTEREN", "Bezig met het exporteren naar Excel.");
                var Twitter = 0;
                if(GemeentenSelecteren.Twitter)
                {
                    // The Twitter choice is turned into 0 or 1 so that all three options fit in
                    // one int array.
                    Twitter = 1;
                }
                var Achtergrond = new BackgroundWorker() { WorkerReportsProgress = true };
                Achtergrond.DoWork += HistogramExport;
                Achtergrond.RunWorkerCompleted += HistogramExportCompleet;
                // The array reaches HistogramExport as the DoWork argument. Its order is
                // ExportType, ExportIndeling, Twitter.
                Achtergrond.RunWorkerAsync(new int[] { GemeentenSelecteren.ExportType, GemeentenSelecteren.ExportIndeling, Twitter });
            }
        }
    }
}
