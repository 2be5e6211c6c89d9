/*
 * Shows a map window that reads per-cell rainfall maxima for the selected histogram period from a
 * semicolon-separated file and draws each matching radar cell as a coloured polygon with a
 * tooltip. On load, HistogramVakkenLaden fills the view model's LandVakken list, then
 * HistogramTekenen opens a progress dialog and hands drawing to a BackgroundWorker, whose
 * RadarVakkenTekenen builds each polygon on the UI thread. Every polygon binds its fill and
 * opacity to this window's Filter and Legenda, so changing the tab restyles all cells at once.
 * Ctrl+P saves a scaled PNG of the window, and closing clears the cell list and the layer.
 */
using DotSpatial.Projections;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Maps.MapControl.WPF;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
namespace ValneMex
{
    /// <summary>
    /// Interaction logic for Kaart.xaml
    /// </summary>
    public partial class Kaart : MetroWindow, System.ComponentModel.INotifyPropertyChanged
    {
        #region Variabelen

        #region Property's

        /// <summary>
        /// Cached from DataContext when the window loads; every method below depends on it being
        /// set.
        /// </summary>
        private ViewModel ViewModel;
        /// <summary>
        /// Opened by HistogramTekenen, updated by the worker and closed in
        /// RadarVakkenTekenenCompleet, so it holds the one dialog that spans the whole drawing run.
        /// </summary>
        private ProgressDialogController VoortgangsDialoog;

        private int _filter;
        /// <summary>
        /// Selected tab index: 0 shows rainfall, 1 shows frequency. Each polygon's fill and opacity
        /// bindings listen to this through PropertyChanged.
        /// </summary>
        public int Filter
        {
            get { return _filter; }

            set { _filter = value; if (this.PropertyChanged != null) { this.PropertyChanged(this, new PropertyChangedEventArgs("Filter")); } }
        }

        private Legenda _legenda = new Legenda();
        /// <summary>
        /// Legend passed to each polygon's colour converter; FilterAanpassen swaps it between the
        /// rainfall and frequency legends.
        /// </summary>
        public Legenda Legenda

        {
            get { return _legenda;
            }

            set { _legenda = value; if (this.PropertyChanged != null) { this.PropertyChanged(this, new PropertyChangedEventArgs("Legenda")); } }
        }

        #endregion
        #endregion

        #region Constructor
        public Kaart()
        {
            InitializeComponent();
        }

        #endregion


        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Methodes'
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Assumes the DataContext is a ViewModel; any other object leaves the field null, and
            // the next line then throws.
            this.ViewModel = this.DataContext as ViewModel;

            this.Title = "VALNEMEX V" + this.ViewModel.Instellingen.VersieNummer + " - neerslag >" + this.ViewModel.RadarInstellingen.NeerslagFilter.ToString() + " mm in " + this.ViewModel.RadarInstellingen.HistogramSelectie.Code + " (" + this.ViewModel.Instellingen.Dataset.DatumBegin.ToString("yyyyMMdd") + "-" + this.ViewModel.Instellingen.Dataset.DatumEind.ToString("yyyyMMdd") + ")";

            // The binding has no Source, so it resolves against the rectangle's DataContext, which
            // it inherits from the window once added to RadarLaag.
            Binding OpacityBinding = new Binding { Path = new PropertyPath("RadarInstellingen.Opacity"), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };

            //Zorgt dat er complete rust in de kaart zit wanneer deze zichtbaar wordt.
            Rectangle Achtergrond = new Rectangle
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Fill = Brushes.White
            };
            Achtergrond.SetBinding(UIElement.OpacityProperty, OpacityBinding);
            // Z-index 0 keeps the background under every cell polygon, whose z-index is always at
            // least 1.
            Panel.SetZIndex(Achtergrond, 0);
            this.RadarLaag.Children.Add(Achtergrond);

