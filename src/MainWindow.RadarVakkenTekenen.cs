/*
 * Drives the radar map in the main window, from the pointer tooltip to the per-cell drawing, time
 * marker, map-centre coordinates and rain gauge import. As the pointer moves, RadarDrag projects
 * its position into a polar stereographic grid and shows the cell's municipality and precipitation
 * value in a tooltip. RadarVakkenTekenen has the signature of a BackgroundWorker DoWork handler
 * and routes every UI change through Dispatcher.Invoke. It clears RadarLaag and adds one coloured
 * square per cell of each active municipality, with the colour chosen from histogram ranges.
 * Slider changes update a time label, the scroll position and a dashed marker on two canvases, and
 * map view changes write the centre back to the settings in several coordinate systems.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Maps.MapControl.WPF;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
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
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Runs for each mouse event over the search map and keeps the tooltip's position and text
        /// in step with the pointer. When Slot is true the event is marked handled so handlers
        /// further along the route don't act on it. The tooltip is still updated in that case,
        /// because the method does not return early.
        /// </summary>
        private void RadarDrag(object sender, MouseEventArgs e)
        {
            if (ViewModel.RadarInstellingen.Slot == true)
            {
                e.Handled = true;
            }

            if (RadarZoekKaartToolTip.IsOpen == false)
            {
                RadarZoekKaartToolTip.IsOpen = true;
            }

            // The pointer position is taken relative to RadarZoekKaart, so both the tooltip offset
            // and the geographic lookup use the map's own coordinates.
            Point PointerPosition = e.GetPosition(RadarZoekKaart);
            Location PointerLocation = RadarZoekKaart.ViewportPointToLocation(PointerPosition);

            // Places the tooltip 20 pixels to the right of the pointer so it does not sit under
            // the cursor.
            RadarZoekKaartToolTip.HorizontalOffset = PointerPosition.X + 20;
            RadarZoekKaartToolTip.VerticalOffset = PointerPosition.Y;

            DotSpatial.Projections.ProjectionInfo Wgs84 = DotSpatial.Projections.KnownCoordinateSystems.Geographic.World.WGS1984;
            // The ellipsoid axes are given in kilometres, so projected x and y come out in
            // kilometres and flooring them below gives one cell per kilometre.
            DotSpatial.Projections.ProjectionInfo Polar = DotSpatial.Projections.ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");
            Double[] xy = new Double[2];
            xy[0] = PointerLocation.Longitude;
            xy[1] = PointerLocation.Latitude;
            Double[] z = new Double[] { 0 };
            // ReprojectPoints overwrites xy in place with the projected values, in longitude then
            // latitude order. Only one point is converted, starting at index 0.
            DotSpatial.Projections.Reproject.ReprojectPoints(xy, z, Wgs84, Polar, 0, 1);

            // The axes are swapped: VakX comes from projected y and VakY from projected x. For
            // example, y = -3800.4 gives -150.4, its absolute value 150.4 and VakX 150, while x =
            // 120.7 gives VakY 120. A negative x such as -0.3 floors to -1.
            int VakX = (int)Math.Floor(Math.Abs(xy[1] + 3650));
            int VakY = (int)Math.Floor(xy[0]);

            // Picks the first municipality whose cell list holds this X and Y. The result is null
            // when no municipality has the cell, and that case shows "Buitenland".
            Gemeente GemeenteActief = ViewModel.Gemeenten.Where(Parameter => Parameter.RadarVakken.Where(SubParameter => SubParameter.X.Equals(VakX) && SubParameter.Y.Equals(VakY)).Count() > 0).FirstOrDefault();
            if (GemeenteActief != null)
            {
                // Cannot be null here, because the query above only matched a municipality that
                // holds this cell.
                RadarVak GemeenteVak = GemeenteActief.RadarVakken.Where(Parameter => Parameter.X.Equals(VakX) && Parameter.Y.Equals(VakY)).FirstOrDefault();

                // Builds a header with XY on the first line and the municipality on the second.
                // Kern is added in parentheses only when it has visible text.
                String XYWaarde = GemeenteVak.XY;
                XYWaarde += Environment.NewLine;
                XYWaarde += GemeenteVak.Gemeente;

                if (!String.IsNullOrWhiteSpace(GemeenteVak.Kern))
                {
                    XYWaarde += " (" + GemeenteVak.Kern + ")";
                }

                ViewModel.RadarInstellingen.ToolTipHeader = XYWaarde;
            }
            else
            {
                ViewModel.RadarInstellingen.ToolTipHeader = "Buitenland";
            }

            // The value lookup uses the radar settings' own cell list, not the municipality's. A
            // cell can therefore show a value while the header says "Buitenland", and the reverse.
            // The value is cleared first, so a cell without data shows none.
            ViewModel.RadarInstellingen.ToolTip = string.Empty;
            RadarVak OpgezochtVak = ViewModel.RadarInstellingen.RadarVakken.Where(Parameter => Parameter.X.Equals(VakX) && Parameter.Y.Equals(VakY)).FirstOrDefault();
            if (OpgezochtVak != null)
            {
                if (OpgezochtVak.Neerslagen != null)
                {
                    Double NeerslagWaarde = 0;

                    // The values act as window lengths in minutes for ZoekFilter indices 0 to 8,
                    // because the per-hour conversion below multiplies by 60 divided by the entry.
                    List<double> NeerslagFactor = new List<double>();
                    NeerslagFactor.Add(5);
                    NeerslagFactor.Add(10);
                    NeerslagFactor.Add(15);
                    NeerslagFactor.Add(30);
                    NeerslagFactor.Add(60);
                    NeerslagFactor.Add(180);
                    NeerslagFactor.Add(360);
                    NeerslagFactor.Add(720);
                    NeerslagFactor.Add(1440);

                    // ZoekFilter selects the series: 0 reads Neerslagen, and 1 to 8 read N10
                    // through N1440. Tijdstip selects the time step within that series. Any other
                    // filter value leaves the value at 0.
                    switch (ViewModel.RadarInstellingen.ZoekFilter)
                    {
                        case 0:
                            NeerslagWaarde = OpgezochtVak.Neerslagen[ViewModel.RadarInstellingen.Tijdstip];
                            break;
                        case 1:
                            NeerslagWaarde = OpgezochtVak.N10[ViewModel.RadarInstellingen.Tijdstip];
                            break;
                        case 2:
                            NeerslagWaarde = OpgezochtVak.N15[ViewModel.RadarInstellingen.Tijdstip];
                            break;
                        case 3:
                            NeerslagWaarde = OpgezochtVak.N30[ViewModel.RadarInstellingen.Tijdstip];
                            break;
                        case 4:
                            NeerslagWaarde = OpgezochtVak.N60[ViewModel.RadarInstellingen.Tijdstip];
                            break;
                        case 5:
                            NeerslagWaarde = OpgezochtVak.N180[ViewModel.RadarInstellingen.Tijdstip];
                            break;
                        case 6:
                            NeerslagWaarde = OpgezochtVak.N360[ViewModel.RadarInstellingen.Tijdstip];
                            break;
                        case 7:
                            NeerslagWaarde = OpgezochtVak.N720[ViewModel.RadarInstellingen.Tijdstip];
                            break;
                        case 8:
                            NeerslagWaarde = OpgezochtVak.N1440[ViewModel.RadarInstellingen.Tijdstip];
                            break;
                        default:
                            break;
                    }

                    // Stored values are scaled down by 10000 before display, so a stored 25000
                    // shows as 2.50 mm.
                    NeerslagWaarde = NeerslagWaarde / 10000;

                    if (ViewModel.RadarInstellingen.Eenheid.Equals(1))
                    {
                        // With Eenheid 1 the amount is turned into a rate per hour. With
                        // ZoekFilter 2 (15 minutes), 2.5 mm becomes 2.5 × 60 / 15 = 10 mm/h. The
                        // divisor is a double, so 60 / 1440 keeps its fraction.
                        NeerslagWaarde = NeerslagWaarde * (60 / NeerslagFactor[ViewModel.RadarInstellingen.ZoekFilter]);
                    }

                    // The "F" format gives two decimals, and the invariant culture always writes a
                    // dot as the decimal separator.
                    ViewModel.RadarInstellingen.ToolTip = NeerslagWaarde.ToString("F", CultureInfo.InvariantCulture) + " mm";
                    if (ViewModel.RadarInstellingen.Eenheid.Equals(1))
                    {
                        ViewModel.RadarInstellingen.ToolTip = ViewModel.RadarInstellingen.ToolTip + "/h";
                    }
                }
            }
        }

        /// <summary>
        /// Swallows mouse-wheel events while Slot is true, so other handlers on the route see them
        /// as handled.
        /// </summary>
        private void RadarScroll(object sender, MouseWheelEventArgs e)
        {
            if (ViewModel.RadarInstellingen.Slot == true)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Marks this mouse-button event as handled while Slot is true, in the same way as
        /// RadarScroll and RadarDrag.
        /// </summary>
        private void RadarZoom(object sender, MouseButtonEventArgs e)
        {
            if (ViewModel.RadarInstellingen.Slot == true)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Rebuilds the radar layer on a worker thread. Each UI step is sent synchronously to the
        /// UI thread through Dispatcher.Invoke, while the loops over ViewModel collections run on
        /// the worker thread.
        /// </summary>
        private void RadarVakkenTekenen(object sender, DoWorkEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                // The path resolves against the DataContext the rectangle inherits once it is
                // added to RadarLaag. This makes the background's opacity follow
                // RadarInstellingen.Opacity.
                Binding BindingBackground = new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.Opacity"),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                // Removes every element from the previous drawing, so redrawing does not stack new
                // squares on old ones.
                RadarLaag.Children.Clear();

                Rectangle Achtergrond = new Rectangle
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Fill = Brushes.White
                };

                Achtergrond.SetBinding(Rectangle.OpacityProperty, BindingBackground);

                // A Z-index of -1 keeps the white background behind every cell square added
                // afterwards.
                System.Windows.Controls.Panel.SetZIndex(Achtergrond, -1);
                RadarLaag.Children.Add(Achtergrond);
            });

            // Gathers histogram events across all active municipalities. The per-cell loop filters
            // them again by the current municipality.
            ObservableCollection<HistogramGebeurtenis> GebeurtenissenGemeenten = new ObservableCollection<HistogramGebeurtenis>();

            foreach (Gemeente Gemeente in ViewModel.Gemeenten.Where(Parameter => Parameter.Actief))
            {
                // One VakGemeente is shared by every cell of this municipality and is passed to
                // each VakTekening.
                VakGemeente VakGemeente = new VakGemeente { Gemeente = Gemeente, Venster = this };
                foreach (Histogram Histogram in ViewModel.RadarInstellingen.Histogrammen)
                {
                    // An event belongs to the municipality when its AbsX equals any of the four RD
                    // fields.
                    foreach (HistogramGebeurtenis Gebeurtenis in Histogram.HistogramOverzicht.Where(Parameter => Parameter.AbsX.Equals(Gemeente.RDX)  || Parameter.AbsX.Equals(Gemeente.RDXOpt2) || Parameter.AbsX.Equals(Gemeente.RDXOpt3) || Parameter.AbsX.Equals(Gemeente.RDXOpt4)))
                    {
                        GebeurtenissenGemeenten.Add(Gebeurtenis);
                    }
                }

                foreach (RadarVak Vak in Gemeente.RadarVakken)
                {
                    // The cell's own polygon, coloured live from its histogram events.
                    Dispatcher.Invoke(new Action(new VakTekening { Vak = Vak, VakGemeente = VakGemeente }.TekenVakgebied));
                    // A second synchronous UI call per cell draws the square, records the cell's
                    // values and updates the municipality's statistics.
                    Dispatcher.Invoke(() =>
                    {
                        // RDXVak shifts X by 3650, and RDYVak uses Y unchanged. Both feed the
                        // position formula below.
                        Int32 RDXVak = (Int32)Vak.X + 3650;
                        Int32 RDYVak = (Int32)Vak.Y;

                        Brush VakVeld;
                        Brush TekstVeld;

                        // The cell's ARGB starts as the base colour, with Blus as the alpha
                        // channel. An alpha of 0 is drawn light gray instead of fully transparent.
                        if (Vak.Blus == 0)
                        {
                            VakVeld = Brushes.LightGray;
                        }
                        else
                        {
                            VakVeld = new SolidColorBrush(Color.FromArgb((Byte)Vak.Blus, (Byte)Vak.Rood, (Byte)Vak.Groen, (Byte)Vak.Blauw));
                        }

                        TekstVeld = Brushes.Black;
                        Double VakWaarde = 0;
                        Double BronWaarde = 0;

                        // This is the same minute table as in RadarDrag, indexed by ZoekFilter.
                        List<double> NeerslagFactor = new List<double>();
                        NeerslagFactor.Add(5);
                        NeerslagFactor.Add(10);
                        NeerslagFactor.Add(15);
                        NeerslagFactor.Add(30);
                        NeerslagFactor.Add(60);
                        NeerslagFactor.Add(180);
                        NeerslagFactor.Add(360);
                        NeerslagFactor.Add(720);
                        NeerslagFactor.Add(1440);

                        // When the cell has no Neerslagen, VakWaarde stays 0 and no series is
                        // read.
                        if (Vak.Neerslagen != null)
                        {
                            switch (ViewModel.RadarInstellingen.ZoekFilter)
                            {
                                case 0:
                                    VakWaarde = Vak.Neerslagen[ViewModel.RadarInstellingen.Tijdstip];
                                    break;
                                case 1:
                                    VakWaarde = Vak.N10[ViewModel.RadarInstellingen.Tijdstip];
                                    break;
                                case 2:
                                    VakWaarde = Vak.N15[ViewModel.RadarInstellingen.Tijdstip];
                                    break;
                                case 3:
                                    VakWaarde = Vak.N30[ViewModel.RadarInstellingen.Tijdstip];
                                    break;
                                case 4:
                                    VakWaarde = Vak.N60[ViewModel.RadarInstellingen.Tijdstip];
                                    break;
                                case 5:
                                    VakWaarde = Vak.N180[ViewModel.RadarInstellingen.Tijdstip];
                                    break;
                                case 6:
                                    VakWaarde = Vak.N360[ViewModel.RadarInstellingen.Tijdstip];
                                    break;
                                case 7:
                                    VakWaarde = Vak.N720[ViewModel.RadarInstellingen.Tijdstip];
                                    break;
                                case 8:
                                    VakWaarde = Vak.N1440[ViewModel.RadarInstellingen.Tijdstip];
                                    break;
                                default:
                                    break;
                            }

                            VakWaarde = VakWaarde / 10000;

                            if (ViewModel.RadarInstellingen.Eenheid.Equals(1))
                            {
                                VakWaarde = VakWaarde * (60 / NeerslagFactor[ViewModel.RadarInstellingen.ZoekFilter]);
                            }
                        }

                        // BronWaarde converts a per-hour value back to the amount over the window,
                        // so histogram ranges are always compared in mm per window. For example,
                        // 10 mm/h over 15 minutes gives 10 × 15 / 60 = 2.5.
                        BronWaarde = VakWaarde;

                        if (ViewModel.RadarInstellingen.Eenheid.Equals(1))
                        {
                            BronWaarde = BronWaarde * NeerslagFactor[ViewModel.RadarInstellingen.ZoekFilter] / 60;
                        }

                        // Both values are stored on the cell, so what is shown and what is
                        // compared against the histograms stay available after drawing.
                        Vak.RealWaarde = VakWaarde;
                        Vak.RealBron = BronWaarde;

                        // For each matching event, the first range that holds RealBron (with both
                        // ends inclusive) sets the colour. The break only leaves the inner loop,
                        // so a later matching event overrides an earlier one and the last match
                        // wins.
                        foreach (HistogramGebeurtenis Gebeurtenis in GebeurtenissenGemeenten.Where(Parameter => Parameter.AbsX.Equals(Gemeente.RDX) || Parameter.AbsX.Equals(Gemeente.RDXOpt2) || Parameter.AbsX.Equals(Gemeente.RDXOpt3) || Parameter.AbsX.Equals(Gemeente.RDXOpt4)))
                        {
                            foreach (HistogramInstellingen Waarde in Gebeurtenis.HistogramWaarden.Where(Parameter => Vak.RealBron <= Parameter.MaxWaarde && Vak.RealBron >= Parameter.MinWaarde))
                            {
                                if (Waarde.Blus == 0)
                                {
                                    VakVeld = Brushes.LightGray;
                                }
                                else
                                {
                                    VakVeld = new SolidColorBrush(Color.FromArgb((Byte)Waarde.Blus, (Byte)Waarde.Rood, (Byte)Waarde.Groen, (Byte)Waarde.Blauw));
                                }

                                TekstVeld = Brushes.Black;
                                break;
                            }
                        }

                        // The minimum and maximum per ZoekFilter are tracked on Vak.Neerslag, not
                        // on the scaled VakWaarde.
                        if (Vak.Neerslag < Gemeente.ZoekFilterMinimaal[ViewModel.RadarInstellingen.ZoekFilter])
                        {
                            Gemeente.ZoekFilterMinimaal[ViewModel.RadarInstellingen.ZoekFilter] = Vak.Neerslag;
                        }

                        if (Vak.Neerslag > Gemeente.ZoekFilterMaximaal[ViewModel.RadarInstellingen.ZoekFilter])
                        {
                            Gemeente.ZoekFilterMaximaal[ViewModel.RadarInstellingen.ZoekFilter] = Vak.Neerslag;
                        }

                        if (Vak.Neerslagen != null)
                        {
                            // Adds VakWaarde to a running total. No division takes place here, and
                            // cells without data add nothing.
                            Gemeente.ZoekFilterGemiddelde[ViewModel.RadarInstellingen.ZoekFilter] += VakWaarde;
                        }

                        try
                        {
                            // Each square sits in its own Canvas so that MapLayer.SetPosition can
                            // anchor it at a map location.
                            Canvas VakkenSelectie = new Canvas();

                            // 2400 / 256 is integer division, so the square is 9 by 9 units.
                            Rectangle Vlak = new Rectangle
                            {
                                HorizontalAlignment = HorizontalAlignment.Left,
                                VerticalAlignment = VerticalAlignment.Top,
                                Width = 2400 / 256,
                                Height = 2400 / 256,
                                Fill = VakVeld
                            };
                            // The divisors are integer divisions: 2400 / 56 gives 42 and 2400 /
                            // 134 gives 17. Rows are counted down from 2399, so a larger RDYVak
                            // gives a lower latitude. The 0.0001 offset keeps a zero index from
                            // producing an exact boundary value.
                            Location Punt = new Location
                            {
                                Latitude = ((2400 - 1 - RDYVak + 0.0001) / (2400 / 56)) + 49,
                                Longitude = ((RDXVak + 0.0001) / (2400 / 134)) + 50,
                            };
                            MapLayer.SetPosition(VakkenSelectie, Punt);
                            VakkenSelectie.Children.Add(Vlak);
                            RadarLaag.Children.Add(VakkenSelectie);

                            // When RadarCellen is on, a dashed outline is added on top of the
                            // square. Its size is SchaalX and SchaalY divided by 2400, minus room
                            // for the 0.3 stroke on both sides, and it is offset by a millionth of
                            // a degree.
                            if (ViewModel.RadarInstellingen.RadarCellen == true)
                            {
                                Canvas CelSelectie = new Canvas();
                                Rectangle Cel = new Rectangle
                                {
                                    HorizontalAlignment = HorizontalAlignment.Left,
                                    VerticalAlignment = VerticalAlignment.Top,
                                    Width = ViewModel.RadarInstellingen.SchaalX / 2400 - (0.3 * 2) / 2400,
                                    Height = ViewModel.RadarInstellingen.SchaalY / 2400 - (0.3 * 2) / 2400,
                                    Stroke = Brushes.Black,
                                    StrokeThickness = 0.3,
                                    StrokeDashArray = { 4, 20 },
                                    StrokeDashCap = PenLineCap.Round
                                };
                                // Aliased edges keep the thin dashed outline from being blurred by
                                // anti-aliasing.
                                RenderOptions.SetEdgeMode(Cel, EdgeMode.Aliased);
                                Location PuntCel = new Location
                                {
                                    Latitude = ((2400 - 1 - RDYVak + 0.0001)/(2400/56)) + 49.000001,
                                    Longitude = ((RDXVak + 0.0001)/(2400/134)) + 50.000001,
                                };
                                MapLayer.SetPosition(CelSelectie, PuntCel);
                                CelSelectie.Children.Add(Cel);

                                MapLayer.SetZIndex(CelSelectie, 0);
                                RadarLaag.Children.Add(CelSelectie);
                            }
                        }
                        catch (Exception)
                        {
                            // A failure while building one cell's shapes is swallowed, and drawing
                            // continues with the next cell. The code only breaks into the debugger
                            // when one is attached.
                            if (Debugger.IsAttached)
                            {
                                Debugger.Break();
                            }
                        }

                        // A cell without precipitation data gets an extra overlay. The outline is
                        // white by default and black when ZonderLijnen is on.
                        if (Vak.Neerslagen == null)
                        {
                            TekstVeld = Brushes.White;

                            if (ViewModel.RadarInstellingen.ZonderLijnen == true)
                            {
                                TekstVeld = Brushes.Black;
                            }

                            // The scale element's current height decides below whether the icon is
                            // drawn. The fill is black when AchtergrondTint is 2 or ZonderLijnen
                            // is set, and white otherwise.
                            Double Duimafstand = RadarVakkenSchaal.ActualHeight;
                            Brush Duim = Brushes.White;

                            if (ViewModel.RadarInstellingen.AchtergrondTint == 2)
                            {
                                Duim = Brushes.Black;
                            }

                            if (ViewModel.RadarInstellingen.ZonderLijnen == true)
                            {
                                Duim = Brushes.Black;
                            }

                            Canvas DuimSelectie = new Canvas();
                            Rectangle Velden = new Rectangle
                            {
                                HorizontalAlignment = HorizontalAlignment.Left,
                                VerticalAlignment = VerticalAlignment.Top,
                                Width = ViewModel.RadarInstellingen.SchaalX / 2400 - (0.3 * 2) / 2400,
                                Height = ViewModel.RadarInstellingen.SchaalY / 2400 - (0.3 * 2) / 2400,
                                Fill = Duim,
                                Stroke = TekstVeld,
                                StrokeThickness = 0.3,
                                StrokeDashArray = { 4, 20 },
                                StrokeDashCap = PenLineCap.Round
                            };

                            Location DuimPunt = new Location
                            {
                                Latitude = ((2400 - 1 - RDYVak + 0.0001) / (2400 / 56)) + 49.000001,
                                Longitude = ((RDXVak + 0.0001) / (2400 / 134)) + 50.000001
                            };

                            RenderOptions.SetEdgeMode(Velden, EdgeMode.Aliased);
                            DuimSelectie.Children.Add(Velden);

                            // The icon is only added when the scale element is taller than 4
                            // pixels. Otherwise the overlay is just the filled rectangle.
                            if (Duimafstand > 4)
                            {
                                System.Windows.Controls.Image DuimPictogram = new System.Windows.Controls.Image()
                                {
                                    HorizontalAlignment = HorizontalAlignment.Left,
                                    VerticalAlignment = VerticalAlignment.Top,
                                    Width = ViewModel.RadarInstellingen.SchaalX / 2400 - (0.3 * 2) / 2400,
                                    Height = ViewModel.RadarInstellingen.SchaalY / 2400 - (0.3 * 2) / 2400,
                                    Source = new BitmapImage(new Uri(@"/ValneMex;component/Resources/Dashboard.png", UriKind.Relative))
                                };
                                RenderOptions.SetEdgeMode(DuimPictogram, EdgeMode.Aliased);
                                DuimSelectie.Children.Add(DuimPictogram);
                            }

                            MapLayer.SetPosition(DuimSelectie, DuimPunt);
                            // A Z-index of 2 puts the overlay above the cell outlines, which use
                            // 0.
                            MapLayer.SetZIndex(DuimSelectie, 2);
                            RadarLaag.Children.Add(DuimSelectie);
                        }

                        // Asks WPF to re-evaluate MapProjectionProperty on RadarLaag after each
                        // cell has been added.
                        RadarLaag.InvalidateProperty(MapLayer.MapProjectionProperty);
                    });
                }
            }
        }

        /// <summary>
        /// Runs when the drawing worker finishes and closes the progress dialog. The returned task
        /// is not awaited.
        /// </summary>
        private void RadarVakkenTekenenCompleet(object sender, RunWorkerCompletedEventArgs e)
        {
            VoortgangsDialoog.CloseAsync();
        }

        private void RadarTijdstipAanpassen(object sender, RoutedPropertyChangedEventArgs<Double> e)
        {
            // Each Tijdstip step is 5 minutes after DatumBegin, so Tijdstip 12 shows a time one
            // hour later. The " UTC" suffix is fixed text.
            RadarTijd.Content = ViewModel.RadarInstellingen.DatumBegin.AddMinutes(5 * ViewModel.RadarInstellingen.Tijdstip).ToString("yyyy-MM-dd HH:mm") + " UTC";

            // Scrolls in proportion to the slider, so a value of 50 with a Maximum of 100 scrolls
            // to half the scrollable width.
            RadarScrollViewer.ScrollToHorizontalOffset(e.NewValue / RadarTijdSlider.Maximum * RadarScrollViewer.ScrollableWidth);

            TijdMaskerTekenen(RadarVerloopCanvas);
            TijdMaskerTekenen(RegenmeterVerloopCanvas);
        }

        /// <summary>
        /// Redraws the dashed vertical time marker on a canvas. Existing Polylines are collected
        /// first and removed afterwards, because changing Children while enumerating it would
        /// throw. The exact type check leaves subclasses in place.
        /// </summary>
        private void TijdMaskerTekenen(Canvas ActieveCanvas)
        {
            List<UIElement> RemoveLijnen = new List<UIElement>();

            foreach (UIElement LijnSelectie in ActieveCanvas.Children)
            {
                if (LijnSelectie.GetType().Equals(typeof(Polyline)))
                {
                    RemoveLijnen.Add(LijnSelectie);
                }
            }

            foreach (UIElement LijnSelectie in RemoveLijnen)
            {
                ActieveCanvas.Children.Remove(LijnSelectie);
            }

            // A canvas that has not been laid out yet reports a size of 0. In that case the old
            // marker is removed and no new one is drawn.
            if (ActieveCanvas.ActualWidth > 0 && ActieveCanvas.ActualHeight > 0)
            {
                Double CanvasWidth = ActieveCanvas.ActualWidth;
                Double CanvasHeight = ActieveCanvas.ActualHeight;

                PointCollection Maskerlijn = new PointCollection();
                // The number of steps is the minutes from DatumBegin to the end of DatumEind's
                // day, divided by 5. With a one-day range there are 288 steps, so Tijdstip 143
                // lands at 143.5 / 288, about 0.498 of the width. The +0.5 centres the line in its
                // step.
                Maskerlijn.Add(new Point { X = (ViewModel.RadarInstellingen.Tijdstip + 0.5) / ((ViewModel.RadarInstellingen.DatumEind.AddDays(1) - ViewModel.RadarInstellingen.DatumBegin).TotalMinutes / 5) * CanvasWidth, Y = 0 });
                Maskerlijn.Add(new Point { X = (ViewModel.RadarInstellingen.Tijdstip + 0.5) / ((ViewModel.RadarInstellingen.DatumEind.AddDays(1) - ViewModel.RadarInstellingen.DatumBegin).TotalMinutes / 5) * CanvasWidth, Y = CanvasHeight });

                Polyline Maskerselectie = new Polyline
                {
                    Points = Maskerlijn,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    Stroke = Brushes.Black,
                    StrokeThickness = 1,
                    StrokeDashArray = {4, 4}
                };

                RenderOptions.SetEdgeMode(Maskerselectie, EdgeMode.Aliased);
                ActieveCanvas.Children.Add(Maskerselectie);
            }
        }

        /// <summary>
        /// Sets the Theme colour scheme on the window's shared MetroDialogOptions, then shows a
        /// progress dialog that cannot be cancelled. The setting stays on the options object until
        /// the next call changes it.
        /// </summary>
        public async Task<ProgressDialogController> ShowProgressMessage(String title, String message)
        {
            MetroWindow metroWindow = this;
            metroWindow.MetroDialogOptions.ColorScheme = MetroDialogColorScheme.Theme;
            return await DialogManager.ShowProgressAsync(metroWindow, title, message, false, metroWindow.MetroDialogOptions);
        }

        /// <summary>
        /// Same as ShowProgressMessage but with the Accented scheme. Because both write to the same
        /// options object, the last call decides the colours of later dialogs.
        /// </summary>
        public async Task<ProgressDialogController> ShowProgressMessageAlt(String title, String message)
        {
            MetroWindow metroWindow = this;
            metroWindow.MetroDialogOptions.ColorScheme = MetroDialogColorScheme.Accented;
            return await DialogManager.ShowProgressAsync(metroWindow, title, message, false, metroWindow.MetroDialogOptions);
        }

        /// <summary>
        /// RadarOverride stops re-entry: it is true while the settings are written and reset at the
        /// end, so updates triggered by those writes skip this block.
        /// </summary>
        private void RadarZoekKaart_ViewChangeEnd(object sender, MapEventArgs e)
        {
            if (RadarOverride == false)
            {
                RadarOverride = true;

                ViewModel.RadarInstellingen.Breedtegraad = RadarZoekKaart.Center.Latitude.ToString(CultureInfo.InvariantCulture);
                ViewModel.RadarInstellingen.Lengtegraad = RadarZoekKaart.Center.Longitude.ToString(CultureInfo.InvariantCulture);

                DotSpatial.Projections.ProjectionInfo Wgs84 = DotSpatial.Projections.KnownCoordinateSystems.Geographic.World.WGS1984;
                // Two projections of the same centre. Rd gives the rounded RDX and RDY. Polar is the
                // radar grid, turned into cell indices with the same 3650 shift and floor as in
                // RadarDrag.
                DotSpatial.Projections.ProjectionInfo Rd = DotSpatial.Projections.ProjectionInfo.FromProj4String("+proj=sterea +lat_0=52.15616055555555 +lon_0=5.38763888888889 +k=0.9999079 +x_0=155000 +y_0=463000 +ellps=bessel +towgs84=565.4171,50.3319,465.5524,-0.398957,0.343988,-1.87740,4.0725 +units=m +no_defs");
                // Rd is an oblique stereographic projection on the Bessel ellipsoid in metres,
                // with a datum shift from WGS84. Polar is the same km-based grid that RadarDrag
                // uses.
                DotSpatial.Projections.ProjectionInfo Polar = DotSpatial.Projections.ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");

                // The strings were just written with the invariant culture, so they parse back to
                // the map centre. A failed parse would leave 0 and is not checked.
                Double.TryParse(ViewModel.RadarInstellingen.Breedtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out Double LatZoom);
                Double.TryParse(ViewModel.RadarInstellingen.Lengtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out Double LngZoom);

                Double[] xy = new Double[2];
                xy[0] = LngZoom;
                xy[1] = LatZoom;
                Double[] z = new Double[] { 0 };
                DotSpatial.Projections.Reproject.ReprojectPoints(xy, z, Wgs84, Rd, 0, 1);

                Double[] xyPolar = new Double[2];
                xyPolar[0] = LngZoom;
                xyPolar[1] = LatZoom;
                Double[] zPolar = new Double[] { 0 };
                DotSpatial.Projections.Reproject.ReprojectPoints(xyPolar, zPolar, Wgs84, Polar, 0, 1);

                // RDX and RDY are rounded to whole metres. VakX and VakY use the same shift,
                // absolute value, floor and axis swap as RadarDrag, so the fields match the cell
                // the tooltip reports.
                ViewModel.RadarInstellingen.RDX = ((Int32)Math.Round(xy[0])).ToString();
                ViewModel.RadarInstellingen.RDY = ((Int32)Math.Round(xy[1])).ToString();
                ViewModel.RadarInstellingen.VakX = ((Int32)Math.Floor(Math.Abs(xyPolar[1] + 3650))).ToString();
                ViewModel.RadarInstellingen.VakY = ((Int32)Math.Floor(xyPolar[0])).ToString();

                RadarOverride = false;
            }
        }

        /// <summary>
        /// RadarActief is true while a mouse button is held on the map.
        /// </summary>
        private void RadarMouseDown(object sender, MouseButtonEventArgs e)
        {
            RadarActief = true;
        }

        private void RadarMouseUp(object sender, MouseButtonEventArgs e)
        {
            RadarActief = false;
        }

        /// <summary>
        /// Leaving the map closes the tooltip and clears RadarActief, which covers a button
        /// released outside the map.
        /// </summary>
        private void RadarMouseLeave(object sender, MouseEventArgs e)
        {
            RadarZoekKaartToolTip.IsOpen = false;
            RadarActief = false;
        }

        /// <summary>
        /// Lets the user pick an Excel file of rain gauge data and hands it to a background worker
        /// for import.
        /// </summary>
        private async void RegenmeterImporteren(object sender, RoutedEventArgs e)
        {
            OpenFileDialog RegenmeterBestand = new OpenFileDialog
            {
                Filter = "Excel (*.xlsx)|*.xlsx|Excel 97-2003 (*.xls)|*.xls"
            };

            // ShowDialog returns a nullable bool, and a cancelled dialog gives false, so nothing
            // is cleared or imported.
            if ((Boolean)RegenmeterBestand.ShowDialog())
            {
                // Both the source values and the derived values are cleared before import, so old
                // and new data are not mixed.
                ViewModel.RadarInstellingen.RegenmeterWaardenBron.Clear();
                ViewModel.RadarInstellingen.RegenmeterWaarden.Clear();
                
                // The dialog is kept in VoortgangsDialoog so a completion handler can close it.
                VoortgangsDialoog = await ShowProgressMessage("IMPORTEREN", "Bezig met het importeren vanuit Excel.");
                BackgroundWorker Regenmeterworker = new BackgroundWorker
                {
                    WorkerReportsProgress = false
                };

                Regenmeterworker.DoWork += ImporteerRegenmeter;
                Regenmeterworker.RunWorkerCompleted += ImporteerRegenmeterCompleet;
                // The chosen file name is passed as the worker's argument. The import itself runs
                // in ImporteerRegenmeter, off the UI thread.
                Regenmeterworker.RunWorkerAsync(RegenmeterBestand.FileName);
            }
        }
    }
}
