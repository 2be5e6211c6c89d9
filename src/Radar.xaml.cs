/*
 * Shows a map window for a 9 by 9 block of projected grid cells around a given location, downloads
 * a 5-minute value series for each cell over a date range, and draws one bound polygon per cell.
 * The constructor projects the location, works out the block's corners and outline, and sizes the
 * time slider. WindowLoaded frames the map, builds the shaded mask, shows a progress dialog and
 * starts a BackgroundWorker. On the worker thread, RadarVakkenLaden downloads and parses each
 * cell's series, builds rolling sums and fills RadarVakken. When the worker completes, the dialog
 * closes and RadarTekenen draws the cells, whose fill and tooltip follow the Filter and Tijdstip
 * properties through MultiBindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DotSpatial.Projections;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Maps.MapControl.WPF;
using System.Windows.Media;
using System.Windows.Data;
using System.Globalization;

namespace ValneMex
{
    public partial class Radar : MetroWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// When this is null, the constructor skips all grid set-up, WindowLoaded returns at once
        /// and the worker does nothing. Otherwise the worker projects it again, so its row and
        /// column ranges match the corners built here.
        /// </summary>
        private Location Locatie;
        /// <summary>
        /// Steps are recorded only for times in [DatumBegin, DatumEind). DatumBegin's year and
        /// month choose the first file read for each cell.
        /// </summary>
        private DateTime DatumBegin;
        private DateTime DatumEind;

        /// <summary>
        /// FilterAanpassen sets this from the selected tab index. PropertyChanged fires on every
        /// set, even when the value does not change, so every cell's fill and tooltip MultiBinding
        /// runs its converter again.
        /// </summary>
        public int Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                this._filter = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Filter"));
                }
            }
        }

        /// <summary>
        /// Index of a 5-minute step counted from DatumBegin, from 0 up to the slider maximum. The
        /// cell bindings read it, and so does TijdstipAanpassen, which turns it into the time
        /// label.
        /// </summary>
        public int Tijdstip
        {
            get
            {
                return _tijdstip;
            }
            set
            {
                this._tijdstip = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Tijdstip"));
                }
            }
        }

        private int _filter;

        private int _tijdstip;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Assigned in WindowLoaded before the worker starts. The worker's SetProgress calls and
        /// the completed handler both depend on it, so the worker must not start until the dialog
        /// await has returned.
        /// </summary>
        ProgressDialogController VoortgangsDialoog;

        /// <summary>
        /// Minutes per step. It advances VakStap, sizes the slider and maps Tijdstip to a time. The
        /// window lengths of 2 to 288 steps in the worker count in steps of this size.
        /// </summary>
        private double RadarStap = 5;
        /// <summary>
        /// Filled on the worker thread and read only by RadarTekenen after the worker has
        /// completed. A cell whose download fails gets no entry here.
        /// </summary>
        private List<RadarVak> RadarVakken = new List<RadarVak> { };
        /// <summary>
        /// The block's four corners after projection to WGS84, in the order top-left, top-right,
        /// bottom-right, bottom-left by projected coordinates. WindowLoaded relies on this order
        /// when it builds Masker.
        /// </summary>
        private List<Location> Hoeken = new List<Location> { };
        /// <summary>
        /// The same four corners with the first one repeated at the end, so the polyline drawn from
        /// it closes.
        /// </summary>
        private LocationCollection Rand = new LocationCollection { };
        /// <summary>
        /// Empty until WindowLoaded fills it from the map view and Hoeken. RadarTekenen draws it as
        /// a black shape at 0.25 opacity.
        /// </summary>
        private LocationCollection Masker = new LocationCollection { };

        /// <summary>
        /// (Raster - 1) / 2 is 4 under integer division, so the block reaches 4 cells either side
        /// of the location's cell: 9 rows by 9 columns, 81 cells.
        /// </summary>
        private int Raster = 10;

        public Radar(Location Locatie, DateTime DatumBegin, DateTime DatumEind)
        {
            InitializeComponent();

            this.Locatie = Locatie;
            this.DatumBegin = DatumBegin;
            this.DatumEind = DatumEind;

            if (Locatie != null)
            {
                ProjectionInfo WGS84 = KnownCoordinateSystems.Geographic.World.WGS1984;

                // A Proj.4 polar stereographic projection centred on the north pole, with true
                // scale at 60°N and ellipsoid axes in kilometres. Projected x and y are therefore
                // in kilometres, and each grid cell used here is one unit square.
                ProjectionInfo PP_Hirlam = ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");

                double[] Positie = new double[2];
                Positie[0] = Locatie.Longitude;
                Positie[1] = Locatie.Latitude;
                double[] Z = new double[1] { 0 };

                // ReprojectPoints writes the result back into Positie, so from here on it holds
                // projected x and y, not longitude and latitude.
                Reproject.ReprojectPoints(Positie, Z, WGS84, PP_Hirlam, 0, 1);

                // Gives one slider position per step. For example, 00:00 to 02:00 gives 120 / 5 -
                // 1 = 23, so Tijdstip runs from 0 to 23, which is 24 steps.
                TijdstipSlider.Maximum = (DatumEind - DatumBegin).TotalMinutes / RadarStap - 1;

                double[] Hoek1 = new double[2];
                // The location's column is floor(x) and its row is floor(|y + 3650|). Hoek1 lies
                // on the left edge of the column 4 to the left and the top edge of the row 4
                // above. For x = 120.7 and y = -3655.3 that gives column 116 and row 1.
                Hoek1[0] = (int)Math.Floor(Positie[0]) - (Raster - 1) / 2;
                Hoek1[1] = (int)Math.Floor(Math.Abs(Positie[1] + 3650)) - (Raster - 1) / 2;
                // Turns a row number back into projected y through y = -row - 3650, so row 1
                // becomes y = -3651. Rows therefore grow as y falls.
                Hoek1[1] = Hoek1[1] * -1 - 3650;

                // Overwrites Hoek1 with its WGS84 longitude and latitude.
                Reproject.ReprojectPoints(Hoek1, Z, PP_Hirlam, WGS84, 0, 1);

                double[] Hoek2 = new double[2];
                // The + 1 moves the corner to the right edge of the last column. In the example
                // that is x = 120 + 4 + 1 = 125, so the block covers x from 116 to 125.
                Hoek2[0] = (int)Math.Floor(Positie[0]) + (Raster - 1) / 2 + 1;
                Hoek2[1] = (int)Math.Floor(Math.Abs(Positie[1] + 3650)) - (Raster - 1) / 2;
                Hoek2[1] = Hoek2[1] * -1 - 3650;

                Reproject.ReprojectPoints(Hoek2, Z, PP_Hirlam, WGS84, 0, 1);

                double[] Hoek3 = new double[2];
                Hoek3[0] = (int)Math.Floor(Positie[0]) - (Raster - 1) / 2;
                // The + 1 moves the corner to the bottom edge of the last row. In the example that
                // is row 10, which gives y = -3660.
                Hoek3[1] = (int)Math.Floor(Math.Abs(Positie[1] + 3650)) + (Raster - 1) / 2 + 1;
                Hoek3[1] = Hoek3[1] * -1 - 3650;

                Reproject.ReprojectPoints(Hoek3, Z, PP_Hirlam, WGS84, 0, 1);

                double[] Hoek4 = new double[2];
                Hoek4[0] = (int)Math.Floor(Positie[0]) + (Raster - 1) / 2 + 1;
                Hoek4[1] = (int)Math.Floor(Math.Abs(Positie[1] + 3650)) + (Raster - 1) / 2 + 1;
                Hoek4[1] = Hoek4[1] * -1 - 3650;

                Reproject.ReprojectPoints(Hoek4, Z, PP_Hirlam, WGS84, 0, 1);

                Hoeken.Add(new Location
                {
                    Longitude = Hoek1[0],
                    Latitude = Hoek1[1]
                });

                Hoeken.Add(new Location
                {
                    Longitude = Hoek2[0],
                    Latitude = Hoek2[1]
                });

                // Hoek4 is added before Hoek3 so the corners go round the block in order instead
                // of crossing it diagonally.
                Hoeken.Add(new Location
                {
                    Longitude = Hoek4[0],
                    Latitude = Hoek4[1]
                });

                Hoeken.Add(new Location
                {
                    Longitude = Hoek3[0],
                    Latitude = Hoek3[1]
                });

                Rand.Add(new Location
                {
                    Longitude = Hoek1[0],
                    Latitude = Hoek1[1]
                });

                Rand.Add(new Location
                {
                    Longitude = Hoek2[0],
                    Latitude = Hoek2[1]
                });

                Rand.Add(new Location
                {
                    Longitude = Hoek4[0],
                    Latitude = Hoek4[1]
                });

                Rand.Add(new Location
                {
                    Longitude = Hoek3[0],
                    Latitude = Hoek3[1]
                });

                // Repeating the first corner closes the outline, because a MapPolyline does not
                // join its ends by itself.
                Rand.Add(new Location
                {
                    Longitude = Hoek1[0],
                    Latitude = Hoek1[1]
                });
            }

            // Matches Tijdstip 0 before the slider first moves.
            RadarTijd.Content = DatumBegin.ToString("yyyy-MM-dd HH:mm");
        }

        /// <summary>
        /// Rounds down to a whole multiple of span, counted in ticks from DateTime.MinValue. With a
        /// 5-minute span, 10:07:30 becomes 10:05:00. The result is built from ticks alone, so its
        /// Kind is Unspecified, and a zero span throws on the division.
        /// </summary>
        private DateTime DateTimeFloor(DateTime date, TimeSpan span)
        {
            return new DateTime(date.Ticks / span.Ticks * span.Ticks);
        }

        /// <summary>
        /// Clearing the layer first means calling this again rebuilds the layer instead of stacking
        /// copies. Drawing order is outline, then mask, then one square per loaded cell.
        /// </summary>
        private void RadarTekenen(object sender, EventArgs e)
        {
            ProjectionInfo WGS84 = KnownCoordinateSystems.Geographic.World.WGS1984;

            ProjectionInfo PP_Hirlam = ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");
            
            RadarLaag.Children.Clear();

            MapPolyline RandLocaties = new MapPolyline
            {
                Locations = Rand,
                Stroke = Brushes.Black,
                StrokeThickness = 2
            };

            RadarLaag.Children.Add(RandLocaties);

            MapPolygon Vlak = new MapPolygon
            {
                Locations = Masker,
                Fill = Brushes.Black,
                Opacity = 0.25
            };

            RadarLaag.Children.Add(Vlak);

            // Draws only the cells in RadarVakken, so a cell whose download failed leaves a gap in
            // the block.
            foreach (RadarVak Vak in RadarVakken)
            {
                // The worker stores each cell's projected y centre in Breedtegraad and its x
                // centre in Lengtegraad. Adding or subtracting 0.5 therefore gives the cell's
                // edges. Row 5, column 120 has centre (120.5, -3655.5), so its edges are x 120 to
                // 121 and y -3656 to -3655.
                double Vakbreedtegraad = Vak.Breedtegraad;
                double Vaklengtegraad = Vak.Lengtegraad;
                double Vakbreedtegraadlinksonder = Vakbreedtegraad - 0.5;
                double Vaklengtegraadlinksonder = Vaklengtegraad - 0.5;
                double Vakbreedtegraadrechtsonder = Vakbreedtegraad - 0.5;
                double Vaklengtegraadrechtsonder = Vaklengtegraad + 0.5;
                double Vakbreedtegraadrechtsboven = Vakbreedtegraad + 0.5;
                double Vaklengtegraadrechtsboven = Vaklengtegraad + 0.5;
                double Vakbreedtegraadlinksboven = Vakbreedtegraad + 0.5;
                double Vaklengtegraadlinksboven = Vaklengtegraad - 0.5;

                double[] HoekLinksOnder = new double[2];
                double[] HoekRechtsOnder = new double[2];
                double[] HoekRechtsBoven = new double[2];
                double[] HoekLinksBoven = new double[2];

                HoekLinksOnder[0] = Vaklengtegraadlinksonder;
                HoekLinksOnder[1] = Vakbreedtegraadlinksonder;
                HoekRechtsOnder[0] = Vaklengtegraadrechtsonder;
                HoekRechtsOnder[1] = Vakbreedtegraadrechtsonder;
                HoekRechtsBoven[0] = Vaklengtegraadrechtsboven;
                HoekRechtsBoven[1] = Vakbreedtegraadrechtsboven;
                HoekLinksBoven[0] = Vaklengtegraadlinksboven;
                HoekLinksBoven[1] = Vakbreedtegraadlinksboven;
                double[] z = new double[1] { 0 };

                // Each corner is reprojected in place to WGS84 on its own, so in longitude and
                // latitude the square can come out slightly skewed.
                Reproject.ReprojectPoints(HoekLinksOnder, z, PP_Hirlam, WGS84, 0, 1);
                Reproject.ReprojectPoints(HoekRechtsOnder, z, PP_Hirlam, WGS84, 0, 1);
                Reproject.ReprojectPoints(HoekRechtsBoven, z, PP_Hirlam, WGS84, 0, 1);
                Reproject.ReprojectPoints(HoekLinksBoven, z, PP_Hirlam, WGS84, 0, 1);

                // Corners run bottom-left, bottom-right, top-right, top-left, which goes round the
                // square without crossing it.
                LocationCollection Vierkant = new LocationCollection { };
                Vierkant.Add(new Location
                {
                    Longitude = HoekLinksOnder[0],
                    Latitude = HoekLinksOnder[1]
                });

                Vierkant.Add(new Location
                {
                    Longitude = HoekRechtsOnder[0],
                    Latitude = HoekRechtsOnder[1]
                });

                Vierkant.Add(new Location
                {
                    Longitude = HoekRechtsBoven[0],
                    Latitude = HoekRechtsBoven[1]
                });

                Vierkant.Add(new Location
                {
                    Longitude = HoekLinksBoven[0],
                    Latitude = HoekLinksBoven[1]
                });

                MapPolygonExtended Polygoon = new MapPolygonExtended
                {
                    Locations = Vierkant,
                    StrokeThickness = 1,
                    Stroke = Brushes.LightGray
                };

                // Has no Source, so it resolves against the polygon's inherited DataContext, as do
                // every other settings path below that has no Source.
                Binding OpacityBinding = new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.NeerslagLegenda.Opacity", new object[0]),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                // The converter receives values in the order the bindings are added: Filter,
                // Eenheid, Tijdstip, NeerslagLegenda, then the cell's Neerslagen and N10 to N1440.
                // Inserting or reordering a binding shifts every index the converter reads.
                MultiBinding KleurBinding = new MultiBinding
                {
                    Converter = new RadarKleurConverter(),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                // Filter and Tijdstip take this window as their Source. Because both raise
                // PropertyChanged, changing the tab or the time step recomputes every cell's fill.
                KleurBinding.Bindings.Add(new Binding
                {
                    Source = this,
                    Path = new PropertyPath("Filter", new object[0]),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                KleurBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.Eenheid", new object[0]),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                KleurBinding.Bindings.Add(new Binding
                {
                    Source = this,
                    Path = new PropertyPath("Tijdstip", new object[0]),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                KleurBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.NeerslagLegenda", new object[0]),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                // The eight lists are passed whole. Each holds one entry per recorded step, all
                // aligned so that index 0 is the first step at or after DatumBegin.
                KleurBinding.Bindings.Add(new Binding
                {
                    Source = Vak,
                    Path = new PropertyPath("Neerslagen", new object[0])
                });
                KleurBinding.Bindings.Add(new Binding
                {
                    Source = Vak,
                    Path = new PropertyPath("N10", new object[0])
                });
                KleurBinding.Bindings.Add(new Binding
                {
                    Source = Vak,
                    Path = new PropertyPath("N15", new object[0])
                });
                KleurBinding.Bindings.Add(new Binding
                {
                    Source = Vak,
                    Path = new PropertyPath("N60", new object[0])
                });
                KleurBinding.Bindings.Add(new Binding
                {
                    Source = Vak,
                    Path = new PropertyPath("N180", new object[0])
                });
                KleurBinding.Bindings.Add(new Binding
                {
                    Source = Vak,
                    Path = new PropertyPath("N360", new object[0])
                });
                KleurBinding.Bindings.Add(new Binding
                {
                    Source = Vak,
                    Path = new PropertyPath("N720", new object[0])
                });
                KleurBinding.Bindings.Add(new Binding
                {
                    Source = Vak,
                    Path = new PropertyPath("N1440", new object[0])
                });

                // Uses the same order as KleurBinding but without NeerslagLegenda. Tijdstip is
                // still the third value, but the cell's lists start one position earlier than in
                // the fill binding.
                MultiBinding ToolTipBinding = new MultiBinding
                {
                    Converter = new RadarToolTipConverter(),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                ToolTipBinding.Bindings.Add(new Binding
                {
                    Source = this,
                    Path = new PropertyPath("Filter", new object[0]),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                ToolTipBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.Eenheid", new object[0]),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                ToolTipBinding.Bindings.Add(new Binding
                {
                    Source = this,
                    Path = new PropertyPath("Tijdstip", new object[0]),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                ToolTipBinding.Bindings.Add(new Binding
                {
                    Source = Vak,
                    Path = new PropertyPath("Neerslagen", new object[0])
                });
                ToolTipBinding.Bindings.Add(new Binding
                {
                    Source = Vak,
                    Path = new PropertyPath("N10", new object[0])
                });
                ToolTipBinding.Bindings.Add(new Binding
                {
                    Source = Vak,
                    Path = new PropertyPath("N15", new object[0])
                });
                ToolTipBinding.Bindings.Add(new Binding
                {
                    Source = Vak,
                    Path = new PropertyPath("N60", new object[0])
                });
                ToolTipBinding.Bindings.Add(new Binding
                {
                    Source = Vak,
                    Path = new PropertyPath("N180", new object[0])
                });
                ToolTipBinding.Bindings.Add(new Binding
                {
                    Source = Vak,
                    Path = new PropertyPath("N360", new object[0])
                });
                ToolTipBinding.Bindings.Add(new Binding
                {
                    Source = Vak,
                    Path = new PropertyPath("N720", new object[0])
                });
                ToolTipBinding.Bindings.Add(new Binding
                {
                    Source = Vak,
                    Path = new PropertyPath("N1440", new object[0])
                });

                // The bindings are attached in code because each square needs its own RadarVak as
                // the source of the list bindings.
                BindingOperations.SetBinding(Polygoon, MapPolygonExtended.FillProperty, KleurBinding);
                BindingOperations.SetBinding(Polygoon, OpacityProperty, OpacityBinding);
                BindingOperations.SetBinding(Polygoon, ToolTipProperty, ToolTipBinding);

                RadarLaag.Children.Add(Polygoon);
            }
        }

        private async void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Without a location the constructor built no corners, so there is nothing to show.
            if (Locatie == null)
            {
                return;
            }

            // Frames the map on the block. The mask below reads the map's bounding rectangle after
            // this call.
            RadarKaart.SetView(new LocationRect(Hoeken));

            // The points run NW, SW, SE and NE of the view, then the block corners bottom-left,
            // bottom-right, top-right, top-left, back to bottom-left, and finally NE again. This
            // gives a single ring around the view that is joined to the block outline.
            Masker.Add(RadarKaart.BoundingRectangle.Northwest);
            Masker.Add(RadarKaart.BoundingRectangle.Southwest);
            Masker.Add(RadarKaart.BoundingRectangle.Southeast);
            Masker.Add(RadarKaart.BoundingRectangle.Northeast);
            Masker.Add(Hoeken[3]);
            Masker.Add(Hoeken[2]);
            Masker.Add(Hoeken[1]);
            Masker.Add(Hoeken[0]);
            Masker.Add(Hoeken[3]);
            Masker.Add(RadarKaart.BoundingRectangle.Northeast);

            // Awaited before the worker starts, so VoortgangsDialoog is set before
            // RadarVakkenLaden calls SetProgress on it.
            VoortgangsDialoog = await ShowProgressMessage("RADARGEGEVENS INLEZEN", "Bezig met het inlezen van radargegevens.", MessageDialogStyle.Affirmative);

            // Progress reporting is off because the worker updates the dialog controller directly.
            BackgroundWorker RadarVakkenLader = new BackgroundWorker()
            {
                WorkerReportsProgress = false
            };

            // Both handlers are attached before RunWorkerAsync, so a fast or failing run still
            // reaches RadarVakkenLadenCompleet.
            RadarVakkenLader.DoWork += RadarVakkenLaden;
            RadarVakkenLader.RunWorkerCompleted += RadarVakkenLadenCompleet;
            RadarVakkenLader.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread and reads only fields set earlier. It projects the location
        /// exactly as the constructor does, so each cell lines up with the outline.
        /// </summary>
        private void RadarVakkenLaden(object sender, DoWorkEventArgs e)
        {
            if (Locatie != null)
            {
                char[] ScheidingsTeken = new char[] { ' ' };

                ProjectionInfo WGS84 = KnownCoordinateSystems.Geographic.World.WGS1984;

                ProjectionInfo PP_Hirlam = ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");

                double[] Positie = new double[2];
                Positie[0] = Locatie.Longitude;
                Positie[1] = Locatie.Latitude;
                double[] z = new double[1] { 0 };

                Reproject.ReprojectPoints(Positie, z, WGS84, PP_Hirlam, 0, 1);

                int VakTeller = 0;

                // Rows and columns span the location's cell ± 4, inclusive. With x = 120.7 and y =
                // -3655.3, Rij runs from 1 to 9 and Kolom from 116 to 124.
                for (int Rij = (int)Math.Floor(Math.Abs(Positie[1] + 3650)) - (Raster - 1) / 2; Rij <= Math.Floor(Math.Abs(Positie[1] + 3650)) + (Raster - 1) / 2; Rij++)
                {
                    for (int Kolom = (int)Math.Floor(Positie[0]) - (Raster - 1) / 2; Kolom <= Math.Floor(Positie[0]) + (Raster - 1) / 2; Kolom++)
                    {
                        // Progress is VakTeller divided by the 81 cells of the 9 by 9 block.
                        VoortgangsDialoog.SetProgress(((double)VakTeller) / ((Raster - 1) * (Raster - 1)));

                        // Each recorded step adds exactly one entry to all eight lists. Index i
                        // therefore refers to the same 5-minute step in every list.
                        List<double> Neerslagen = new List<double> { };
                        List<double> N10 = new List<double> { };
                        List<double> N15 = new List<double> { };
                        List<double> N60 = new List<double> { };
                        List<double> N180 = new List<double> { };
                        List<double> N360 = new List<double> { };
                        List<double> N720 = new List<double> { };
                        List<double> N1440 = new List<double> { };

                        // Each cell's file is named after its row and column, for example "5_120".
                        string VakinformatieNaam = Rij.ToString() + "_" + Kolom.ToString();
                        string Vakinformatie = string.Empty;

                        // Only WebException is caught. On a download failure the cell gets no
                        // RadarVak and is not drawn, but VakTeller still advances. Any other
                        // exception ends DoWork and reaches RunWorkerCompleted as e.Error.
                        try
                        {
                            using (var VakinformatieInlezen = new WebClient())
                            {
                                // The year and month come from ToString without padding, so March
                                // appears as "3" in the path.
                                Vakinformatie = VakinformatieInlezen.DownloadString("http://radar.example/radar25/" + DatumBegin.Year.ToString() + "/" + DatumBegin.Month.ToString() + "/" + VakinformatieNaam + ".txt");
                            }

                            // This stores the projected y centre in Vaklengtegraad and the x
                            // centre in Vakbreedtegraad, and RadarVak takes them crosswise below.
                            // For row 5 and column 120 the centre is (120.5, -3655.5).
                            double Vaklengtegraad = Rij * -1 - 3650.5;
                            double Vakbreedtegraad = Kolom + 0.5;
                            // Tokens are split on single spaces and empty entries are dropped, so
                            // runs of spaces do not produce tokens.
                            string[] VakWaardenN = Vakinformatie.Split(ScheidingsTeken, StringSplitOptions.RemoveEmptyEntries);

                            // The file's tokens start at 00:00 on the first of the month. Reading
                            // starts there, and steps before DatumBegin are read but not kept, so
                            // Teller stays in line with VakStap.
                            DateTime VakStap = new DateTime(DatumBegin.Year, DatumBegin.Month, 1);

                            int Teller = 0;

                            while (VakStap < DatumEind)
                            {
                                // True when VakStap is 00:00 on the first of a month, as on the
                                // first pass. That month's file is then loaded and Teller goes
                                // back to 0.
                                if (!VakStap.AddMinutes(-5).Month.Equals(VakStap.Month))
                                {
                                    using (var VakinformatieInlezen = new WebClient())
                                    {
                                        Vakinformatie = VakinformatieInlezen.DownloadString("http://radar.example/radar25/" + VakStap.Year.ToString() + "/" + VakStap.Month.ToString() + "/" + VakinformatieNaam + ".txt");
                                    }

                                    VakWaardenN = Vakinformatie.Split(ScheidingsTeken, StringSplitOptions.RemoveEmptyEntries);
                                    Teller = 0;
                                }

                                double Waarde = 0;
                                // If the token does not parse, TryParse leaves Waarde at 0. If
                                // Teller runs past the last token, the indexing throws, which is
                                // not a WebException, so the worker ends and the completed handler
                                // sees e.Error.
                                double.TryParse(VakWaardenN[Teller], NumberStyles.Any, CultureInfo.InvariantCulture, out Waarde);

                                // A negative token -n stands for n steps with value 0. The loop
                                // runs while the count is below |Waarde|, so -3 gives three steps
                                // and -2.5 also gives three.
                                if (Waarde < 0)
                                {
                                    for (int StapMeerdere = 0; StapMeerdere < Math.Abs(Waarde); StapMeerdere++)
                                    {
                                        // Every step moves VakStap on, but only steps inside
                                        // [DatumBegin, DatumEind) are recorded.
                                        if (VakStap >= DatumBegin && VakStap < DatumEind)
                                        {
                                            Neerslagen.Add(0);

                                            // The same rolling-sum update as the positive branch
                                            // below, with the new value 0, so a full window only
                                            // subtracts the value that has just left it.
                                            if (Neerslagen.Count > 288)
                                            {
                                                N1440.Add(N1440.LastOrDefault() - Neerslagen[Neerslagen.Count - 288 - 1]);
                                                N720.Add(N720.LastOrDefault() - Neerslagen[Neerslagen.Count - 144 - 1]);
                                                N360.Add(N360.LastOrDefault() - Neerslagen[Neerslagen.Count - 72 - 1]);
                                                N180.Add(N180.LastOrDefault() - Neerslagen[Neerslagen.Count - 36 - 1]);
                                                N60.Add(N60.LastOrDefault() - Neerslagen[Neerslagen.Count - 12 - 1]);
                                                N15.Add(N15.LastOrDefault() - Neerslagen[Neerslagen.Count - 3 - 1]);
                                                N10.Add(N10.LastOrDefault() - Neerslagen[Neerslagen.Count - 2 - 1]);
                                            }
                                            else if (Neerslagen.Count > 144)
                                            {
                                                N1440.Add(N1440.LastOrDefault());
                                                N720.Add(N720.LastOrDefault() - Neerslagen[Neerslagen.Count - 144 - 1]);
                                                N360.Add(N360.LastOrDefault() - Neerslagen[Neerslagen.Count - 72 - 1]);
                                                N180.Add(N180.LastOrDefault() - Neerslagen[Neerslagen.Count - 36 - 1]);
                                                N60.Add(N60.LastOrDefault() - Neerslagen[Neerslagen.Count - 12 - 1]);
                                                N15.Add(N15.LastOrDefault() - Neerslagen[Neerslagen.Count - 3 - 1]);
                                                N10.Add(N10.LastOrDefault() - Neerslagen[Neerslagen.Count - 2 - 1]);
                                            }
                                            else if (Neerslagen.Count > 72)
                                            {
                                                N1440.Add(N1440.LastOrDefault());
                                                N720.Add(N720.LastOrDefault());
                                                N360.Add(N360.LastOrDefault() - Neerslagen[Neerslagen.Count - 72 - 1]);
                                                N180.Add(N180.LastOrDefault() - Neerslagen[Neerslagen.Count - 36 - 1]);
                                                N60.Add(N60.LastOrDefault() - Neerslagen[Neerslagen.Count - 12 - 1]);
                                                N15.Add(N15.LastOrDefault() - Neerslagen[Neerslagen.Count - 3 - 1]);
                                                N10.Add(N10.LastOrDefault() - Neerslagen[Neerslagen.Count - 2 - 1]);
                                            }
                                            else if (Neerslagen.Count > 36)
                                            {
                                                N1440.Add(N1440.LastOrDefault());
                                                N720.Add(N720.LastOrDefault());
                                                N360.Add(N360.LastOrDefault());
                                                N180.Add(N180.LastOrDefault() - Neerslagen[Neerslagen.Count - 36 - 1]);
                                                N60.Add(N60.LastOrDefault() - Neerslagen[Neerslagen.Count - 12 - 1]);
                                                N15.Add(N15.LastOrDefault() - Neerslagen[Neerslagen.Count - 3 - 1]);
                                                N10.Add(N10.LastOrDefault() - Neerslagen[Neerslagen.Count - 2 - 1]);
                                            }
                                            else if (Neerslagen.Count > 12)
                                            {
                                                N1440.Add(N1440.LastOrDefault());
                                                N720.Add(N720.LastOrDefault());
                                                N360.Add(N360.LastOrDefault());
                                                N180.Add(N180.LastOrDefault());
                                                N60.Add(N60.LastOrDefault() - Neerslagen[Neerslagen.Count - 12 - 1]);
                                                N15.Add(N15.LastOrDefault() - Neerslagen[Neerslagen.Count - 3 - 1]);
                                                N10.Add(N10.LastOrDefault() - Neerslagen[Neerslagen.Count - 2 - 1]);
                                            }
                                            else if (Neerslagen.Count > 3)
                                            {
                                                N1440.Add(N1440.LastOrDefault());
                                                N720.Add(N720.LastOrDefault());
                                                N360.Add(N360.LastOrDefault());
                                                N180.Add(N180.LastOrDefault());
                                                N60.Add(N60.LastOrDefault());
                                                N15.Add(N15.LastOrDefault() - Neerslagen[Neerslagen.Count - 3 - 1]);
                                                N10.Add(N10.LastOrDefault() - Neerslagen[Neerslagen.Count - 2 - 1]);
                                            }
                                            else if (Neerslagen.Count > 2)
                                            {
                                                N1440.Add(N1440.LastOrDefault());
                                                N720.Add(N720.LastOrDefault());
                                                N360.Add(N360.LastOrDefault());
                                                N180.Add(N180.LastOrDefault());
                                                N60.Add(N60.LastOrDefault());
                                                N15.Add(N15.LastOrDefault());
                                                N10.Add(N10.LastOrDefault() - Neerslagen[Neerslagen.Count - 2 - 1]);
                                            }
                                            else if (Neerslagen.Count.Equals(0))
                                            {
                                                N1440.Add(0);
                                                N720.Add(0);
                                                N360.Add(0);
                                                N180.Add(0);
                                                N60.Add(0);
                                                N15.Add(0);
                                                N10.Add(0);
                                            }
                                            else
                                            {
                                                // Count is 1 or 2 here, and no window has lost a
                                                // value yet, so every sum carries forward unchanged.
                                                N1440.Add(N1440.LastOrDefault());
                                                N720.Add(N720.LastOrDefault());
                                                N360.Add(N360.LastOrDefault());
                                                N180.Add(N180.LastOrDefault());
                                                N60.Add(N60.LastOrDefault());
                                                N15.Add(N15.LastOrDefault());
                                                N10.Add(N10.LastOrDefault());
                                            }
                                        }

                                        // Advances even for skipped steps, keeping VakStap in line
                                        // with the run of zeros.
                                        VakStap = VakStap.AddMinutes(RadarStap);
                                    }
                                }
                                else
                                {
                                    if (VakStap >= DatumBegin && VakStap < DatumEind)
                                    {
                                        Neerslagen.Add(Waarde);

                                        // Each Nw list holds the sum of the last w values, where w
                                        // is 2, 3, 12, 36, 72, 144 or 288 steps (10 to 1440
                                        // minutes). A full window adds Waarde and subtracts
                                        // Neerslagen[Count - w - 1], the value that just dropped
                                        // out. The cascade picks which windows are full. For the
                                        // values 1, 2, 3, N10 goes 1, 3, 3 + 3 - 1 = 5.
                                        if (Neerslagen.Count > 288)
                                        {
                                            N1440.Add(N1440.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 288 - 1]);
                                            N720.Add(N720.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 144 - 1]);
                                            N360.Add(N360.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 72 - 1]);
                                            N180.Add(N180.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 36 - 1]);
                                            N60.Add(N60.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 12 - 1]);
                                            N15.Add(N15.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 3 - 1]);
                                            N10.Add(N10.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 2 - 1]);
                                        }
                                        else if (Neerslagen.Count > 144)
                                        {
                                            // Count is 145 to 288, so the 1440 window is not yet
                                            // full and only accumulates.
                                            N1440.Add(N1440.LastOrDefault() + Waarde);
                                            N720.Add(N720.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 144 - 1]);
                                            N360.Add(N360.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 72 - 1]);
                                            N180.Add(N180.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 36 - 1]);
                                            N60.Add(N60.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 12 - 1]);
                                            N15.Add(N15.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 3 - 1]);
                                            N10.Add(N10.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 2 - 1]);
                                        }
                                        else if (Neerslagen.Count > 72)
                                        {
                                            N1440.Add(N1440.LastOrDefault() + Waarde);
                                            N720.Add(N720.LastOrDefault() + Waarde);
                                            N360.Add(N360.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 72 - 1]);
                                            N180.Add(N180.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 36 - 1]);
                                            N60.Add(N60.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 12 - 1]);
                                            N15.Add(N15.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 3 - 1]);
                                            N10.Add(N10.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 2 - 1]);
                                        }
                                        else if (Neerslagen.Count > 36)
                                        {
                                            N1440.Add(N1440.LastOrDefault() + Waarde);
                                            N720.Add(N720.LastOrDefault() + Waarde);
                                            N360.Add(N360.LastOrDefault() + Waarde);
                                            N180.Add(N180.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 36 - 1]);
                                            N60.Add(N60.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 12 - 1]);
                                            N15.Add(N15.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 3 - 1]);
                                            N10.Add(N10.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 2 - 1]);
                                        }
                                        else if (Neerslagen.Count > 12)
                                        {
                                            N1440.Add(N1440.LastOrDefault() + Waarde);
                                            N720.Add(N720.LastOrDefault() + Waarde);
                                            N360.Add(N360.LastOrDefault() + Waarde);
                                            N180.Add(N180.LastOrDefault() + Waarde);
                                            N60.Add(N60.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 12 - 1]);
                                            N15.Add(N15.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 3 - 1]);
                                            N10.Add(N10.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 2 - 1]);
                                        }
                                        else if (Neerslagen.Count > 3)
                                        {
                                            N1440.Add(N1440.LastOrDefault() + Waarde);
                                            N720.Add(N720.LastOrDefault() + Waarde);
                                            N360.Add(N360.LastOrDefault() + Waarde);
                                            N180.Add(N180.LastOrDefault() + Waarde);
                                            N60.Add(N60.LastOrDefault() + Waarde);
                                            N15.Add(N15.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 3 - 1]);
                                            N10.Add(N10.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 2 - 1]);
                                        }
                                        else if (Neerslagen.Count > 2)
                                        {
                                            // Count is 3. The 10-minute window drops
                                            // Neerslagen[0], while the 15-minute window still
                                            // holds all three values.
                                            N1440.Add(N1440.LastOrDefault() + Waarde);
                                            N720.Add(N720.LastOrDefault() + Waarde);
                                            N360.Add(N360.LastOrDefault() + Waarde);
                                            N180.Add(N180.LastOrDefault() + Waarde);
                                            N60.Add(N60.LastOrDefault() + Waarde);
                                            N15.Add(N15.LastOrDefault() + Waarde);
                                            N10.Add(N10.LastOrDefault() + Waarde - Neerslagen[Neerslagen.Count - 2 - 1]);
                                        }
                                        else if (Neerslagen.Count.Equals(0))
                                        {
                                            N1440.Add(0);
                                            N720.Add(0);
                                            N360.Add(0);
                                            N180.Add(0);
                                            N60.Add(0);
                                            N15.Add(0);
                                            N10.Add(0);
                                        }
                                        else
                                        {
                                            // Count is 1 or 2. With an empty list, LastOrDefault
                                            // returns 0, so every sum starts at Waarde on the
                                            // first step.
                                            N1440.Add(N1440.LastOrDefault() + Waarde);
                                            N720.Add(N720.LastOrDefault() + Waarde);
                                            N360.Add(N360.LastOrDefault() + Waarde);
                                            N180.Add(N180.LastOrDefault() + Waarde);
                                            N60.Add(N60.LastOrDefault() + Waarde);
                                            N15.Add(N15.LastOrDefault() + Waarde);
                                            N10.Add(N10.LastOrDefault() + Waarde);
                                        }
                                    }

                                    VakStap = VakStap.AddMinutes(RadarStap);
                                }

                                // Moves once per token, not once per step, because a negative
                                // token covers several steps.
                                Teller++;
                            }

                            // A cell is added only after its whole series has been read. Any
                            // download or parse failure before this point leaves it out.
                            RadarVakken.Add(new RadarVak
                            {
                                Breedtegraad = Vaklengtegraad,
                                Lengtegraad = Vakbreedtegraad,
                                Neerslagen = Neerslagen,
                                N10 = N10,
                                N15 = N15,
                                N60 = N60,
                                N180 = N180,
                                N360 = N360,
                                N720 = N720,
                                N1440 = N1440
                            });
                        }
                        catch (WebException)
                        {
                        }

                        // Counts failed cells as well, so the progress still reaches 80/81 when
                        // every cell has been handled.
                        VakTeller++;
                    }
                }
            }

            return;
        }

        /// <summary>
        /// This runs on the thread that started the worker, here the UI thread, so it can close the
        /// dialog and add map children. The progress dialog is closed first, because two Metro
        /// dialogs cannot overlap; a failed load is reported before the cells read so far are drawn.
        /// </summary>
        private async void RadarVakkenLadenCompleet(object sender, RunWorkerCompletedEventArgs e)
        {
            await VoortgangsDialoog.CloseAsync();

            if (e.Error != null)
            {
                await DialogManager.ShowMessageAsync(this, "RADARGEGEVENS INLEZEN", "Er is een fout opgetreden bij het inlezen van radargegevens.", MessageDialogStyle.Affirmative, this.MetroDialogOptions);
            }

            // When no cells loaded, this still draws the outline and the mask.
            RadarTekenen(this, new EventArgs());
            return;
        }

        public async Task<ProgressDialogController> ShowProgressMessage(string title, string message, MessageDialogStyle dialogStyle)
        {
            // This is the window's own settings object, so the colour scheme set here also applies
            // to the error dialog later shown with MetroDialogOptions.
            MetroDialogSettings DialoogInstellingen = this.MetroDialogOptions;
            DialoogInstellingen.ColorScheme = MetroDialogColorScheme.Theme;
            // The dialog offers no cancel, and the worker has no cancellation, so the dialog stays
            // open until the completed handler closes it.
            bool Annuleerbaar = false;

            return await DialogManager.ShowProgressAsync(this, title, message, Annuleerbaar, DialoogInstellingen);
        }

        private void RadarDrag(object sender, MouseEventArgs e)
        {
            // Marking the drag handled stops the event from routing past this handler.
            e.Handled = true;
        }

        private void RadarScroll(object sender, MouseWheelEventArgs e)
        {
            // The same as RadarDrag, for the mouse wheel.
            e.Handled = true;
        }

        private void RadarZoom(object sender, MouseButtonEventArgs e)
        {
            // The same as RadarDrag, for mouse button presses.
            e.Handled = true;
        }

        private void TijdstipAanpassen(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Reads Tijdstip rather than the event's new value. For example, Tijdstip 12 shows
            // DatumBegin plus 60 minutes.
            RadarTijd.Content = DatumBegin.AddMinutes(RadarStap * Tijdstip).ToString("yyyy-MM-dd HH:mm");
            return;
        }

        private void FilterAanpassen(object sender, SelectionChangedEventArgs e)
        {
            // Assumes the sender is a TabControl. The first tab gives 0, and setting Filter
            // recolours every cell through its bindings.
            Filter = (sender as TabControl).SelectedIndex;
        }
    }

    public partial class MapPolygonExtended : MapPolygon
    {
        /// <summary>
        /// RadarTekenen uses this type for the cell squares and binds their fill through
        /// MapPolygonExtended.FillProperty.
        /// </summary>
        public MapPolygonExtended()
        {
            this.Loaded += new RoutedEventHandler(Available);
        }

        private void Available(object sender, RoutedEventArgs e)
        {
        }
    }
}