            // Loading must finish before drawing, because the worker walks the filled LandVakken
            // list.
            this.HistogramVakkenLaden();
            this.HistogramTekenen();
        }

        private void HistogramVakkenLaden()
        {
            this.ViewModel = this.DataContext as ViewModel;

            string PadMaxima;

            // The file is read from the dataset's "maxima" folder and named after the selected
            // histogram code, e.g. code X gives maxima/X.dat. A missing file loads nothing, and
            // the map then stays empty.
            PadMaxima = System.IO.Path.Combine(this.ViewModel.Instellingen.Dataset.Pad, "maxima");

            string Bestand = System.IO.Path.Combine(PadMaxima, this.ViewModel.RadarInstellingen.HistogramSelectie.Code + ".dat");

            if (System.IO.File.Exists(Bestand))
            {
                int Teller = 0;

                using (StreamReader SR = new StreamReader(Bestand))
                {
                    while (!SR.EndOfStream)
                    {
                        // Each line needs at least 28 fields: timestamp, X, Y, maximum rainfall,
                        // then 24 counts.
                        string[] Data = SR.ReadLine().Split(';');

                        double Neerslag = 0;

                        // Commas are turned into dots so decimals written either way parse under
                        // the invariant culture; an unparsable value stays 0 and is dropped by the
                        // filter below.
                        double.TryParse(Data[3].Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out Neerslag);

                        // Strictly greater: with a filter of 20, a maximum of exactly 20 is
                        // skipped.
                        if (Neerslag > this.ViewModel.RadarInstellingen.NeerslagFilter)
                        {
                            double X;
                            double Y;

                            DateTime Datum = new DateTime();

                            // A timestamp that does not match yyyyMMddHHmm leaves Datum at
                            // DateTime.MinValue without stopping the load.
                            DateTime.TryParseExact(Data[0], "yyyyMMddHHmm", null, System.Globalization.DateTimeStyles.None, out Datum);
                            double.TryParse(Data[1], NumberStyles.Any, CultureInfo.InvariantCulture, out X);
                            double.TryParse(Data[2], NumberStyles.Any, CultureInfo.InvariantCulture, out Y);

                            // Only the first municipality holding a cell at these coordinates is
                            // used; the cell is then looked up again inside it.
                            Gemeente Gemeente = this.ViewModel.Gemeenten.Where(Parameter => Parameter.RadarVakken.Where(SubParameter => SubParameter.X.Equals(X) && SubParameter.Y.Equals(Y)).FirstOrDefault() != null).FirstOrDefault();

                            if (Gemeente != null)
                            {
                                // Cells marked as ground echo are left out even when their
                                // rainfall passes the filter.
                                RadarVak Vak = Gemeente.RadarVakken.Where(Parameter => Parameter.X.Equals(X) && Parameter.Y.Equals(Y) && !Parameter.GrondEcho).FirstOrDefault();

                                if (Vak != null)
                                {
                                    HistogramGebeurtenis Gebeurtenis = new HistogramGebeurtenis
                                    {
                                        Index = Teller,
                                        Vak = Vak,
                                        Datum = Datum,
                                        Neerslag = Neerslag
                                    };

                                    // Fields 4 through 27 fill the 24 count slots that
                                    // RadarVakkenTekenen later picks from by the rainfall filter.
                                    for (int I = 0; I < 24; I++)
                                    {
                                        int Aantal;

                                        int.TryParse(Data[I + 4].Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out Aantal);
                                        Gebeurtenis.Aantal[I] = Aantal;
                                    }

                                    // Appends without clearing; Sluiten empties this list so the
                                    // next window does not start with old cells.
                                    this.ViewModel.RadarInstellingen.LandVakken.Add(Gebeurtenis);

                                    Teller++;
                                }
                            }
                        }
                    }
                }
            }
        }

        public async void HistogramTekenen()
        {
            // Awaiting the dialog first guarantees VoortgangsDialoog is set before the worker uses
            // it.
            this.VoortgangsDialoog = await ShowProgressMessage("RADARGEGEVENS TEKENEN", "Bezig met het tekenen van radargegevens.", MessageDialogStyle.Affirmative);

            BackgroundWorker Worker = new BackgroundWorker();
            Worker.WorkerReportsProgress = true;

            Worker.DoWork += RadarVakkenTekenen;
            Worker.RunWorkerCompleted += RadarVakkenTekenenCompleet;
            // Started from the UI thread, so RunWorkerCompleted is raised back on the UI thread.
            Worker.RunWorkerAsync();
        }

        private async void RadarVakkenTekenenCompleet(object sender, RunWorkerCompletedEventArgs e)
        {
            // The progress dialog is closed first, because two Metro dialogs cannot overlap.
            await this.VoortgangsDialoog.CloseAsync();

            // An exception thrown while drawing arrives here as e.Error rather than crashing the
            // app; the user only gets a generic message.
            if (e.Error != null)
            {
                await this.ShowMessageAsync("RADARGEGEVENS TEKENEN", "Er is een fout opgetreden bij het tekenen van radargegevens.", MessageDialogStyle.Affirmative, this.MetroDialogOptions);
            }
        }

        private void Screenshot(int Factor)
        {
            string PadScreenshots = System.IO.Path.Combine(this.ViewModel.Instellingen.ProjectenDirectory, "screenshots");

            // Named by the current time to the second, e.g. "20240101 120000.png" style names, so
            // two shots in the same second share a name.
            string Bestand = System.IO.Path.Combine(PadScreenshots, DateTime.Now.ToString("yyyyMMdd HHmmss") + ".png");

            if (!System.IO.Directory.Exists(PadScreenshots))
            {
                System.IO.Directory.CreateDirectory(PadScreenshots);
            }

            // Pixel size and DPI both scale by Factor, so the image keeps the window's layout at
            // higher detail: factor 2 on a 1200×800 window gives 2400×1600 pixels at 192 DPI.
            RenderTargetBitmap Bitmap = new RenderTargetBitmap((int)this.Width * Factor, (int)this.Height * Factor, 96 * Factor, 96 * Factor, PixelFormats.Pbgra32);
            Bitmap.Render(this);

            PngBitmapEncoder Foto = new PngBitmapEncoder();
            Foto.Frames.Add(BitmapFrame.Create(Bitmap));

            using (FileStream FS = System.IO.File.Create(Bestand))
            {
                Foto.Save(FS);
            }
        }


        private void RadarVakkenTekenen(object sender, DoWorkEventArgs e)
        {
            int Teller = 0;

            // Runs on the worker thread; each polygon is built inside Dispatcher.Invoke because
            // WPF elements must be created on the UI thread.
            foreach (HistogramGebeurtenis Gebeurtenis in this.ViewModel.RadarInstellingen.LandVakken)
            {
                // Progress is the share of events done before this one, e.g. 50 of 200 gives 0.25.
                this.VoortgangsDialoog.SetProgress(Teller / (double)this.ViewModel.RadarInstellingen.LandVakken.Count);

                this.Dispatcher.Invoke(() =>
                {
                    Microsoft.Maps.MapControl.WPF.LocationCollection Punten = new Microsoft.Maps.MapControl.WPF.LocationCollection();

                    // Each corner array holds longitude at index 0 and latitude at index 1; the
                    // four corners go round NW, SW, SE, NE.
                    Punten.Add(new Microsoft.Maps.MapControl.WPF.Location { Longitude = Gebeurtenis.Vak.NW[0], Latitude = Gebeurtenis.Vak.NW[1] });
                    Punten.Add(new Microsoft.Maps.MapControl.WPF.Location { Longitude = Gebeurtenis.Vak.SW[0], Latitude = Gebeurtenis.Vak.SW[1] });
                    Punten.Add(new Microsoft.Maps.MapControl.WPF.Location { Longitude = Gebeurtenis.Vak.SE[0], Latitude = Gebeurtenis.Vak.SE[1] });
                    Punten.Add(new Microsoft.Maps.MapControl.WPF.Location { Longitude = Gebeurtenis.Vak.NE[0], Latitude = Gebeurtenis.Vak.NE[1] });

                    MultiBinding OpacityBindingMulti = new MultiBinding { Converter = new OpacityConverter(), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };

                    OpacityBindingMulti.Bindings.Add(new Binding { Source = this, Path = new PropertyPath("Filter"), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    OpacityBindingMulti.Bindings.Add(new Binding { Source = this.ViewModel, Path = new PropertyPath("RadarInstellingen.NeerslagLegenda.Opacity"), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    OpacityBindingMulti.Bindings.Add(new Binding { Source = this.ViewModel, Path = new PropertyPath("RadarInstellingen.FrequentieLegenda.Opacity"), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

                    MapPolygonExtended Vak = new MapPolygonExtended
                    {
                        Locations = Punten,
                    };

                    //Dat bebouwd eerder komt en minder moet opvallen dan dat niet bebouwd achter komt te liggen

                    if (Gebeurtenis.Vak.Bebouwd)
                    {
                        // Built-up cells get Count*2 − index and others Count − index: with 100
                        // events, index 10 gives 190 when built-up and 90 otherwise, so every
                        // built-up cell lies above every other cell, and within each group earlier
                        // events lie on top.
                        Panel.SetZIndex(Vak, this.ViewModel.RadarInstellingen.LandVakken.Count * 2 - this.ViewModel.RadarInstellingen.LandVakken.IndexOf(Gebeurtenis));
                    }
                    else
                    {
                        Panel.SetZIndex(Vak, this.ViewModel.RadarInstellingen.LandVakken.Count - this.ViewModel.RadarInstellingen.LandVakken.IndexOf(Gebeurtenis));
                    }

                    MultiBinding BackgroundBindingMulti = new MultiBinding { Converter = new KleurConverter(), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };

                    BackgroundBindingMulti.Bindings.Add(new Binding { Source = this, Path = new PropertyPath("Filter"), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    BackgroundBindingMulti.Bindings.Add(new Binding { Source = this, Path = new PropertyPath("Legenda"), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    BackgroundBindingMulti.Bindings.Add(new Binding { Source = Gebeurtenis, Path = new PropertyPath("Neerslag") });
                    // The count slot is (int)(NeerslagFilter − 5) / 5 with integer division: a
                    // filter of 20 gives 15 / 5 = 3. Only filters from 5 up to below 125 land in
                    // slots 0–23.
                    BackgroundBindingMulti.Bindings.Add(new Binding { Source = Gebeurtenis, Path = new PropertyPath("Aantal[" + ((int)(ViewModel.RadarInstellingen.NeerslagFilter - 5) / 5).ToString() + "]") });

                    Vak.SetBinding(MapPolygonExtended.FillProperty, BackgroundBindingMulti);
                    Vak.SetBinding(MapPolygonExtended.OpacityProperty, OpacityBindingMulti);

                    string Plaats = Gebeurtenis.Vak.Gemeente;

                    // The core name is added in brackets only when present, e.g. "Municipality
                    // (Core)".
                    if (!string.IsNullOrWhiteSpace(Gebeurtenis.Vak.Kern))
                    {
                        Plaats = Plaats + " (" + Gebeurtenis.Vak.Kern + ")";
                    }

                    StackPanel ToolTip = new StackPanel();
                    ToolTip.Orientation = Orientation.Vertical;

                    ToolTip.Children.Add(new TextBlock()
                    {
                        FontWeight = FontWeights.SemiBold,
                        Text = Gebeurtenis.Vak.XY
                    });

                    ToolTip.Children.Add(new TextBlock()
                    {
                        FontWeight = FontWeights.SemiBold,
                        Text = Plaats
                    });

                    ToolTip.Children.Add(new TextBlock()
                    {
                        Text = "maxima: " + Gebeurtenis.Neerslag.ToString("F", CultureInfo.InvariantCulture) + " mm (" + Gebeurtenis.Datum.ToString("yyyyMMdd HH:mm") + ")"
                    });

                    ToolTip.Children.Add(new TextBlock()
                    {
                        Text = "frequentie: " + Gebeurtenis.Aantal[((int)(ViewModel.RadarInstellingen.NeerslagFilter - 5) / 5)].ToString() + "x >" + this.ViewModel.RadarInstellingen.NeerslagFilter.ToString() + " mm in " + this.ViewModel.RadarInstellingen.HistogramSelectie.Code
                    });

                    Vak.ToolTip = ToolTip;

                    this.RadarLaag.Children.Add(Vak);
                });

                Teller++;
            }
        }

        public async Task<ProgressDialogController> ShowProgressMessage(string title, string message, MessageDialogStyle dialogStyle)
        {
            MetroWindow MetroWindow = this;
            // Changes the window's shared dialog options, so later dialogs using
            // MetroDialogOptions also get the theme colour scheme.
            MetroWindow.MetroDialogOptions.ColorScheme = MetroDialogColorScheme.Theme;

            // Not cancelable: the drawing worker has no cancel path and the dialog only closes in
            // RadarVakkenTekenenCompleet.
            return await MetroWindow.ShowProgressAsync(title, message, isCancelable: false, settings: MetroWindow.MetroDialogOptions);
        }

        private void WindowHotkey(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.P))
            {
                // Either Ctrl key together with P opens the screenshot prompt.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    ScreenshotMaken(this, new RoutedEventArgs());
                }
            }
        }

        private void ScreenshotMaken(object sender, RoutedEventArgs e)
        {
            // The continuation runs off the UI thread, which is why rendering is sent back through
            // the Dispatcher below.
            DialogManager.ShowInputAsync(this, "SCHERMDUMP MAKEN", "Geef een resolutie factor op (1-10).").ContinueWith(Parameter =>
            {
                // A null result means the input dialog was cancelled.
                if (Parameter.Result != null)
                {
                    int Factor = 0;

                    int.TryParse(Parameter.Result, out Factor);

                    // Any positive whole number is taken as the factor; non-numeric input parses
                    // to 0 and no screenshot is made.
                    if (Factor > 0)
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            this.Screenshot(Factor);
                        }));

                    }
                }

                return;
            });
        }

        private void FilterAanpassen(object sender, SelectionChangedEventArgs e)
        {
            // Assumes the event comes from a TabControl; the selected tab index becomes the
            // filter.
            TabControl TabControl = sender as TabControl;

            this.Filter = TabControl.SelectedIndex;

            // Only indices 0 and 1 pick a legend; any other index changes Filter but keeps the
            // previous legend.
            if (this.Filter.Equals(0))
            {
                this.Legenda = (this.DataContext as ViewModel).RadarInstellingen.NeerslagLegenda;
            }
            else if (this.Filter.Equals(1))
            {
                this.Legenda = (this.DataContext as ViewModel).RadarInstellingen.FrequentieLegenda;
            }
        }

        private void Sluiten(object sender, CancelEventArgs e)
        {
            // LandVakken lives in the shared view model, so it must be emptied here or a reopened
            // window would add to the old events.
            this.ViewModel.RadarInstellingen.LandVakken.Clear();

            this.RadarLaag.Children.Clear();

            // Collecting twice around the finalizer wait also frees objects that were only
            // released by finalizers in the first pass.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        #endregion
    }
}
