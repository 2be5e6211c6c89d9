/*
 * Draws radar rain events on a map layer, narrows the map tables to what is in view, and loads
 * Netatmo tokens and stations. Radar drawing clears its layer, adds a white background tied to the
 * radar opacity setting, then adds one clickable, coloured ellipse per event. The two token
 * methods exchange a code or a refresh token, and only a reply with both tokens is stored, in the
 * view model and in the application settings. NetatmoLaden refreshes an expired token and then
 * starts a background search, and the search's completion handler closes the progress dialog,
 * draws the stations and shows any text left in NetatmoError.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Maps.MapControl.WPF;
using MahApps.Metro.Controls.Dialogs;
using RestSharp;
using Newtonsoft.Json;
using System.Net.Http;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Globalization;
using System.Windows.Shapes;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Windows.Media.Animation;
using Itenso.TimePeriod;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Runtime.Remoting;
using MahApps.Metro.Controls;

namespace ValneMex
{
    public partial class MainWindow : MetroWindow
    {
        #region Radar
        /// <summary>
        /// Rebuilds the whole radar event layer from ViewModel.RadarGebeurtenissen. The bindings
        /// set only a path, so they resolve against the inherited data context and follow later
        /// changes to RadarInstellingen without a redraw.
        /// </summary>
        private void RadarGebeurtenissenTekenen()
        {
            // Clearing first keeps repeated calls from stacking duplicate shapes.
            RadarGebeurtenissenLaag.Children.Clear();

            Binding achtergrondbinding = new Binding() { Path = new PropertyPath("RadarInstellingen.Opacity"), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };

            Rectangle Achtergrond = new Rectangle
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                Fill = System.Windows.Media.Brushes.White
            };

            Achtergrond.SetBinding(OpacityProperty, achtergrondbinding);
            // The background is added first at z-index 0, and the ellipses also have z-index 0, so
            // ties go by insertion order and every ellipse draws above it.
            Canvas.SetZIndex(Achtergrond, 0);
            RadarGebeurtenissenLaag.Children.Add(Achtergrond);

            foreach (RadarGebeurtenis RadarGebeurtenis in ViewModel.RadarGebeurtenissen)
            {
                // Invoke runs each ellipse's setup synchronously on the UI thread, so the shape is
                // on the layer before the loop moves on.
                Dispatcher.Invoke(new Action(() =>
                {
                    Ellipse Neerslag = new Ellipse
                    {
                        Height = 25,
                        Width = 25
                    };

                    Binding neerslagbinding = new Binding() { Path = new PropertyPath("RadarInstellingen.NeerslagLegenda.Opacity"), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };

                    // The converter receives two values in this order: the legend, bound by path
                    // so a replaced legend recolours the fill, and the event's fixed precipitation
                    // amount, passed as a plain source.
                    MultiBinding BuiBinding = new MultiBinding();
                    BuiBinding.Converter = new BuiKleurConverter();
                    BuiBinding.Mode = BindingMode.OneWay;
                    BuiBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    BuiBinding.Bindings.Add(new Binding() { Path = new PropertyPath("RadarInstellingen.NeerslagLegenda"), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    BuiBinding.Bindings.Add(new Binding() { Source = RadarGebeurtenis.Neerslag });

                    Neerslag.SetBinding(Shape.FillProperty, BuiBinding);
                    Neerslag.SetBinding(OpacityProperty, neerslagbinding);

                    // C# gives each foreach iteration its own loop variable, so each ellipse's
                    // handler selects its own event, not the last one.
                    Neerslag.MouseLeftButtonDown += (sender, e) =>
                    {
                        RadarGebeurtenisSelecteren(RadarGebeurtenis, e);
                    };

                    // Parse vaknaam
                    string VakNaam = RadarGebeurtenis.Vak.Gemeente;
                    // For example, Gemeente "A" with Kern "B" gives "A (B)". An empty or
                    // whitespace Kern leaves just "A".
                    if (!string.IsNullOrWhiteSpace(RadarGebeurtenis.Vak.Kern))
                        VakNaam = VakNaam + " (" + RadarGebeurtenis.Vak.Kern + ")";

                    // Bouw tooltip
                    StackPanel NeerslagToolTip = new StackPanel { Orientation = System.Windows.Controls.Orientation.Vertical };
                    NeerslagToolTip.Children.Add(new TextBlock { Text = RadarGebeurtenis.Vak.XY, FontWeight = FontWeights.SemiBold });
                    NeerslagToolTip.Children.Add(new TextBlock { Text = VakNaam });
                    NeerslagToolTip.Children.Add(new TextBlock());
                    // The custom format has no separators in the date part and a 24-hour time.
                    NeerslagToolTip.Children.Add(new TextBlock { Text = RadarGebeurtenis.DatumBegin.ToString("yyyyMMdd HH:mm"), FontWeight = FontWeights.SemiBold });
                    // "F" with the invariant culture gives two decimals and a dot, so an amount of
                    // 3.5 over a Duur of 2 reads "3.50 mm in 2 uur".
                    NeerslagToolTip.Children.Add(new TextBlock { Text = RadarGebeurtenis.Neerslag.ToString("F", CultureInfo.InvariantCulture) + " mm in " + RadarGebeurtenis.Duur.ToString() + " uur" });

                    Neerslag.ToolTip = NeerslagToolTip;
                    // AddChild with a Location pins the ellipse to that map coordinate, so it
                    // moves with panning and zooming.
                    RadarGebeurtenissenLaag.AddChild(Neerslag, RadarGebeurtenis.Location);
                }));
            }
        }
        /// <summary>
        /// The update is queued at Loaded priority, so it runs after pending layout work and reads
        /// BoundingRectangle after the map has applied the new view.
        /// </summary>
        private void BuienKaartZoom(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                // Each point is wrapped in a one-point LocationRect, so Intersects is true when
                // the point lies inside the visible area. A new collection replaces the table's
                // source on every zoom.
                BuienTabel.ItemsSource = new ObservableCollection<Bui>(ViewModel.Buien.Where(Parameter => BuienKaart.BoundingRectangle.Intersects(new LocationRect(new List<Location>() { Parameter.Location }))));
            }));
        }
        /// <summary>
        /// Same visible-area filter as for the Buien table, but applied at once instead of through
        /// the dispatcher.
        /// </summary>
        private void GebeurtenissenKaartZoom(object sender, EventArgs e)
        {
            GebeurtenissenTabel.ItemsSource = new ObservableCollection<RadarGebeurtenis>(ViewModel.RadarGebeurtenissen.Where(Parameter => RadarGebeurtenissenKaart.BoundingRectangle.Intersects(new LocationRect(new List<Location>() { Parameter.Location }))));
        }
        private void ZoekopdrachtenKaartZoom(object sender, EventArgs e)
        {
            ZoekopdrachtenTabel.ItemsSource = new ObservableCollection<NetatmoZoekopdracht>(ViewModel.NetatmoZoekopdrachten.Where(Parameter => ZoekopdrachtenKaart.BoundingRectangle.Intersects(new LocationRect(new List<Location>() { Parameter.Location }))));
        }
        #endregion

        #region Netatmo
        /// <summary>
        /// Trades an authorization code for access and refresh tokens with a blocking POST. The
        /// body is sent as a form-encoded string built by concatenation.
        /// </summary>
        private void NetatmoAuthenticatie(string Code)
        {
            // Authenticatie
            string NetatmoID = ViewModel.Instellingen.NetatmoID;
            string NetatmoSecret = ViewModel.Instellingen.NetatmoSecret;
            var Client = new RestClient("https://api.netatmo.com/oauth2/token");
            var Request = new RestRequest(Method.POST);
            Request.AddHeader("cache-control", "no-cache");
            Request.AddHeader("content-type", "application/x-www-form-urlencoded");
            Request.AddParameter("application/x-www-form-urlencoded", "grant_type=authorization_code&client_id=" + NetatmoID + "&client_secret=" + NetatmoSecret + "&code=" + Code + "&scope=read_station&redirect_uri=http://neerslag-app.example", ParameterType.RequestBody);
            IRestResponse response = Client.Execute(Request);

            // The response content is deserialized without checking the status code. An error body
            // may still produce a non-null object whose token fields are null, so only a response
            // with both tokens replaces the stored ones.
            NetatmoAuth Nieuw = JsonConvert.DeserializeObject<NetatmoAuth>(response.Content);

            if (Nieuw != null && Nieuw.access_token != null && Nieuw.refresh_token != null)
            {
                // The new object replaces the old one as a whole, so its Datum is unset until the
                // next line stamps it.
                ViewModel.NetatmoAuth = Nieuw;

                // Opslaan
                ViewModel.NetatmoAuth.Datum = DateTime.Now;

                ViewModel.Instellingen.NetatmoToken = ViewModel.NetatmoAuth.access_token;
                ViewModel.Instellingen.NetatmoRefresh = ViewModel.NetatmoAuth.refresh_token;

                // Copying to Properties.Settings and calling Save keeps the tokens and their
                // timing across restarts.
                Properties.Settings.Default.NetatmoDatum = ViewModel.NetatmoAuth.Datum;
                Properties.Settings.Default.NetatmoToken = ViewModel.NetatmoAuth.access_token;
                Properties.Settings.Default.NetatmoExpires = ViewModel.NetatmoAuth.expires_in;
                Properties.Settings.Default.NetatmoRefresh = ViewModel.NetatmoAuth.refresh_token;
                Properties.Settings.Default.Save();
            }
        }
        /// <summary>
        /// Uses the stored refresh token to get a new token pair. ViewModel.NetatmoAuth must not be
        /// null, because its refresh_token is read while the body is built, and NetatmoLaden checks
        /// this before calling.
        /// </summary>
        public void NetatmoVerversen()
        {
            string NetatmoID = ViewModel.Instellingen.NetatmoID;
            string NetatmoSecret = ViewModel.Instellingen.NetatmoSecret;
            var Client = new RestClient("https://api.netatmo.com/oauth2/token");
            var Request = new RestRequest(Method.POST);
            Request.AddHeader("cache-control", "no-cache");
            Request.AddHeader("content-type", "application/x-www-form-urlencoded");
            Request.AddParameter("application/x-www-form-urlencoded", $"grant_type=refresh_token&refresh_token={ViewModel.NetatmoAuth.refresh_token}&client_id={NetatmoID}&client_secret={NetatmoSecret}", ParameterType.RequestBody);
            IRestResponse response = Client.Execute(Request);

            // Only a response with new tokens replaces the auth object that holds the refresh
            // token used in the request above. An error body or no body keeps the current one.
            NetatmoAuth Vernieuwd = JsonConvert.DeserializeObject<NetatmoAuth>(response.Content);

            if (Vernieuwd != null && Vernieuwd.access_token != null && Vernieuwd.refresh_token != null)
            {
                // On success, the stored refresh token is replaced by the one in the reply, so
                // later refreshes use the newest one.
                ViewModel.NetatmoAuth = Vernieuwd;

                // Opslaan
                ViewModel.NetatmoAuth.Datum = DateTime.Now;

                ViewModel.Instellingen.NetatmoToken = ViewModel.NetatmoAuth.access_token;
                ViewModel.Instellingen.NetatmoRefresh = ViewModel.NetatmoAuth.refresh_token;

                Properties.Settings.Default.NetatmoDatum = ViewModel.NetatmoAuth.Datum;
                Properties.Settings.Default.NetatmoToken = ViewModel.NetatmoAuth.access_token;
                Properties.Settings.Default.NetatmoExpires = ViewModel.NetatmoAuth.expires_in;
                Properties.Settings.Default.NetatmoRefresh = ViewModel.NetatmoAuth.refresh_token;
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Loads Netatmo stations when the account is marked open. Otherwise it opens flyout 0 and
        /// asks for account details, and nothing is loaded.
        /// </summary>
        private async void NetatmoLaden(object sender, EventArgs e)
        {
            if (!ViewModel.Instellingen.NetatmoOpen)
            {
                ToggleFlyout(0);

                ShowMessage("NETATMO ACCOUNT", "Vul (opnieuw) uw Netatmo accountgegevens in." + Environment.NewLine + Environment.NewLine + "Bezoek de valnemex website om informatie te vinden over Netatmo tokens.");
            }
            else
            {
                try
                {
                    if (ViewModel.NetatmoAuth != null)
                    {
                        // Aflopen?
                        Double.TryParse(ViewModel.NetatmoAuth.expires_in, NumberStyles.Any, CultureInfo.InvariantCulture, out double Aflopen);

                        // If expires_in does not parse, Aflopen stays 0 and any moment after Datum
                        // triggers a refresh. With expires_in "10800" and Datum at 10:00, the
                        // refresh happens after 13:00.
                        if (DateTime.Now > ViewModel.NetatmoAuth.Datum.AddSeconds(Aflopen))
                            NetatmoVerversen();
                    }
                }
                catch (Exception)
                {
                    // A failed refresh does not stop loading. Loading goes on with the current
                    // auth, and this text is shown later by NetatmoZoekenCompleet.
                    NetatmoError = "Netatmo authenticatie mislukt.";
                }

                // NetatmoAuth is null when no tokens were ever set.
                if (ViewModel.NetatmoAuth != null)
                {
                    // The load counter is raised in memory here. It is written to disk only by a
                    // later Save.
                    Properties.Settings.Default.AantalNetatmo = Properties.Settings.Default.AantalNetatmo + 1;

                    // Earlier results, the NetatmoSlot flag, the table and the layer are reset
                    // before the new search, so stale stations never mix with new ones.
                    ViewModel.NetatmoStations.Clear();
                    ViewModel.RadarInstellingen.NetatmoSlot = false;
                    NetatmoTabel.ItemsSource = null;
                    NetatmoLaag.Children.Clear();

                    // Achtergrond
                    Binding achtergrondbinding = new Binding() { Path = new PropertyPath("RadarInstellingen.Opacity"), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };

                    Rectangle Achtergrond = new Rectangle
                    {
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                        VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                        Fill = System.Windows.Media.Brushes.White
                    };

                    Achtergrond.SetBinding(OpacityProperty, achtergrondbinding);
                    Canvas.SetZIndex(Achtergrond, 0);

                    NetatmoLaag.Children.Add(Achtergrond);
                    // The dialog is kept in a field so the completion handler, which runs later,
                    // can close it.
                    VoortgangsDialoog = await ShowProgressMessage("NETATMO STATIONS ZOEKEN", "Bezig met het zoeken van de Netatmo stations.");

                    // Netatmo voorbereiden
                    BackgroundWorker NetatmoWorker = new BackgroundWorker
                    {
                        WorkerReportsProgress = true
                    };

                    // DoWork runs on a thread-pool thread. Because RunWorkerAsync is called from
                    // the UI thread, RunWorkerCompleted is raised back on it, where the UI can be
                    // touched safely.
                    NetatmoWorker.DoWork += NetatmoZoeken;
                    NetatmoWorker.RunWorkerCompleted += NetatmoZoekenCompleet;
                    NetatmoWorker.RunWorkerAsync();
                }
            }
        }
        /// <summary>
        /// The progress dialog is closed first, so it disappears whether drawing succeeds, fails or
        /// finds nothing.
        /// </summary>
        private async void NetatmoZoekenCompleet(object sender, RunWorkerCompletedEventArgs e)
        {
            await VoortgangsDialoog.CloseAsync();

            try
            {
                // Stations are drawn, and NetatmoSlot set to true, only when the search found at
                // least one station. With none, the flag stays false from the reset in
                // NetatmoLaden.
                if (ViewModel.NetatmoStations.Count > 0)
                {
                    NetatmoStationsTekenen();
                    ViewModel.RadarInstellingen.NetatmoSlot = true;
                }
            }
            catch (Exception)
            {
                NetatmoError = "Netatmo stations tekenen mislukt.";
            }

            // Any error text set before this point, from the token refresh or from drawing, is
            // shown once the dialog has closed.
            if (!string.IsNullOrWhiteSpace(NetatmoError))
            {
                // Mislukt
                await ShowMessage("NETATMO FOUT", NetatmoError);
            }
        }
        #endregion
    }
}
