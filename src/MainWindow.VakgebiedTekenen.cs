/*
 * Draws one map area as a polygon on the radar layer and keeps its look tied to the view model
 * through data bindings. TekenVakgebied builds the polygon from the four corners of Vak and sets
 * its outline and stacking by whether the area is built up. It ties visibility to the
 * municipality's Actief flag and opacity to the precipitation legend. Fill and tooltip come from
 * two converters, each fed one long ordered list of values: Vak, the radar settings, this
 * municipality's events and all histograms. RadarPeriodeFilter tests whether a rain gauge value's
 * date range overlaps a stored radar time range.
 */
#region Using Directives

using Microsoft.Maps.MapControl.WPF;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using Binding = System.Windows.Data.Binding;
using Panel = System.Windows.Controls.Panel;
using Window = MahApps.Metro.Controls.MetroWindow;

#endregion

namespace ValneMex
{
    public partial class MainWindow : Window
    {
        private sealed partial class VakTekening
        {
            /// <summary>
            /// Builds a fresh polygon on each call and never removes earlier ones, so calling it
            /// twice for the same area stacks two identical polygons on the layer.
            /// </summary>
            internal void TekenVakgebied()
            {
                // Each corner array holds longitude at index 0 and latitude at index 1. The
                // corners are listed NW, SW, SE, NE so they run around the rectangle without
                // crossing, and the polygon closes itself from NE back to NW.
                var hoeken = new LocationCollection
                {
                    new Location
                        {Longitude = Vak.NW[0], Latitude = Vak.NW[1]},
                    new Location
                        {Longitude = Vak.SW[0], Latitude = Vak.SW[1]},
                    new Location
                        {Longitude = Vak.SE[0], Latitude = Vak.SE[1]},
                    new Location
                        {Longitude = Vak.NE[0], Latitude = Vak.NE[1]}
                };

                MapPolygonExtended vakgebied = new MapPolygonExtended
                {
                    Locations = hoeken,
                    StrokeThickness = 1
                };

                // Built-up areas get a black outline at Z-index 1, so they draw above unbuilt
                // areas with a dark green outline at Z-index 0 where edges overlap.
                if (Vak.Bebouwd)
                {
                    vakgebied.Stroke = Brushes.Black;
                    Panel.SetZIndex(vakgebied, 1);
                }
                else
                {
                    vakgebied.Stroke = Brushes.DarkGreen;
                    Panel.SetZIndex(vakgebied, 0);
                }

                // BooleanToVisibilityConverter turns Actief true into Visible and false into
                // Collapsed, so switching a municipality off hides all of its area polygons at
                // once.
                var binding =
                    new Binding(
                        "Actief")
                    {
                        Source = VakGemeente.Gemeente,
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger =
                            UpdateSourceTrigger.PropertyChanged,
                        Converter = new BooleanToVisibilityConverter()
                    };
                vakgebied.SetBinding(UIElement.VisibilityProperty,
                    binding);

                // WPF hands the converter the values as an array in the order the child bindings
                // are added below. Inserting or removing an entry shifts the index of every value
                // after it, so the converter must change with it.
                MultiBinding multiBinding = new MultiBinding
                {
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged,
                    Converter = new HistogramKleurConverter()
                };

                // Has a Source but no Path, so the value at index 0 is the Vak object itself
                // rather than one of its properties.
                multiBinding.Bindings.Add(new Binding
                {
                    Source = Vak,
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                // Child bindings with a Path but no Source resolve against the polygon's inherited
                // DataContext, which it gets from the radar layer it is added to at the end. In
                // this list DataFilter is index 1, NeerslagLegenda 2, FrequentieLegenda 3 and
                // Filter 4.
                multiBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.DataFilter"),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                multiBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.NeerslagLegenda"),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                multiBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.FrequentieLegenda"),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                multiBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.Filter"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                multiBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.NeerslagFilter"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                multiBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.FilterBegin"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                multiBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.FilterEind"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                multiBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.HistogramSelectie"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                multiBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.Bebouwd"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                multiBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.Onbebouwd"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                // Resolved from the DataContext root, not under RadarInstellingen. In the fill
                // list it lands at index 11, with Aanpassing at 12.
                multiBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("Meldingen"),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                multiBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.Aanpassing"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });

                // Adds only events for this municipality whose Kern is empty or whitespace. The
                // collection is read once, at draw time, so events added later are not passed to
                // the converter. The number of entries varies per municipality and starts at index
                // 13.
                foreach (var item in VakGemeente.Venster.ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht.Where(Parameter => Parameter.Gemeente.Equals(VakGemeente.Gemeente.Omschrijving) &&
                                                                                                                          string.IsNullOrWhiteSpace(Parameter.Kern)))
                {
                    multiBinding.Bindings.Add(
                        new Binding {Source = item});
                }

                // A constant string between the two variable-length groups. Since neither group
                // has a fixed count, it is the only fixed point in the values array that shows
                // where the events end and the histograms begin.
                multiBinding.Bindings.Add(new Binding {Source = "histogrammen"});

                // Histograms are passed largest Minuten first. With Minuten values 5, 60 and 30,
                // they follow the marker as 60, 30, 5. Like the events, this is a snapshot taken
                // at draw time.
                foreach (var item in VakGemeente.Venster.ViewModel.RadarInstellingen.Histogrammen.OrderByDescending(Parameter => Parameter.Minuten))
                {
                    multiBinding.Bindings.Add(new Binding {Source = item});
                }

                // Has no Source, so like the path bindings it reads NeerslagLegenda from the
                // inherited DataContext. A change to the legend's opacity updates every area
                // polygon.
                var opacityBinding =
                    new Binding(
                        "RadarInstellingen.NeerslagLegenda.Opacity")
                    {
                        Mode = BindingMode.OneWay,
                        UpdateSourceTrigger =
                            UpdateSourceTrigger.PropertyChanged
                    };

                // Same structure as the fill binding, but without DataFilter, NeerslagLegenda and
                // FrequentieLegenda. The indexes therefore differ: Filter is at index 1 here
                // instead of 4, Meldingen at 8 instead of 11, and the events start at 10 instead
                // of 13.
                var tooltipBinding = new MultiBinding
                {
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged,
                    Converter = new HistogramTooltipConverter()
                };

                tooltipBinding.Bindings.Add(new Binding
                {
                    Source = Vak,
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                tooltipBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.Filter"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                tooltipBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.NeerslagFilter"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                tooltipBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.FilterBegin"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                tooltipBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.FilterEind"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                tooltipBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.HistogramSelectie"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                tooltipBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.Bebouwd"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                tooltipBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.Onbebouwd"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                tooltipBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("Meldingen"),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });
                tooltipBinding.Bindings.Add(new Binding
                {
                    Path = new PropertyPath("RadarInstellingen.Aanpassing"),
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger =
                        UpdateSourceTrigger.PropertyChanged
                });

                // Uses the same filter as the fill list, so both converters see the same set of
                // events for this area.
                foreach (var item in VakGemeente.Venster.ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht.Where(Parameter => Parameter.Gemeente.Equals(VakGemeente.Gemeente.Omschrijving) &&
                                                                                                                          string.IsNullOrWhiteSpace(Parameter.Kern)))
                {
                    tooltipBinding.Bindings.Add(
                        new Binding {Source = item});
                }

                // Uses the same marker string as the fill list, keeping the boundary between
                // events and histograms recognisable in the tooltip values too.
                tooltipBinding.Bindings.Add(new Binding {Source = "histogrammen"});

                foreach (var item in VakGemeente.Venster.ViewModel.RadarInstellingen.Histogrammen.OrderByDescending(Parameter => Parameter.Minuten))
                {
                    tooltipBinding.Bindings.Add(new Binding {Source = item});
                }

                // All three bindings are attached only after every child binding has been added.
                // WPF does not allow changing a binding once it is in use, so any new entry must
                // go above this point.
                vakgebied.SetBinding(
                    MapPolygonExtended.FillProperty, multiBinding);
                vakgebied.SetBinding(UIElement.OpacityProperty,
                    opacityBinding);
                vakgebied.SetBinding(
                    FrameworkElement.ToolTipProperty,
                    tooltipBinding);

                // Adding the polygon to the layer's children shows it on the map and gives it the
                // DataContext that the Path-based bindings above need; until then they have
                // nothing to resolve against.
                VakGemeente.Venster.RadarLaag.Children.Add(vakgebied);
            }
        }

        /// <summary>
        /// Holds one radar time window and checks rain gauge values against it. The method fits
        /// directly as a predicate, for example in a Where call.
        /// </summary>
        private sealed class RadarPeriodeFilter
        {
            /// <summary>
            /// A public field that must be assigned before OverlaptMetRadar is called. Changing it
            /// changes the result of every later check.
            /// </summary>
            public Itenso.TimePeriod.TimeRange RadarRange;

            /// <summary>
            /// Returns the result of the Itenso OverlapsWith comparison between the gauge value's
            /// DatumRange and RadarRange. How touching ends are treated is left to that library.
            /// </summary>
            internal bool OverlaptMetRadar(RegenmeterWaarde Parameter)
            {
                return Parameter.DatumRange
                                .OverlapsWith(RadarRange);
            }
        }
    }
}
