/*
 * Shows a map of the radar grid around a location and colours each grid cell by how closely its
 * rainfall matches the gauge readings. WindowLoaded projects the radar centre into a north-polar
 * stereographic grid, derives the four grid corners from it and builds the border line and a
 * translucent mask, then calls RadarTekenen. RadarTekenen redraws the whole map layer from the
 * view model's cells and gauge readings, and ends by outlining the centre cell and the selected
 * cell. The Hoeken, Rand and Masker collections are filled once at load and reused on every
 * redraw, so WindowLoaded must run before RadarTekenen.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Input;
using System.Linq;
using MahApps.Metro.Controls;
using Microsoft.Maps.MapControl.WPF;
using DotSpatial.Projections;
using System.Globalization;
using System;

namespace ValneMex
{
    /// <summary>
    /// Interaction logic for BedekkingFactor.xaml
    /// </summary>
    public partial class BedekkingFactor : MetroWindow
    {
        /// <summary>
        /// Taken from the window's DataContext at load; every drawing and key handler reads its
        /// settings from it.
        /// </summary>
        private ViewModel ViewModel;
        /// <summary>
        /// The four grid corners in the order RadarBegin, RadarEind, HoekNE, HoekNW; the mask
        /// refers to them by index 0 to 3.
        /// </summary>
        private List<Location> Hoeken = new List<Location>();
        /// <summary>
        /// The same corners with the first repeated at the end, so the polyline drawn from it
        /// closes the outline.
        /// </summary>
        private LocationCollection Rand = new LocationCollection();
        /// <summary>
        /// Ring around the visible map area followed by the grid corners in reverse, filled
        /// translucent to dim the area outside the grid.
        /// </summary>
        private LocationCollection Masker = new LocationCollection();
        public BedekkingFactor()
        {
            InitializeComponent();
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            ViewModel = DataContext as ViewModel;

            ProjectionInfo Wereld = KnownCoordinateSystems.Geographic.World.WGS1984;
            // Converts between WGS84 longitude/latitude and the radar grid's polar stereographic
            // plane centred on the North Pole, whose coordinates are rounded to whole units below.
            ProjectionInfo Radar = ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");

            // Failed parses leave 0; with Raster 0, (Raster - 1) / 2 truncates to 0, so the grid
            // below shrinks to a single unit.
            double.TryParse(ViewModel.RadarInstellingen.Breedtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out double Breedtegraad);
            double.TryParse(ViewModel.RadarInstellingen.Lengtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out double Lengtegraad);
            int.TryParse(ViewModel.RadarInstellingen.Raster, out int Raster);

            double[] RadarBegin;
            double[] RadarMidden;
            double[] RadarEind;
            double[] HoekNW;
            double[] HoekNE;

            RadarMidden = new double[2] { Lengtegraad, Breedtegraad };
            // ReprojectPoints converts the x/y array in place, so RadarMidden now holds grid
            // coordinates; the single-zero array supplies the one point's height.
            Reproject.ReprojectPoints(RadarMidden, new double[1] { 0 }, Wereld, Radar, 0, 1);

            // Corners lie on whole grid units: the floored centre is offset by (Raster - 1) / 2
            // units, and the far edge by one unit more, so for Raster 5 x runs from floor - 2 to
            // floor + 3, five cells wide. The y value is shifted by 3650, made absolute and
            // floored, then negated and shifted back.
            RadarBegin = new double[2] { (int)Math.Floor(RadarMidden[0]) - ((Raster - 1) / 2), (((int)Math.Floor(Math.Abs(RadarMidden[1] + 3650))) - ((Raster - 1) / 2)) * -1 - 3650 };
            Reproject.ReprojectPoints(RadarBegin, new double[1] { 0 }, Radar, Wereld, 0, 1);

            RadarEind = new double[2] { ((int)Math.Floor(RadarMidden[0]) + ((Raster - 1) / 2) + 1), (((int)Math.Floor(Math.Abs(RadarMidden[1] + 3650))) - ((Raster - 1) / 2)) * -1 - 3650 };
            Reproject.ReprojectPoints(RadarEind, new double[1] { 0 }, Radar, Wereld, 0, 1);

            // The NW and NE corners reuse the x values of RadarBegin and RadarEind, but their y
            // differs by 2 * ((Raster - 1) / 2) + 1, which equals Raster when Raster is odd.
            HoekNW = new double[2] { (int)Math.Floor(RadarMidden[0]) - ((Raster - 1) / 2), (((int)Math.Floor(Math.Abs(RadarMidden[1] + 3650))) + ((Raster - 1) / 2) + 1) * -1 - 3650 };
            Reproject.ReprojectPoints(HoekNW, new double[1] { 0 }, Radar, Wereld, 0, 1);

            HoekNE = new double[2] { (int)Math.Floor(RadarMidden[0]) + ((Raster - 1) / 2) + 1, (((int)Math.Floor(Math.Abs(RadarMidden[1] + 3650))) + ((Raster - 1) / 2) + 1) * -1 - 3650 };
            Reproject.ReprojectPoints(HoekNE, new double[1] { 0 }, Radar, Wereld, 0, 1);

            // After the reverse reprojection each pair holds longitude at index 0 and latitude at
            // index 1.
            Hoeken.Add(new Location() { Longitude = RadarBegin[0], Latitude = RadarBegin[1] });
            Hoeken.Add(new Location() { Longitude = RadarEind[0], Latitude = RadarEind[1] });
            Hoeken.Add(new Location() { Longitude = HoekNE[0], Latitude = HoekNE[1] });
            Hoeken.Add(new Location() { Longitude = HoekNW[0], Latitude = HoekNW[1] });

            Rand.Add(new Location() { Longitude = RadarBegin[0], Latitude = RadarBegin[1] });
            Rand.Add(new Location() { Longitude = RadarEind[0], Latitude = RadarEind[1] });
            Rand.Add(new Location() { Longitude = HoekNE[0], Latitude = HoekNE[1] });
            Rand.Add(new Location() { Longitude = HoekNW[0], Latitude = HoekNW[1] });
            Rand.Add(new Location() { Longitude = RadarBegin[0], Latitude = RadarBegin[1] });

            // Fits the map to the four corners; the mask below reads the map's bounding rectangle
            // only after this call.
            RadarKaart.SetView(new LocationRect(Hoeken));

            // Traced as one ring: the view's NW, SW, SE and NE corners, then the grid corners in
            // reverse back to HoekNW, then back to the view's NE corner, which cuts the grid area
            // out of the view.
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

            // Draws the initial state; Tab presses repeat this call later.
            RadarTekenen(this, new EventArgs());
        }

        /// <summary>
        /// Clearing the layer first makes each call replace, not stack, the marker, border, mask
        /// and cell polygons; Rand and Masker must already be filled by WindowLoaded.
        /// </summary>
        public void RadarTekenen(object sender, EventArgs e)
        {
            RadarLaag.Children.Clear();

            Ellipse Locatie = new Ellipse()
            {
                Height = 20,
                Width = 20,
                ToolTip = ToolTip,
                StrokeThickness = 3,
                Stroke = Brushes.Black,
                Fill = Brushes.Red,
            };
            // ZIndex 99 puts the gauge marker above the cells and mask, which keep the default,
            // and just below the outlines at 100.
            System.Windows.Controls.Panel.SetZIndex(Locatie, 99);
            // Placed at the gauge's own coordinates, not at the radar centre the grid was built
            // from.
            RadarLaag.AddChild(Locatie, new Location() { Latitude = ViewModel.RadarInstellingen.MeterBreedtegraad, Longitude = ViewModel.RadarInstellingen.MeterLengtegraad });

            MapPolyline Rand = new MapPolyline()
            {
                Locations = this.Rand,
                Stroke = Brushes.Black,
                StrokeThickness = 2
            };
            System.Windows.Controls.Panel.SetZIndex(Rand, 100);
            RadarLaag.Children.Add(Rand);

            // The mask gets no ZIndex, so cell polygons added after it at the same default level
            // draw over it.
            MapPolygon Masker = new MapPolygon()
            {
                Locations = this.Masker,
                Fill = Brushes.Black,
                Opacity = 0.25
            };
            RadarLaag.Children.Add(Masker);

            // This is the gauge total over all readings. It is averaged with each cell's total
            // below.
            double RegenmeterTotaal = ViewModel.RadarInstellingen.RegenmeterWaarden.Sum(Parameter => Parameter.Neerslag);
            foreach (RadarVak Vak in ViewModel.RadarInstellingen.RadarVakken)
            {
                // Cells whose Neerslagen is null get no polygon and show only the map and mask.
                if (Vak.Neerslagen != null)
                {
                    LocationCollection Locations = new LocationCollection
                    {
                        new Location() { Longitude = Vak.NW[0], Latitude = Vak.NW[1] },
                        new Location() { Longitude = Vak.SW[0], Latitude = Vak.SW[1] },
                        new Location() { Longitude = Vak.SE[0], Latitude = Vak.SE[1] },
                        new Location() { Longitude = Vak.NE[0], Latitude = Vak.NE[1] }
                    };

                    double som = Vak.Neerslagen.Sum();
                    int Factor = 5;
                    // RadarAs picks the period in minutes: 0 gives 5, 1 gives 10, 2 gives 15, 3
                    // gives 60; any other value keeps 5.
                    switch (ViewModel.RadarInstellingen.RadarAs)
                    {
                        case 0:
                            Factor = 5;
                            break;
                        case 1:
                            Factor = 10;
                            break;
                        case 2:
                            Factor = 15;
                            break;
                        case 3:
                            Factor = 60;
                            break;
                    }
                    double regensom = 0;
                    // Mean of the cell's total and the gauge total; it is the denominator of the
                    // percentage.
                    double gemiddelde = (som + RegenmeterTotaal) / 2;
                    double afwijking = 0;

                    // Each Neerslagen value is one 5-minute step; date is advanced before the
                    // check, so the first value is stamped DatumBegin plus 5 minutes.
                    DateTime date = ViewModel.RadarInstellingen.DatumBegin;
                    foreach (double n in Vak.Neerslagen)
                    {
                        regensom += n;
                        date = date.AddMinutes(5);
                        // At each period boundary the summed cell rain is divided by Factor / 5
                        // steps (integer division, 12 for 60) and compared with every gauge
                        // reading in [date - Factor, date). For example, Factor 15 and values 1,
                        // 2, 3 ending at minute 15 give 6 / 3 = 2, and a gauge reading of 2.5 adds
                        // 0.5 to afwijking.
                        if ((date.Minute % Factor).Equals(0))
                        {
                            foreach (RegenmeterWaarde regenmeter in ViewModel.RadarInstellingen.RegenmeterWaarden.Where(Parameter => Parameter.Datum >= date.AddMinutes(Factor * -1) && Parameter.Datum < date))
                            {
                                afwijking += Math.Abs(regenmeter.Neerslag - (regensom / (Factor / 5)));
                            }
                            // Reset only at a boundary, so steps before the first boundary are
                            // folded into the first period.
                            regensom = 0;
                        }
                    }
                    afwijking /= 2;

                    // Truncated toward zero. For example, afwijking 1 and gemiddelde 10 give 90.
                    // Without rain in cell and gauge there is no factor; -1 marks it unknown.
                    int Percentage = gemiddelde.Equals(0) ? -1 : (int)(((1 - (afwijking / gemiddelde)) * 100));
                    // A deviation above the mean gives a negative value, e.g. afwijking 20 and
                    // gemiddelde 10 give -100, and the tooltip shows it unchanged.
                    MapPolygonExtended Vierkant = new MapPolygonExtended()
                    {
                        Locations = Locations,
                        Opacity = 0.75,
                        StrokeThickness = 1,
                        Stroke = Brushes.LightGray,
                        ToolTip = Percentage.ToString()
                    };

                    // The fill comes from BuiKleurConverter with two inputs in this order: the
                    // legend at RadarInstellingen.BedekkingLegenda, resolved against the polygon's
                    // DataContext, and this cell's percentage. The OneWay legend binding lets the
                    // fill follow a legend change the view model reports.
                    MultiBinding Binding = new MultiBinding
                    {
                        Converter = new BuiKleurConverter(),
                        Mode = BindingMode.OneWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    };
                    Binding.Bindings.Add(new Binding() { Path = new PropertyPath("RadarInstellingen.BedekkingLegenda"), Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    // Source is the boxed integer itself, so this input stays fixed for the
                    // polygon.
                    Binding.Bindings.Add(new Binding() { Source = Percentage });

                    Vierkant.SetBinding(MapPolygonExtended.FillProperty, Binding);
                    RadarLaag.Children.Add(Vierkant);
                }
            }
            // Outlines are added after the cells, on top of them at ZIndex 100.
            MiddenVakTekenen();
            SelectieVakTekenen();
        }


        /// <summary>
        /// Removes every MapPolyline drawn with the Brushes.Red instance, then outlines the
        /// selected cell in red. Matches are collected first because Children cannot be changed
        /// while it is being enumerated.
        /// </summary>
        public void SelectieVakTekenen()
        {
            List<UIElement> Rood = new List<UIElement>();
            foreach (UIElement element in RadarLaag.Children)
            {
                // The exact type check skips subclasses of MapPolyline; the black border and
                // centre outlines survive because of their stroke.
                if (element.GetType().Equals(typeof(MapPolyline)) && (element as MapPolyline).Stroke.Equals(Brushes.Red))
                {
                    Rood.Add(element);
                }
            }
            foreach (UIElement element in Rood)
            {
                RadarLaag.Children.Remove(element);
            }

            int.TryParse(ViewModel.RadarInstellingen.Raster, out int Raster);
            // The list is read with X as the row: index = SelectieX * Raster + SelectieY, so
            // Raster 5, X 2, Y 3 gives 13.
            int Index = ((ViewModel.RadarInstellingen.SelectieX * Raster) + ViewModel.RadarInstellingen.SelectieY);
            RadarVak Vak = ViewModel.RadarInstellingen.RadarVakken[Index];
            // NW is repeated at the end so the polyline closes its square.
            LocationCollection Locations = new LocationCollection
            {
                new Location() { Longitude = Vak.NW[0], Latitude = Vak.NW[1] },
                new Location() { Longitude = Vak.SW[0], Latitude = Vak.SW[1] },
                new Location() { Longitude = Vak.SE[0], Latitude = Vak.SE[1] },
                new Location() { Longitude = Vak.NE[0], Latitude = Vak.NE[1] },
                new Location() { Longitude = Vak.NW[0], Latitude = Vak.NW[1] }
            };

            MapPolyline SelectieVak = new MapPolyline()
            {
                Locations = Locations,
                Stroke = Brushes.Red,
                StrokeThickness = 2
            };
            System.Windows.Controls.Panel.SetZIndex(SelectieVak, 100);
            RadarLaag.Children.Add(SelectieVak);
        }

        /// <summary>
        /// Outlines in black the cell whose X and Y equal the parsed VakX and VakY; skipped while
        /// the layer doesn't exist or the grid has no cells.
        /// </summary>
        private void MiddenVakTekenen()
        {
            if (RadarLaag != null && ViewModel.RadarInstellingen.RadarVakken.Count > 0)
            {
                int.TryParse(ViewModel.RadarInstellingen.Raster, out int Raster);
                int.TryParse(ViewModel.RadarInstellingen.VakX, out int VakX);
                int.TryParse(ViewModel.RadarInstellingen.VakY, out int VakY);

                RadarVak Vak = ViewModel.RadarInstellingen.RadarVakken.Where(Parameter => Parameter.X.Equals(VakX) && Parameter.Y.Equals(VakY)).FirstOrDefault();
                LocationCollection Locations = new LocationCollection
                {
                    new Location() { Longitude = Vak.NW[0], Latitude = Vak.NW[1] },
                    new Location() { Longitude = Vak.SW[0], Latitude = Vak.SW[1] },
                    new Location() { Longitude = Vak.SE[0], Latitude = Vak.SE[1] },
                    new Location() { Longitude = Vak.NE[0], Latitude = Vak.NE[1] },
                    new Location() { Longitude = Vak.NW[0], Latitude = Vak.NW[1] }
                };

                MapPolyline MiddenVak = new MapPolyline()
                {
                    Locations = Locations,
                    Stroke = Brushes.Black,
                    StrokeThickness = 2
                };
                System.Windows.Controls.Panel.SetZIndex(MiddenVak, 100);
                RadarLaag.Children.Add(MiddenVak);
            }
        }

        /// <summary>
        /// Marks the drag event handled so it is not passed on as unhandled; RadarScroll and
        /// RadarZoom do the same for wheel and button events.
        /// </summary>
        private void RadarDrag(object sender, MouseEventArgs e)
        {
            e.Handled = true;
        }

        private void RadarScroll(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
        }

        private void RadarZoom(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Arrow keys move the selection only while Slot is set; Tab works either way.
        /// </summary>
        private void WindowHotkey(object sender, KeyEventArgs e)
        {
            if (ViewModel.RadarInstellingen.Slot)
            {
                if (e.Key.Equals(Key.Left) || e.Key.Equals(Key.Up) || e.Key.Equals(Key.Right) || e.Key.Equals(Key.Down))
                {
                    int.TryParse(ViewModel.RadarInstellingen.Raster, out int Raster);

                    int X = 0;
                    int Y = 0;
                    // Left/Right change Y and Up/Down change X, matching the X-as-row index in
                    // SelectieVakTekenen.
                    if (e.Key.Equals(Key.Left))
                    {
                        Y = -1;
                    }
                    else if (e.Key.Equals(Key.Up))
                    {
                        X = -1;
                    }
                    else if (e.Key.Equals(Key.Right))
                    {
                        Y = 1;
                    }
                    else if (e.Key.Equals(Key.Down))
                    {
                        X = 1;
                    }

                    int SelectieX = ViewModel.RadarInstellingen.SelectieX + X;
                    int SelectieY = ViewModel.RadarInstellingen.SelectieY + Y;
                    // Moving past an edge wraps to the other side, e.g. Raster 5 and SelectieY 0
                    // with Left gives 4.
                    if (SelectieX < 0) { SelectieX = Raster - 1; }
                    if (SelectieY < 0) { SelectieY = Raster - 1; }
                    if (SelectieX > Raster - 1) { SelectieX = 0; }
                    if (SelectieY > Raster - 1) { SelectieY = 0; }

                    // After the new position is stored, the owning window redraws its selection,
                    // so Owner must be a MainWindow.
                    ViewModel.RadarInstellingen.SelectieX = SelectieX;
                    ViewModel.RadarInstellingen.SelectieY = SelectieY;
                    (Owner as MainWindow).SelectieVakTekenen();
                }
            }

            // Tab cycles RadarAs 0, 1, 2, 3, 0, changing the period behind the percentages, then
            // redraws this window and the owner's selection.
            if (e.Key.Equals(Key.Tab))
            {
                ViewModel.RadarInstellingen.RadarAs++;
                if (ViewModel.RadarInstellingen.RadarAs > 3)
                {
                    ViewModel.RadarInstellingen.RadarAs = 0;
                }

                RadarTekenen(this, new EventArgs());
                (Owner as MainWindow).SelectieVakTekenen();
            }
        }
    }
}
