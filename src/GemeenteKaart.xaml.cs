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
            ProjectionInfo WGS1984 = new ProjectionInfo();
            WGS1984 = KnownCoordinateSystems.Geographic.World.WGS1984;

            ProjectionInfo Stereographic = ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");

            // The box is widened by one cell on every side so the municipality is not drawn
            // against the edge. Min and Max throw on an empty RadarVakken, so at least one cell is
            // required.
            int BlokXmin = (int)Gemeente.RadarVakken.Min(Parameter => Parameter.X) - 1;
            int BlokXmax = (int)Gemeente.RadarVakken.Max(Parameter => Parameter.X) + 1;
            int BlokYmin = (int)Gemeente.RadarVakken.Min(Parameter => Parameter.Y) - 1;
            int BlokYmax = (int)Gemeente.RadarVakken.Max(Parameter => Parameter.Y) + 1;


            // Cell numbers map to stereographic kilometres (the projection's axes are in km): x =
            // Y + 0.5 and y = -X - 3650.5, so a cell index becomes its kilometre centre. For
            // example, X = 100 gives y = -3750.5.
            double minX1 = BlokXmin * -1 - 3650.5;
            double minY1 = BlokYmin + 0.5;
            double minX2 = BlokXmax * -1 - 3650.5;
            double minY2 = BlokYmin + 0.5;
            double maxX = BlokXmax * -1 - 3650.5;
            double maxY = BlokYmax + 0.5;
            double maxX1 = BlokXmin * -1 - 3650.5;
            double maxY1 = BlokYmax + 0.5;

            // Each pair is stored as {x, y}, which is {Y-based value, X-based value}, because the
            // grid's X index runs along the projection's y axis.
            double[] xy = new double[2] { minY1, minX1 };
            double[] xy1 = new double[2] { minY2, minX2 };
            double[] xy2 = new double[2] { maxY, maxX };
            double[] xy3 = new double[2] { maxY1, maxX1 };

            // The single-element z array is only there to satisfy the signature; after the call xy
            // holds longitude, latitude.
            Reproject.ReprojectPoints(xy, new double[1], Stereographic, WGS1984, 0, 1);
            Reproject.ReprojectPoints(xy1, new double[1], Stereographic, WGS1984, 0, 1);
            Reproject.ReprojectPoints(xy2, new double[1], Stereographic, WGS1984, 0, 1);
            Reproject.ReprojectPoints(xy3, new double[1], Stereographic, WGS1984, 0, 1);

            LocationRect rect = new LocationRect(new List<Location> {
            new Location()
                {
                    Longitude = xy[0],
                    Latitude = xy[1]
                },
                new Location()
                {
                    Longitude = xy1[0],
                    Latitude = xy1[1]
                },
                new Location()
                {
                    Longitude = xy2[0],
                    Latitude = xy2[1]
                },
                new Location()
                {
                    Longitude = xy3[0],
                    Latitude = xy3[1]
                }
            });

            RadarKaart.SetView(rect);

            double Gemiddelde_Breedtegraad = 0;
            double Gemiddelde_Lengtegraad = 0;

            foreach (RadarVak radarvak in Gemeente.RadarVakken)
            {
                Gemiddelde_Breedtegraad += radarvak.Breedtegraad;
                Gemiddelde_Lengtegraad += radarvak.Lengtegraad;
            }

            // Division by Count gives the mean position of the municipality's cells. An empty list
            // reaches here only after Min has already thrown.
            Gemiddelde_Breedtegraad /= Gemeente.RadarVakken.Count;
            Gemiddelde_Lengtegraad /= Gemeente.RadarVakken.Count;


            // Longitude goes first and latitude second, the order ReprojectPoints reads and writes
            // each pair in; after reprojection index 0 is stereographic x and index 1 is y.
            double[] xy_Kaart = new double[2] { Gemiddelde_Lengtegraad, Gemiddelde_Breedtegraad };
            double[] xyz_Kaart = new double[1];

            Reproject.ReprojectPoints(xy_Kaart, xyz_Kaart, WGS1984, Stereographic, 0, 1);

            int RadarGrootte = 50;

            // Loops over a RadarGrootte-wide square centred on the cell under the mean position:
            // (50 - 1) / 2 = 24 in integer division, so the range runs centre - 24 to centre + 24,
            // which is 49 cells per side, not 50.
            for (int X = (int)Math.Floor(Math.Abs(xy_Kaart[1] + 3650)) - ((RadarGrootte - 1) / 2); X <= Math.Floor(Math.Abs(xy_Kaart[1] + 3650)) + ((RadarGrootte - 1) / 2); X++)
            {
                for (int Y = (int)Math.Floor(xy_Kaart[0]) - ((RadarGrootte - 1) / 2); Y <= Math.Floor(xy_Kaart[0]) + ((RadarGrootte - 1) / 2); Y++)
                {
                    // The cell centre in kilometres; corners 2 to 5 are offset half a kilometre
                    // each way, giving a 1 km square.
                    double minX_kaart1 = X * -1 - 3650.5;
                    double minY_kaart1 = Y + 0.5;
                    double minX_kaart2 = minX_kaart1 - 0.5;
                    double minY_kaart2 = minY_kaart1 - 0.5;
                    double minX_kaart3 = minX_kaart1 - 0.5;
                    double minY_kaart3 = minY_kaart1 + 0.5;
                    double minX_kaart4 = minX_kaart1 + 0.5;
                    double minY_kaart4 = minY_kaart1 + 0.5;
                    double minX_kaart5 = minX_kaart1 + 0.5;
                    double minY_kaart5 = minY_kaart1 - 0.5;


                    double[] xy_Kaart1 = new double[2] { minY_kaart1, minX_kaart1 };
                    double[] xy_Kaart2 = new double[2] { minY_kaart2, minX_kaart2 };
                    double[] xy_Kaart3 = new double[2] { minY_kaart3, minX_kaart3 };
                    double[] xy_Kaart4 = new double[2] { minY_kaart4, minX_kaart4 };
                    double[] xy_Kaart5 = new double[2] { minY_kaart5, minX_kaart5 };



                    double[] xyz_Kaart1 = new double[1];
                    double[] xyz_Kaart2 = new double[1];
                    double[] xyz_Kaart3 = new double[1];
                    double[] xyz_Kaart4 = new double[1];
                    double[] xyz_Kaart5 = new double[1];


                    Reproject.ReprojectPoints(xy_Kaart1, xyz_Kaart1, Stereographic, WGS1984, 0, 1);
                    Reproject.ReprojectPoints(xy_Kaart2, xyz_Kaart2, Stereographic, WGS1984, 0, 1);
                    Reproject.ReprojectPoints(xy_Kaart3, xyz_Kaart3, Stereographic, WGS1984, 0, 1);
                    Reproject.ReprojectPoints(xy_Kaart4, xyz_Kaart4, Stereographic, WGS1984, 0, 1);
                    Reproject.ReprojectPoints(xy_Kaart5, xyz_Kaart5, Stereographic, WGS1984, 0, 1);

                    // The corners are added in a fixed order (2, 3, 4, 5) so the polygon traces
                    // the square's outline without crossing itself.
                    LocationCollection locationCollection = new LocationCollection();
                    locationCollection.Add(new Location()
                    {
                        Longitude = xy_Kaart2[0],
                        Latitude = xy_Kaart2[1]
                    });
                    locationCollection.Add(new Location()
                    {
                        Longitude = xy_Kaart3[0],
                        Latitude = xy_Kaart3[1]
                    });
                    locationCollection.Add(new Location()
                    {
                        Longitude = xy_Kaart4[0],
                        Latitude = xy_Kaart4[1]
                    });
                    locationCollection.Add(new Location()
                    {
                        Longitude = xy_Kaart5[0],
                        Latitude = xy_Kaart5[1]
                    });

                    double Opacity = 0.75;
                    Brush Color = Brushes.Gray;

                    // X and Y are compared as doubles, so a cell only matches when its stored
                    // coordinates are exact whole numbers.
                    RadarVak radarvak = Gemeente.RadarVakken.Where(Parameter => Parameter.X.Equals((Double)X) && Parameter.Y.Equals((Double)Y)).FirstOrDefault();
                    if (radarvak != null)
                    {
                        if (radarvak.Bebouwd == false)
                        {
                            Color = Brushes.Green;
                        }

                        // The municipality's own cells get a lower opacity than the surrounding
                        // 0.75 so the map stays visible beneath them. Developed cells keep the
                        // grey fill; only undeveloped cells turn green.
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

                    // The tooltip lists longitude,latitude for each corner. The labels follow the
                    // corner order of the polygon.
                    stackpanel.Children.Add(new Label() { Content = "NW: " + xy_Kaart5[0].ToString() + "," + xy_Kaart5[1].ToString() });
                    stackpanel.Children.Add(new Label() { Content = "NE: " + xy_Kaart4[0].ToString() + "," + xy_Kaart4[1].ToString() });
                    stackpanel.Children.Add(new Label() { Content = "SE: " + xy_Kaart3[0].ToString() + "," + xy_Kaart3[1].ToString() });
                    stackpanel.Children.Add(new Label() { Content = "SW: " + xy_Kaart2[0].ToString() + "," + xy_Kaart2[1].ToString() });

                    var tooltip = new System.Windows.Data.Binding()
                    {
                        Source = stackpanel,
                    };

                    System.Windows.Data.BindingOperations.SetBinding(mapPolygon, MapPolygon.ToolTipProperty, tooltip);

                    RadarLaag.Children.Add(mapPolygon);

                    // X and Y are concatenated with no separator, so different pairs such as
                    // (1,23) and (12,3) show the same text.
                    Label Text = new Label()
                    {
                        Content = X.ToString() + Y.ToString(),
                        HorizontalAlignment = HorizontalAlignment.Center,
                        HorizontalContentAlignment = HorizontalAlignment.Center
                    };

                    RadarLaag.AddChild(Text, new Location()
                    {
                        Longitude = xy_Kaart1[0],
                        Latitude = xy_Kaart1[1]
                    });
                }
            }

            // Deferred to ContextIdle so the layers and map view have been laid out before the
            // window is rendered to a file.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (Action)delegate { Screenshot(); });
        }
        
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
            Int32 renderSchalingsfactor = 1;

            // The screenshots folder under the project directory is created when it is absent.
            // ViewModel must have come from DataContext, or this throws.
            String DirectoryPath = System.IO.Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "screenshots");

            if (!System.IO.Directory.Exists(DirectoryPath))
            {
                System.IO.Directory.CreateDirectory(DirectoryPath);
            }

            // One file per second; a second screenshot within the same second overwrites the
            // first.
            String FilePath = System.IO.Path.Combine(DirectoryPath, DateTime.Now.ToString("yyyyMMdd HHmmss") + ".png");

            // Renders at the window's Width and Height at 96 DPI, multiplied by
            // renderSchalingsfactor to raise the output resolution.
            RenderTargetBitmap rtb = new RenderTargetBitmap((Int32)Width * renderSchalingsfactor, (Int32)Height * renderSchalingsfactor, 96 * renderSchalingsfactor, 96 * renderSchalingsfactor, PixelFormats.Pbgra32); ;

            rtb.Render(this);
            PngBitmapEncoder png = new PngBitmapEncoder();
            png.Frames.Add(BitmapFrame.Create(rtb));
            using (System.IO.Stream stm = System.IO.File.Create(FilePath))
            {
                png.Save(stm);
            }
        }

        private void Exporteer(Object sender, RoutedEventArgs e)
        {
            // The export dialog receives this window as owner and shares its DataContext so it
            // uses the same ViewModel.
            Boolean? Resultaat = new GemeenteExporteer(Gemeente) { Owner = this, DataContext = DataContext }.ShowDialog();
        }

        #endregion

        #region Properties

        private ViewModel ViewModel;

        private Gemeente Gemeente;

        #endregion        
    }
}
