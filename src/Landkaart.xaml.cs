/*
 * Draws a municipality's radar grid cells onto a Bing Maps WPF control and keeps two tables in the
 * main window in step with the part of the map that is visible. WindowLoaded captures the view
 * model from the DataContext and the hosting window, and both other methods depend on those two
 * fields. LandVakkenTekenen has the signature of a BackgroundWorker DoWork handler and sends every
 * UI object it creates through Dispatcher.Invoke. It rebuilds the map as a white background
 * followed by one layer of data-bound cell polygons. LandKaartZoom re-filters the tables for the
 * current view and, when zoomed in past level 10, swaps a third outline layer in or out. The order
 * of Kaart.Children is shared state between the two methods: index 0 is the background, index 1 is
 * the cell layer, and index 2 is the zoom overlay that LandKaartZoom removes and re-adds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Maps.MapControl.WPF;

namespace ValneMex
{
    public partial class LandKaart
    {
        #region Eigenschappen

        /// <summary>
        /// Set only by WindowLoaded. LandVakkenTekenen reads it without a null check, so it must
        /// not run before the window has loaded. LandKaartZoom skips all its work while this is
        /// still null.
        /// </summary>
        public ViewModel ViewModel;

        /// <summary>
        /// The window that hosts this control, found through Window.GetWindow in WindowLoaded.
        /// Progress reporting and the two tables are reached through its Window member.
        /// </summary>
        private MainWindow MainWindow;

        #endregion

        public LandKaart()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Captures the two fields that the drawing and zoom handlers work through. If the
        /// DataContext is not a ViewModel, the 'as' cast leaves ViewModel null.
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            ViewModel = DataContext as ViewModel;
            // The direct cast throws if the hosting window is not a MainWindow. Window.GetWindow
            // returns null if the control has no window, and in that case the field stays null.
            MainWindow = (MainWindow)Window.GetWindow(this);
        }

        /// <summary>
        /// Rebuilds the whole map from ViewModel.Gemeenten. It draws only those cells that appear
        /// in at least one histogram of RadarInstellingen. Fill, opacity and tooltip are bound
        /// rather than computed here, so a later change to the filters or legends restyles the
        /// existing polygons without a redraw. Each polygon is built inside its own
        /// Dispatcher.Invoke, which means the UI thread is entered once per drawn cell. The handler
        /// ignores its sender and its DoWorkEventArgs.
        /// </summary>
        public void LandVakkenTekenen(object sender, DoWorkEventArgs e)
        {
            // The layer is created on the UI thread because it is a WPF object that the dispatcher
            // delegates below add children to. Dispatcher.Invoke is synchronous, so Laag is
            // assigned before the loop reads it.
            MapLayer Laag = null;
            Dispatcher.Invoke(() =>
                              {
                                  Laag = new MapLayer();
                              });
            Dispatcher.Invoke(() =>
                              {
                                  // This binding has no Source, so it resolves against the
                                  // DataContext that the rectangle inherits once it joins Kaart.
                                  // The cell bindings further down instead name ViewModel
                                  // explicitly as their Source.
                                  Binding OpacityBinding = new Binding
                                                              {
                                                                  Path = new PropertyPath("RadarInstellingen.Opacity"),
                                                                  Mode = BindingMode.OneWay,
                                                                  UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                              };
                                  // Clearing first drops the previous background, cell layer and
                                  // any zoom overlay, so repeated runs do not stack layers. It
                                  // also re-establishes the child order that LandKaartZoom relies
                                  // on: the background becomes child 0.
                                  Kaart.Children.Clear();
                                  // A stretched white rectangle under the radar cells. Its opacity
                                  // follows RadarInstellingen.Opacity, so the user can fade the
                                  // base map in or out behind the data.
                                  var Achtergrond = new Rectangle
                                                    {
                                                        HorizontalAlignment = HorizontalAlignment.Stretch,
                                                        VerticalAlignment = VerticalAlignment.Stretch,
                                                        Fill = Brushes.White
                                                    };
                                  Achtergrond.SetBinding(OpacityProperty, OpacityBinding);
                                  // A negative Z-index keeps the background under the cell layer
                                  // that is added later, whatever order the children end up in.
                                  Panel.SetZIndex(Achtergrond, -1);
                                  Kaart.Children.Add(Achtergrond);
                              });
            foreach (Gemeente Gemeente in ViewModel.Gemeenten)
            {
                // The progress is the zero-based position divided by the count. With 4
                // municipalities the values are 0, 0.25, 0.5 and 0.75, so the loop itself never
                // reports 1.0. If Gemeenten is empty, the loop body never runs and no division by
                // zero happens.
                MainWindow.Window.VoortgangsDialoog.SetProgress((double)ViewModel.Gemeenten.IndexOf(Gemeente) / ViewModel.Gemeenten.Count);
                foreach (RadarVak Vak in Gemeente.RadarVakken)
                {
                    // A cell is drawn only when at least one histogram refers to it. Cells without
                    // a registration are left off the map entirely.
                    bool Registratie = false;
                    foreach (Histogram Histogram in ViewModel.RadarInstellingen.Histogrammen)
                    {
                        // This matches on the cell's Equals. The break stops at the first
                        // histogram that holds the cell, because one match is enough to draw it.
                        if (Histogram.HistogramVakken.Where(Parameter => Parameter.Vak.Equals(Vak)).FirstOrDefault() != null)
                        {
                            Registratie = true;
                            break;
                        }
                    }
                    if (Registratie == true)
                    {
                        // All polygon and binding objects are created inside the dispatcher call,
                        // because WPF objects belong to the thread that makes them.
                        Dispatcher.Invoke(() =>
                                          {
                                              // The corners are added in the order NW, SW, SE, NE,
                                              // which traces the cell's outline counter-clockwise.
                                              // Element 0 of each corner array is the longitude
                                              // and element 1 is the latitude.
                                              LocationCollection Punten = new LocationCollection();
                                              Punten.Add(new Location
                                                         {
                                                             Longitude = Vak.NW[0],
                                                             Latitude = Vak.NW[1]
                                                         });
                                              Punten.Add(new Location
                                                         {
                                                             Longitude = Vak.SW[0],
                                                             Latitude = Vak.SW[1]
                                                         });
                                              Punten.Add(new Location
                                                         {
                                                             Longitude = Vak.SE[0],
                                                             Latitude = Vak.SE[1]
                                                         });
                                              Punten.Add(new Location
                                                         {
                                                             Longitude = Vak.NE[0],
                                                             Latitude = Vak.NE[1]
                                                         });
                                              var Polygoon = new MapPolygonExtended
                                                             {
                                                                 Locations = Punten
                                                             };
                                              // The converter receives its values in the order the
                                              // bindings are added: LandFilter, then the rain
                                              // legend's opacity, then the frequency legend's
                                              // opacity. The order must match what
                                              // OpacityConverter expects.
                                              var OpacityBinding = new MultiBinding
                                                                      {
                                                                          Converter = new OpacityConverter(),
                                                                          Mode = BindingMode.OneWay
                                                                      };
                                              // Each of these bindings names ViewModel explicitly
                                              // as its Source, so the polygon's own DataContext
                                              // plays no part in resolving them.
                                              OpacityBinding.Bindings.Add(new Binding
                                                                             {
                                                                                 Source = ViewModel,
                                                                                 Path = new PropertyPath("RadarInstellingen.LandFilter"),
                                                                                 Mode = BindingMode.OneWay
                                                                             });
                                              OpacityBinding.Bindings.Add(new Binding
                                                                             {
                                                                                 Source = ViewModel,
                                                                                 Path = new PropertyPath("RadarInstellingen.NeerslagLegenda.Opacity"),
                                                                                 Mode = BindingMode.OneWay,
                                                                                 UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                             });
                                              OpacityBinding.Bindings.Add(new Binding
                                                                             {
                                                                                 Source = ViewModel,
                                                                                 Path = new PropertyPath("RadarInstellingen.FrequentieLegenda.Opacity"),
                                                                                 Mode = BindingMode.OneWay,
                                                                                 UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                             });
                                              // The fill converter receives the cell itself first.
                                              // After it come LandFilter, NeerslagLegenda,
                                              // FrequentieLegenda, NeerslagFilter and
                                              // HistogramSelectie, and last one of Bebouwd or
                                              // Onbebouwd, which is chosen per cell below.
                                              // Reordering these bindings changes which value
                                              // KaartKleurConverter sees at each position.
                                              var KleurBinding = new MultiBinding
                                                                       {
                                                                           Converter = new KaartKleurConverter(),
                                                                           Mode = BindingMode.OneWay
                                                                       };
                                              // The cell is bound OneTime with no path, so the
                                              // converter receives the RadarVak object itself.
                                              // Changes to the cell's own properties do not
                                              // trigger a recolour; only the settings bindings
                                              // below do.
                                              KleurBinding.Bindings.Add(new Binding
                                                                              {
                                                                                  Source = Vak,
                                                                                  Mode = BindingMode.OneTime
                                                                              });
                                              KleurBinding.Bindings.Add(new Binding
                                                                              {
                                                                                  Source = ViewModel,
                                                                                  Path = new PropertyPath("RadarInstellingen.LandFilter"),
                                                                                  Mode = BindingMode.OneWay,
                                                                                  UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                              });
                                              // These bind whole legend objects rather than a
                                              // property of them. The colour therefore updates
                                              // only when the legend reference on
                                              // RadarInstellingen changes, not when a member
                                              // inside it changes.
                                              KleurBinding.Bindings.Add(new Binding
                                                                              {
                                                                                  Source = ViewModel,
                                                                                  Path = new PropertyPath("RadarInstellingen.NeerslagLegenda"),
                                                                                  Mode = BindingMode.OneWay,
                                                                                  UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                              });
                                              KleurBinding.Bindings.Add(new Binding
                                                                              {
                                                                                  Source = ViewModel,
                                                                                  Path = new PropertyPath("RadarInstellingen.FrequentieLegenda"),
                                                                                  Mode = BindingMode.OneWay,
                                                                                  UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                              });
                                              KleurBinding.Bindings.Add(new Binding
                                                                              {
                                                                                  Source = ViewModel,
                                                                                  Path = new PropertyPath("RadarInstellingen.NeerslagFilter"),
                                                                                  Mode = BindingMode.OneWay,
                                                                                  UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                              });
                                              KleurBinding.Bindings.Add(new Binding
                                                                              {
                                                                                  Source = ViewModel,
                                                                                  Path = new PropertyPath("RadarInstellingen.HistogramSelectie"),
                                                                                  Mode = BindingMode.OneWay,
                                                                                  UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                              });
                                              // Built-up and open cells each listen to their own
                                              // settings member. Toggling one of the two therefore
                                              // only re-evaluates cells of that kind. When Bebouwd
                                              // is true or false, exactly one of these two
                                              // bindings is added, as the seventh value.
                                              if (Vak.Bebouwd == true)
                                              {
                                                  KleurBinding.Bindings.Add(new Binding
                                                                                  {
                                                                                      Source = ViewModel,
                                                                                      Path = new PropertyPath("RadarInstellingen.Bebouwd"),
                                                                                      Mode = BindingMode.OneWay,
                                                                                      UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                                  });
                                              }
                                              if (Vak.Bebouwd == false)
                                              {
                                                  KleurBinding.Bindings.Add(new Binding
                                                                                  {
                                                                                      Source = ViewModel,
                                                                                      Path = new PropertyPath("RadarInstellingen.Onbebouwd"),
                                                                                      Mode = BindingMode.OneWay,
                                                                                      UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                                  });
                                              }

                                              // The tooltip converter receives four values: the
                                              // cell, NeerslagFilter, HistogramSelectie, and then
                                              // the same Bebouwd or Onbebouwd choice as the fill.
                                              var ToolTipBinding = new MultiBinding
                                                                       {
                                                                           Converter = new KaartToolTipConverter(),
                                                                           Mode = BindingMode.OneWay
                                                                       };
                                              ToolTipBinding.Bindings.Add(new Binding
                                                                              {
                                                                                  Source = Vak,
                                                                                  Mode = BindingMode.OneTime
                                                                              });
                                              ToolTipBinding.Bindings.Add(new Binding
                                                                              {
                                                                                  Source = ViewModel,
                                                                                  Path = new PropertyPath("RadarInstellingen.NeerslagFilter"),
                                                                                  Mode = BindingMode.OneWay,
                                                                                  UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                              });
                                              ToolTipBinding.Bindings.Add(new Binding
                                                                              {
                                                                                  Source = ViewModel,
                                                                                  Path = new PropertyPath("RadarInstellingen.HistogramSelectie"),
                                                                                  Mode = BindingMode.OneWay,
                                                                                  UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                              });
                                              // This mirrors the fill's choice, so a cell's
                                              // tooltip and colour react to the same built-up or
                                              // open setting.
                                              if (Vak.Bebouwd == true)
                                              {
                                                  ToolTipBinding.Bindings.Add(new Binding
                                                                                  {
                                                                                      Source = ViewModel,
                                                                                      Path = new PropertyPath("RadarInstellingen.Bebouwd"),
                                                                                      Mode = BindingMode.OneWay,
                                                                                      UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                                  });
                                              }
                                              if (Vak.Bebouwd == false)
                                              {
                                                  ToolTipBinding.Bindings.Add(new Binding
                                                                                  {
                                                                                      Source = ViewModel,
                                                                                      Path = new PropertyPath("RadarInstellingen.Onbebouwd"),
                                                                                      Mode = BindingMode.OneWay,
                                                                                      UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                                                                                  });
                                              }
                                              // OpacityProperty and ToolTipProperty are the shared
                                              // UIElement and FrameworkElement properties this
                                              // class inherits, so binding them on the polygon
                                              // affects the polygon and not this control. Fill
                                              // uses the polygon type's own dependency property.
                                              Polygoon.SetBinding(OpacityProperty, OpacityBinding);
                                              Polygoon.SetBinding(MapPolygonExtended.FillProperty, KleurBinding);
                                              Polygoon.SetBinding(ToolTipProperty, ToolTipBinding);

                                              // Laag was assigned by the earlier synchronous
                                              // Invoke, so the null-conditional always finds the
                                              // layer here.
                                              Laag?.Children.Add(Polygoon);
                                              Polygoon = null;
                                          }
                                              );
                    }
                }
            }
            // The filled layer is attached only after every cell has been added, which makes it
            // child 1, right after the background. LandKaartZoom's overlay handling counts on this
            // position.
            Dispatcher.Invoke(() =>
                              {
                                  Kaart.Children.Add(Laag);
                                  Laag = null;
                              });
        }

        /// <summary>
        /// This handler refreshes both tables from the municipalities visible in the current map
        /// view. It then replaces the thin outline overlay, which exists only above zoom level 10.
        /// It does nothing until ViewModel and MainWindow.Window are both available.
        /// </summary>
        private void LandKaartZoom(object sender, EventArgs e)
        {
            // Tabel vullen
            if (ViewModel != null && MainWindow.Window != null)
            {
                // A municipality is kept if any of its three return periods is above zero and at
                // least one of its cells overlaps the visible area. Each cell is reduced to the
                // LocationRect bounding its four corners. Location's constructor takes latitude
                // first, which is why element 1 comes before element 0. For example, a cell whose
                // corners all lie west of the view's western edge fails Intersects and does not
                // count.
                MainWindow.Window.LandGemeentenTabel.ItemsSource = new ObservableCollection<Gemeente>(ViewModel.Gemeenten.Where(Parameter => (Parameter.HerhalingstijdKort > 0 || Parameter.HerhalingstijdMidden > 0 || Parameter.HerhalingstijdLang > 0) && Parameter.RadarVakken.Where(SubParameter => Kaart.BoundingRectangle.Intersects(new LocationRect(new List<Location>
                                                                                                                                                                                                                                                                                                                                           {
                                                                                                                                                                                                                                                                                                                                               new Location(SubParameter.NW[1], SubParameter.NW[0]),
                                                                                                                                                                                                                                                                                                                                               new Location(SubParameter.SW[1], SubParameter.SW[0]),
                                                                                                                                                                                                                                                                                                                                               new Location(SubParameter.SE[1], SubParameter.SE[0]),
                                                                                                                                                                                                                                                                                                                                               new Location(SubParameter.NE[1], SubParameter.NE[0])
                                                                                                                                                                                                                                                                                                                                           }))).Count() > 0));
                // The factor table gets its own new collection built with the same filter. Its
                // contents match the municipality table, but the two tables do not share a
                // collection instance.
                MainWindow.Window.LandFactorenTabel.ItemsSource = new ObservableCollection<Gemeente>(ViewModel.Gemeenten.Where(Parameter => (Parameter.HerhalingstijdKort > 0 || Parameter.HerhalingstijdMidden > 0 || Parameter.HerhalingstijdLang > 0) && Parameter.RadarVakken.Where(SubParameter => Kaart.BoundingRectangle.Intersects(new LocationRect(new List<Location>
                                                                                                                                                                                                                                                                                                                                           {
                                                                                                                                                                                                                                                                                                                                               new Location(SubParameter.NW[1], SubParameter.NW[0]),
                                                                                                                                                                                                                                                                                                                                               new Location(SubParameter.SW[1], SubParameter.SW[0]),
                                                                                                                                                                                                                                                                                                                                               new Location(SubParameter.SE[1], SubParameter.SE[0]),
                                                                                                                                                                                                                                                                                                                                               new Location(SubParameter.NE[1], SubParameter.NE[0])
                                                                                                                                                                                                                                                                                                                                           }))).Count() > 0));

                // Sorting runs only after both ItemsSource assignments, so it applies to the
                // freshly filtered municipality collection.
                MainWindow.Window.LandGemeentenTabelSorteren();

                // Overlay op de kaart die laat zien welke gemeenten nauwkeurig kunnen worden geselecteerd wanneer ingezoomd wordt.
                if (Kaart.Children.Count > 2)
                {
                    // Index 2 is the overlay added at the end of the previous zoom. Removing it
                    // first keeps at most one overlay on the map. If Kaart holds only the
                    // background and the cell layer, nothing is removed.
                    Dispatcher.Invoke(() =>
                                      {
                                          Kaart.Children.RemoveAt(2);
                                      });
                }

                // Outlines appear only when zoomed in past 10. At 12 the overlay is rebuilt on
                // every call, and zooming back out to 9 removes it without drawing a new one.
                if (Kaart.ZoomLevel > 10.0)
                {
                    // As in LandVakkenTekenen, the synchronous Invoke guarantees the layer exists
                    // before any polygon is added to it.
                    MapLayer Laag = null;
                    Dispatcher.Invoke(() =>
                                      {
                                          Laag = new MapLayer();
                                      });
                    // This selects municipalities with at least one cell overlapping the view.
                    // Unlike the table filter, it does not require a return period above zero.
                    foreach (Gemeente Gemeente in new ObservableCollection<Gemeente>(ViewModel.Gemeenten.Where(Parameter => Parameter.RadarVakken.Where(SubParameter => Kaart.BoundingRectangle.Intersects(new LocationRect(new List<Location>
                                                                                                                                                                                                                                                                                                                                       {
                                                                                                                                                                                                                                                                                                                                           new Location(SubParameter.NW[1], SubParameter.NW[0]),
                                                                                                                                                                                                                                                                                                                                           new Location(SubParameter.SW[1], SubParameter.SW[0]),
                                                                                                                                                                                                                                                                                                                                           new Location(SubParameter.SE[1], SubParameter.SE[0]),
                                                                                                                                                                                                                                                                                                                                           new Location(SubParameter.NE[1], SubParameter.NE[0])
                                                                                                                                                                                                                                                                                                                                       }))).Count() > 0)))
                    {
                        // This is set once any cell of the municipality appears in any histogram.
                        // The two breaks stop both loops at that first match.
                        bool Gemeentevalidatie = false;
                        foreach (RadarVak Vak in Gemeente.RadarVakken)
                        {
                            foreach (Histogram Histogram in ViewModel.RadarInstellingen.Histogrammen)
                            {
                                if (Histogram.HistogramVakken.Where(Parameter => Parameter.Vak.Equals(Vak)).FirstOrDefault() != null)
                                {
                                    Gemeentevalidatie = true;
                                    break;
                                }
                            }
                            if (Gemeentevalidatie == true)
                            {
                                break;
                            }
                        }
                        // Once a municipality qualifies, every one of its cells is outlined. That
                        // includes cells outside the view and cells that no histogram holds, so
                        // the whole municipality's shape is visible.
                        if (Gemeentevalidatie == true)
                        {
                            foreach (RadarVak Vak in Gemeente.RadarVakken)
                            {
                                Dispatcher.Invoke(() =>
                                                  {
                                                      // The corner order and the longitude/latitude
                                                      // indexing match LandVakkenTekenen, so each outline
                                                      // falls exactly on the cell it surrounds.
                                                      LocationCollection Punten = new LocationCollection();
                                                      Punten.Add(new Location
                                                                 {
                                                                     Longitude = Vak.NW[0],
                                                                     Latitude = Vak.NW[1]
                                                                 });
                                                      Punten.Add(new Location
                                                                 {
                                                                     Longitude = Vak.SW[0],
                                                                     Latitude = Vak.SW[1]
                                                                 });
                                                      Punten.Add(new Location
                                                                 {
                                                                     Longitude = Vak.SE[0],
                                                                     Latitude = Vak.SE[1]
                                                                 });
                                                      Punten.Add(new Location
                                                                 {
                                                                     Longitude = Vak.NE[0],
                                                                     Latitude = Vak.NE[1]
                                                                 });
                                                      var Polygoon = new MapPolygonExtended
                                                                     {
                                                                         Locations = Punten
                                                                     };
                                                      // No fill is set, so only the border is drawn.
                                                      // Built-up cells get a black border at Z-index 1,
                                                      // which keeps their edges on top where they share a
                                                      // side with open cells drawn in dark green at
                                                      // Z-index 0.
                                                      if (Vak.Bebouwd == true)
                                                      {
                                                          Polygoon.Stroke = Brushes.Black;
                                                          Panel.SetZIndex(Polygoon, 1);
                                                      }
                                                      else
                                                      {
                                                          Polygoon.Stroke = Brushes.DarkGreen;
                                                          Panel.SetZIndex(Polygoon, 0);
                                                      }

                                                      // The low opacity keeps the outlines faint over the
                                                      // coloured cell layer underneath.
                                                      Polygoon.Opacity = 0.2;
                                                      Laag?.Children.Add(Polygoon);
                                                      Polygoon = null;
                                                  });
                            }
                        }
                    }

                    // The layer is appended last, so it becomes child 2 when the map holds only
                    // the background and the cell layer. That is the index the next call removes.
                    Dispatcher.Invoke(() =>
                                      {
                                          Kaart.Children.Add(Laag);
                                          Laag = null;
                                      });
                }
            }
        }
    }
}
