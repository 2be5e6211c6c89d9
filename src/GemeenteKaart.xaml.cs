/*
 * Shows a municipality's radar cells on the WPF map control. On load it fits the map to the cells'
 * grid extent, then draws a 49 by 49 block of grid squares around the cells' mean position, each
 * square mapped from a polar stereographic kilometre grid to WGS84 corners. Squares that belong to
 * the municipality are drawn more transparent, and green when not built-up. Input handlers swallow
 * map interaction, and once the dispatcher is idle a PNG of the window is saved. The constructor's
 * Gemeente feeds every step, and the ViewModel is read from DataContext at load time.
 */
using DotSpatial.Projections;
using Microsoft.Maps.MapControl.WPF;
using MahApps.Metro.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ValneMex
{
    /// <summary>
    /// Interaction logic for GemeenteKaart.xaml
    /// </summary>
    public partial class GemeenteKaart : MetroWindow
    {
        #region Methodes

        /// <summary>
        /// Gemeente must be non-null, because Omschrijving is read for the title.
        /// </summary>
        public GemeenteKaart(Gemeente Gemeente)
        {
            InitializeComponent();

            this.Gemeente = Gemeente;

            Title = "GEMEENTE - " + Gemeente.Omschrijving;            
        }
        
        private void WindowLoaded(Object sender, RoutedEventArgs e)
        {            
            ViewModel = DataContext as ViewModel;

            // BASE
            ProjectionInfo WGS1984 = KnownCoordinateSystems.Geographic.World.WGS1984;

            // The semi-axes are given in kilometres, so projected coordinates are kilometres and
            // each grid cell is a 1 km square in this space.
            ProjectionInfo Stereographic = ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");

            // These are the grid bounds of the municipality's cells, widened by one cell each way.
            // Min and Max throw on an empty RadarVakken, so it must hold at least one cell.
            int BlokXmin = (int)Gemeente.RadarVakken.Min(Parameter => Parameter.X) - 1;
            int BlokXmax = (int)Gemeente.RadarVakken.Max(Parameter => Parameter.X) + 1;
            int BlokYmin = (int)Gemeente.RadarVakken.Min(Parameter => Parameter.Y) - 1;
            int BlokYmax = (int)Gemeente.RadarVakken.Max(Parameter => Parameter.Y) + 1;


            // Cell X maps to projected y as -X - 3650.5 and cell Y maps to projected x as Y + 0.5,
            // each the cell's centre. For example, BlokXmin 100 gives -3750.5. The frame corners
            // are therefore the centres of the margin cells.
            double Kader1X = BlokXmin * -1 - 3650.5;
            double Kader1Y = BlokYmin + 0.5;
            double Kader2X = BlokXmax * -1 - 3650.5;
            double Kader2Y = BlokYmin + 0.5;
            double Kader3X = BlokXmax * -1 - 3650.5;
            double Kader3Y = BlokYmax + 0.5;
            double Kader4X = BlokXmin * -1 - 3650.5;
            double Kader4Y = BlokYmax + 0.5;

            // Arrays are in projection order (x, y), so the Y value comes first.
            double[] Kader1 = new double[2] { Kader1Y, Kader1X };
            double[] Kader2 = new double[2] { Kader2Y, Kader2X };
            double[] Kader3 = new double[2] { Kader3Y, Kader3X };
            double[] Kader4 = new double[2] { Kader4Y, Kader4X };

            // The single-element z array is only there to satisfy the signature; after the call
            // Kader1 holds longitude, latitude.
            Reproject.ReprojectPoints(Kader1, new double[1], Stereographic, WGS1984, 0, 1);
            Reproject.ReprojectPoints(Kader2, new double[1], Stereographic, WGS1984, 0, 1);
            Reproject.ReprojectPoints(Kader3, new double[1], Stereographic, WGS1984, 0, 1);
            Reproject.ReprojectPoints(Kader4, new double[1], Stereographic, WGS1984, 0, 1);

            // SetView fits the map to the rectangle spanned by the four reprojected corners.
            LocationRect rect = new LocationRect(new List<Location> {
            new Location()
                {
                    Longitude = Kader1[0],
                    Latitude = Kader1[1]
                },
                new Location()
                {
                    Longitude = Kader2[0],
                    Latitude = Kader2[1]
                },
                new Location()
                {
                    Longitude = Kader3[0],
                    Latitude = Kader3[1]
                },
                new Location()
                {
                    Longitude = Kader4[0],
                    Latitude = Kader4[1]
                }
            });

            RadarKaart.SetView(rect);

            // The mean latitude and longitude of all cells are used only to centre the drawn
            // block.
            double Gemiddelde_Breedtegraad = 0;
            double Gemiddelde_Lengtegraad = 0;

            foreach (RadarVak radarvak in Gemeente.RadarVakken)
            {
                Gemiddelde_Breedtegraad += radarvak.Breedtegraad;
                Gemiddelde_Lengtegraad += radarvak.Lengtegraad;
            }

            Gemiddelde_Breedtegraad /= Gemeente.RadarVakken.Count;
            Gemiddelde_Lengtegraad /= Gemeente.RadarVakken.Count;


            double[] Positie = new double[2] { Gemiddelde_Lengtegraad, Gemiddelde_Breedtegraad };
            double[] Z = new double[1];

            // After this call, Positie[0] is projected x and Positie[1] is projected y, both in
            // km.
            Reproject.ReprojectPoints(Positie, Z, WGS1984, Stereographic, 0, 1);

            // (RadarGrootte - 1) / 2 is integer division and gives 24. Each loop runs from centre
            // - 24 to centre + 24, which is 49 cells per axis and 2401 squares.
            int RadarGrootte = 50;

            // This inverts the cell mapping. For projected y -4000.3, |y + 3650| = 350.3, which
            // floors to 350, and cell 350 spans -4001 to -4000. The inverse holds for y below
            // -3650, where the sum is negative.
            for (int X = (int)Math.Floor(Math.Abs(Positie[1] + 3650)) - ((RadarGrootte - 1) / 2); X <= Math.Floor(Math.Abs(Positie[1] + 3650)) + ((RadarGrootte - 1) / 2); X++)
            {
                // Cell Y is the floor of projected x. For example, 12.7 gives 12, whose centre is
                // 12.5.
                for (int Y = (int)Math.Floor(Positie[0]) - ((RadarGrootte - 1) / 2); Y <= Math.Floor(Positie[0]) + ((RadarGrootte - 1) / 2); Y++)
                {
                    double MiddenX = X * -1 - 3650.5;
                    double MiddenY = Y + 0.5;
                    // Corners lie half a cell from the centre. Hoek2 to Hoek5 go (-,-), (-,+),
                    // (+,+), (+,-), so the polygon traces the square's edge without crossing
                    // itself.
                    double Hoek2X = MiddenX - 0.5;
                    double Hoek2Y = MiddenY - 0.5;
                    double Hoek3X = MiddenX - 0.5;
                    double Hoek3Y = MiddenY + 0.5;
                    double Hoek4X = MiddenX + 0.5;
                    double Hoek4Y = MiddenY + 0.5;
                    double Hoek5X = MiddenX + 0.5;
                    double Hoek5Y = MiddenY - 0.5;


                    double[] Midden = new double[2] { MiddenY, MiddenX };
                    double[] Hoek2 = new double[2] { Hoek2Y, Hoek2X };
                    double[] Hoek3 = new double[2] { Hoek3Y, Hoek3X };
                    double[] Hoek4 = new double[2] { Hoek4Y, Hoek4X };
                    double[] Hoek5 = new double[2] { Hoek5Y, Hoek5X };



                    double[] ZMidden = new double[1];
                    double[] ZHoek2 = new double[1];
                    double[] ZHoek3 = new double[1];
                    double[] ZHoek4 = new double[1];
                    double[] ZHoek5 = new double[1];


                    // Each point is reprojected in place to longitude, latitude.
                    Reproject.ReprojectPoints(Midden, ZMidden, Stereographic, WGS1984, 0, 1);
                    Reproject.ReprojectPoints(Hoek2, ZHoek2, Stereographic, WGS1984, 0, 1);
                    Reproject.ReprojectPoints(Hoek3, ZHoek3, Stereographic, WGS1984, 0, 1);
                    Reproject.ReprojectPoints(Hoek4, ZHoek4, Stereographic, WGS1984, 0, 1);
                    Reproject.ReprojectPoints(Hoek5, ZHoek5, Stereographic, WGS1984, 0, 1);

                    LocationCollection locationCollection = new LocationCollection();
                    locationCollection.Add(new Location()
                    {
                        Longitude = Hoek2[0],
                        Latitude = Hoek2[1]
                    });
                    locationCollection.Add(new Location()
                    {
                        Longitude = Hoek3[0],
                        Latitude = Hoek3[1]
                    });
                    locationCollection.Add(new Location()
                    {
                        Longitude = Hoek4[0],
                        Latitude = Hoek4[1]
                    });
                    locationCollection.Add(new Location()
                    {
                        Longitude = Hoek5[0],
                        Latitude = Hoek5[1]
                    });

                    // These are the defaults for squares outside the municipality: grey at opacity
                    // 0.75.
                    double Opacity = 0.75;
                    Brush Color = Brushes.Gray;

                    // This is a linear search per square, so the cost grows as 2401 times the cell
                    // count. If several cells share X and Y, only the first is used.
                    RadarVak radarvak = Gemeente.RadarVakken.Where(Parameter => Parameter.X.Equals(X) && Parameter.Y.Equals(Y)).FirstOrDefault();
                    if (radarvak != null)
                    {
                        if (radarvak.Bebouwd == false)
                        {
                            Color = Brushes.Green;
                        }

                        // Own cells are more transparent, and built-up ones keep the grey fill.
                        Opacity = 0.25;
                    }

                    MapPolygon mapPolygon = new MapPolygonExtended()
                    {
                        Locations = locationCollection,
                        Opacity = Opacity,
                        StrokeThickness = 1,
                        Stroke = Brushes.LightGray,
                        Fill = Color
                    };

                    var stackpanel = new StackPanel()
                    { Orientation = Orientation.Vertical };

                    // The tooltip rows list the reprojected corners as longitude,latitude under
                    // the labels shown.
                    stackpanel.Children.Add(new Label() { Content = "NW: " + Hoek5[0].ToString() + "," + Hoek5[1].ToString() });
                    stackpanel.Children.Add(new Label() { Content = "NE: " + Hoek4[0].ToString() + "," + Hoek4[1].ToString() });
                    stackpanel.Children.Add(new Label() { Content = "SE: " + Hoek3[0].ToString() + "," + Hoek3[1].ToString() });
                    stackpanel.Children.Add(new Label() { Content = "SW: " + Hoek2[0].ToString() + "," + Hoek2[1].ToString() });

                    // A binding with no Path yields its Source, so the tooltip is the stack panel
                    // itself.
                    var tooltip = new System.Windows.Data.Binding()
                    {
                        Source = stackpanel,
                    };

                    System.Windows.Data.BindingOperations.SetBinding(mapPolygon, MapPolygon.ToolTipProperty, tooltip);

                    RadarLaag.Children.Add(mapPolygon);

                    // The cell label joins X and Y without a separator, so X 350 and Y 12 give
                    // 35012. The label is placed at the cell centre.
                    Label Text = new Label()
                    {
                        Content = X.ToString() + Y.ToString(),
                        HorizontalAlignment = HorizontalAlignment.Center,
                        HorizontalContentAlignment = HorizontalAlignment.Center
                    };

                    RadarLaag.AddChild(Text, new Location()
                    {
                        Longitude = Midden[0],
                        Latitude = Midden[1]
                    });
                }
            }

            // ContextIdle runs after pending layout and render work, so the capture includes the
            // drawn squares. Screenshot reads ViewModel, which is set at the top of this method.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (Action)delegate { Screenshot(); });
        }
        
        /// <summary>
        /// Marks the event handled so it routes no further. With the next three handlers, this
        /// keeps mouse-move, wheel, button and key input from reaching elements later in the route.
        /// </summary>
        private void RadarDrag(Object sender, MouseEventArgs e)
        {
            e.Handled = true;
        }

        private void RadarScroll(Object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
        }

        private void RadarZoom(Object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void RadarKey(Object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        private void Screenshot()
        {
            // Bitmap size and DPI scale together, and a factor of 1 gives 96 DPI at the window's
            // Width and Height.
            Int32 renderSchalingsfactor = 1;

            String DirectoryPath = System.IO.Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "screenshots");

            // The screenshots folder under ProjectenDirectory is created on first use.
            if (!System.IO.Directory.Exists(DirectoryPath))
            {
                System.IO.Directory.CreateDirectory(DirectoryPath);
            }

            // The timestamp has one-second resolution. A second screenshot within the same second
            // gets the same name, and File.Create overwrites the earlier file.
            String FilePath = System.IO.Path.Combine(DirectoryPath, DateTime.Now.ToString("yyyyMMdd HHmmss") + ".png");

            RenderTargetBitmap Bitmap = new RenderTargetBitmap((Int32)Width * renderSchalingsfactor, (Int32)Height * renderSchalingsfactor, 96 * renderSchalingsfactor, 96 * renderSchalingsfactor, PixelFormats.Pbgra32);

            // Renders the whole window visual, map and title bar included, into the bitmap.
            Bitmap.Render(this);
            PngBitmapEncoder png = new PngBitmapEncoder();
            png.Frames.Add(BitmapFrame.Create(Bitmap));
            using (System.IO.Stream Stroom = System.IO.File.Create(FilePath))
            {
                png.Save(Stroom);
            }
        }

        private void Exporteer(Object sender, RoutedEventArgs e)
        {
            // Opens a modal export dialog for the same Gemeente that shares this window's
            // DataContext. ShowDialog blocks until the dialog closes.
            new GemeenteExporteer(Gemeente) { Owner = this, DataContext = DataContext }.ShowDialog();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Taken from DataContext in WindowLoaded. Screenshot reads Instellingen from it, so
        /// DataContext must be a ViewModel.
        /// </summary>
        private ViewModel ViewModel;

        /// <summary>
        /// Set once in the constructor, it supplies the cells, the title and the export.
        /// </summary>
        private Gemeente Gemeente;

        #endregion        
    }
}
