/*
 * Handles the end of a rain-gauge import, unlocking and resetting the radar selection, keyboard
 * shortcuts per menu tab, timed playback, and new legends for the main window. Keys and the import
 * result change the shared settings in ViewModel.RadarInstellingen (axis maximum, selected tile,
 * aggregation step, date range). Then SelectieVakTekenen and RegenmeterTekenen redraw from those
 * settings: the selected tile's outline on the map and two bar charts, one for the radar tile and
 * one for the gauge, each on its own canvas. The two canvases scroll together, and a
 * BedekkingFactor window, held in a field, is told to redraw when the selection or aggregation
 * changes.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Maps.MapControl.WPF;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
namespace ValneMex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Runs when the background import finishes, on the UI thread through the worker's
        /// completed event. It draws the gauge chart and its marker before the progress dialog
        /// closes. Only after that does it branch on whether the import failed.
        /// </summary>
        private async void ImporteerRegenmeterCompleet(object sender, RunWorkerCompletedEventArgs e)
        {
            /* import compleet, visualisaties volgend op in import compleet */
            RegenmeterTekenen();

            // A red 20-pixel circle marks the gauge position on the map. It takes the window's own
            // tooltip.
            Ellipse Meter = new Ellipse() {
                Height = 20,
                Width = 20,
                ToolTip = this.ToolTip,
                StrokeThickness = 2,
                Stroke = Brushes.Black,
                Fill = Brushes.Red
            };
            // The marker's Z-index of 99 keeps it above the map tiles and just below the red
            // selection outline, which SelectieVakTekenen draws at 100.
            Panel.SetZIndex(Meter, 99);
            // The marker is placed even when the import failed, at whatever coordinates the
            // settings hold at that point.
            RadarZoekLaag.AddChild(Meter, new Location() { 
                Latitude = ViewModel.RadarInstellingen.MeterBreedtegraad,
                Longitude = ViewModel.RadarInstellingen.MeterLengtegraad
            });

            // The progress dialog is closed before any message dialog opens, so the two dialogs
            // never stack.
            await this.VoortgangsDialoog.CloseAsync();

            // On failure the Excel COM objects are released here; on success this code leaves them
            // alone.
            if (e.Error != null)
            {
                /* foutafhandeling */

                // release instanties
                this.Sheet = null;

                // The workbook and the application are closed in separate try blocks, so a failure
                // while closing one still lets the other be quit and released.
                try
                {
                    this.Werkboek.Close(null, null, null);
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.Werkboek);
                    this.Werkboek = null;
                } catch (Exception) { }

                try
                {
                    this.ExcelApplicatie.Quit();
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.ExcelApplicatie);
                    this.ExcelApplicatie = null;
                } catch (Exception) { }

                // release com object system
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();

                await ShowMessage("IMPORTEREN", "Er is een fout opgetreden bij het importeren.", MessageDialogStyle.Affirmative);
            } else
            {
                await ShowMessage("IMPORTEREN", "Regenmeter geimporteerd vanuit Excel.", MessageDialogStyle.Affirmative);

                // Only one BedekkingFactor window is kept in this field: any earlier one is closed
                // before a new one is made.
                if (this.BedekkingFactorWindow != null)
                {
                    this.BedekkingFactorWindow.Close();
                    this.BedekkingFactorWindow = null;
                }

                // Because the main window is the Owner, the new window stays in front of it and
                // closes along with it. It shares the main window's DataContext, so both views
                // work on the same settings.
                this.BedekkingFactorWindow = new BedekkingFactor() { Owner = this, DataContext = DataContext, Topmost = false };

                this.BedekkingFactorWindow.Show();
            }
        }

        /// <summary>
        /// Undoes a locked radar selection. It clears the map layer, the tile data, the gauge
        /// readings and the location fields, sets the gauge coordinates back to 0, and redraws both
        /// charts as empty grids. The arrow-key navigation in WindowHotkey only works while Slot is
        /// true, so clearing it here also turns that navigation off.
        /// </summary>
        private void RadarOntgrendelen(object sender, EventArgs e)
        {
            this.ViewModel.RadarInstellingen.Slot = false;

            // Removing all children also removes the gauge marker and the red selection outline.
            // Nothing else has to be taken off the map.
            RadarZoekLaag.Children.Clear();

            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.WaitForPendingFinalizers();

            this.ViewModel.RadarInstellingen.RadarVakken.Clear();
            this.ViewModel.RadarInstellingen.RegenmeterWaarden.Clear();
            this.ViewModel.RadarInstellingen.Gemeente = string.Empty;
            this.ViewModel.RadarInstellingen.Locatie = string.Empty;
            this.ViewModel.RadarInstellingen.ModuleNaam = string.Empty;
            this.ViewModel.RadarInstellingen.MeterBreedtegraad = 0;
            this.ViewModel.RadarInstellingen.MeterLengtegraad = 0;

            RadarVerloopLegen();
            RegenmeterVerloopLegen();

            // The canvases may have been widened for scrolling. Setting them back to the visible
            // width of their ScrollViewer removes that extra width. Each canvas must sit directly
            // inside a ScrollViewer, because otherwise the cast gives null and reading ActualWidth
            // throws.
            this.RadarVerloopCanvas.Width = (this.RadarVerloopCanvas.Parent as ScrollViewer).ActualWidth;
            this.RegenmeterVerloopCanvas.Width = (this.RegenmeterVerloopCanvas.Parent as ScrollViewer).ActualWidth;

            this.RadarNeerslagLabel.Content = string.Empty;
            this.RegenmeterNeerslagLabel.Content = string.Empty;

            // The map and charts are drawn again from the now empty settings.
            this.MiddenVakTekenen();
        }

        /// <summary>
        /// Clears the radar canvas and draws dashed horizontal grid lines, spaced evenly over its
        /// height. The canvas size is read before clearing. If the canvas has not been laid out
        /// yet, it is 0 and every line collapses to the top edge.
        /// </summary>
        private void RadarVerloopLegen()
        {
            double Hoogte = this.RadarVerloopCanvas.ActualHeight;
            double Breedte = this.RadarVerloopCanvas.ActualWidth;

            this.RadarVerloopCanvas.Children.Clear();

            // Uses one grid line per 5 units of the axis maximum, minus one, with integer
            // division. For example, AsSelectie 20 gives 3 lines at 1/4, 2/4 and 3/4 of the
            // height. Values below 10 give no lines.
            int aantal_assen = this.ViewModel.RadarInstellingen.AsSelectie / 5 - 1;
            for (int i = 0; i < aantal_assen; i++)
            {
                var lijn = new Line
                {
                    X1 = 0,
                    X2 = Breedte,
                    Y1 = Hoogte * ((double)(i + 1) / (aantal_assen + 1)),
                    Y2 = Hoogte * ((double)(i + 1) / (aantal_assen + 1)),
                    Stroke = Brushes.Black,
                    StrokeThickness = 1,
                    StrokeDashArray = { 6, 6 },
                };
                RenderOptions.SetEdgeMode(lijn, EdgeMode.Aliased);
                // A Z-index of -1 keeps the grid lines behind the bars that SelectieVakTekenen
                // adds later.
                Panel.SetZIndex(lijn, -1);

                this.RadarVerloopCanvas.Children.Add(lijn);
            }
        }

        /// <summary>
        /// Does the same as RadarVerloopLegen, but for the gauge canvas. The grid matches because
        /// both use the same AsSelectie.
        /// </summary>
        private void RegenmeterVerloopLegen()
        {
            double Hoogte = this.RegenmeterVerloopCanvas.ActualHeight;
            double Breedte = this.RegenmeterVerloopCanvas.ActualWidth;

            this.RegenmeterVerloopCanvas.Children.Clear();

            int aantal_assen = this.ViewModel.RadarInstellingen.AsSelectie / 5 - 1;
            for (int i = 0; i < aantal_assen; i++)
            {
                var lijn = new Line
                {
                    X1 = 0,
                    X2 = Breedte,
                    Y1 = Hoogte * ((double)(i + 1) / (aantal_assen + 1)),
                    Y2 = Hoogte * ((double)(i + 1) / (aantal_assen + 1)),
                    Stroke = Brushes.Black,
                    StrokeThickness = 1,
                    StrokeDashArray = { 6, 6 },
                };
                RenderOptions.SetEdgeMode(lijn, EdgeMode.Aliased);
                Panel.SetZIndex(lijn, -1);

                this.RegenmeterVerloopCanvas.Children.Add(lijn);
            }
        }

        /// <summary>
        /// Shortcuts are ignored while focus is in a text box or a date picker, so typing a date or
        /// a name does not trigger them. Ctrl+E and Ctrl+P work on every tab. All other keys depend
        /// on which menu tab is selected.
        /// </summary>
        private void WindowHotkey(object sender, KeyEventArgs e)
        {
            if (!(Keyboard.FocusedElement is DatePickerTextBox)
                && !(Keyboard.FocusedElement is CalendarDayButton)
                && !(Keyboard.FocusedElement is TextBox))
            {
                if (e.Key.Equals(Key.E))
                {
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        GebeurtenisScreenshotMaken(this, new RoutedEventArgs());
                    }
                }

                if (e.Key.Equals(Key.P))
                {
                    if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                    {
                        ScreenshotMaken(this, new RoutedEventArgs());
                    }
                }

                // On the radar measurements tab, a plain E is handled further down. Ctrl+E also
                // reaches that branch, after the screenshot above has been taken.
                if (Menu.SelectedItem.Equals(this.Radarmetingen))
                {
                    // The numpad plus and minus keys step through the axis maximums in
                    // ViewModel.Assen and wrap at both ends. With four entries, plus at index 3
                    // goes to 0 and minus at index 0 goes to 3. Both charts are then redrawn on
                    // the new scale.
                    if (e.Key.Equals(Key.Add))
                    {
                        this.AsIndex++;
                        if (this.AsIndex > this.ViewModel.Assen.Count - 1)
                        {
                            this.AsIndex = 0;
                        }

                        this.ViewModel.RadarInstellingen.AsSelectie = this.ViewModel.Assen[this.AsIndex];

                        SelectieVakTekenen();
                        RegenmeterTekenen();
                    }

                    if (e.Key.Equals(Key.Subtract))
                    {
                        this.AsIndex--;
                        if (this.AsIndex < 0)
                        {
                            this.AsIndex = this.ViewModel.Assen.Count - 1;
                        }

                        this.ViewModel.RadarInstellingen.AsSelectie = this.ViewModel.Assen[this.AsIndex];

                        SelectieVakTekenen();
                        RegenmeterTekenen();
                    }

                    // Space starts or stops playback. A stopped run that ended at the slider
                    // maximum starts again from 0. Each start creates a new 200 ms timer with
                    // StopwatchTick attached. Handled stops Space from also pressing the focused
                    // control.
                    if (e.Key.Equals(Key.Space))
                    {
                        if (Stopwatch.Enabled == false)
                        {
                            if (this.ViewModel.RadarInstellingen.Tijdstip.Equals((int)(this.RadarTijdSlider.Maximum)))
                            {
                                this.ViewModel.RadarInstellingen.Tijdstip = 0;
                            }

                            Stopwatch = new System.Timers.Timer();
                            Stopwatch.Elapsed += StopwatchTick;
                            Stopwatch.Interval = 200;
                            Stopwatch.Start();
                        }
                        else
                        {
                            Stopwatch.Stop();
                        }

                        e.Handled = true;
                    }

                    // The arrow keys move the selected tile only while the selection is locked
                    // (Slot).
                    if (ViewModel.RadarInstellingen.Slot)
                    {
                        if (e.Key.Equals(Key.Left) || e.Key.Equals(Key.Up)
                            || e.Key.Equals(Key.Right) || e.Key.Equals(Key.Down))
                        {
                            int raster;
                            // If Raster cannot be parsed, raster is left at 0.
                            int.TryParse(this.ViewModel.RadarInstellingen.Raster, out raster);

                            // SelectieX is the row and SelectieY the column, matching the X *
                            // raster + Y index used in SelectieVakTekenen. That is why Up and Down
                            // change x and Left and Right change y.
                            int x_move = 0;
                            int y_move = 0;
                            if (e.Key.Equals(Key.Left))
                            {
                                y_move = -1;
                            } else if (e.Key.Equals(Key.Up))
                            {
                                x_move = -1;
                            } else if (e.Key.Equals(Key.Right))
                            {
                                y_move = 1;
                            } else if (e.Key.Equals(Key.Down))
                            {
                                x_move = 1;
                            }

                            int nieuwe_x = this.ViewModel.RadarInstellingen.SelectieX + x_move;
                            int nieuwe_y = this.ViewModel.RadarInstellingen.SelectieY + y_move;
                            // Moving off one edge wraps to the opposite edge. With raster 10, Up
                            // from row 0 goes to row 9, and Right from column 9 goes to column 0.
                            if (nieuwe_x < 0)
                            {
                                nieuwe_x = raster - 1;
                            }
                            if (nieuwe_y < 0)
                            {
                                nieuwe_y = raster - 1;
                            }
                            if (nieuwe_x > raster - 1)
                            {
                                nieuwe_x = 0;
                            }
                            if (nieuwe_y > raster - 1)
                            {
                                nieuwe_y = 0;
                            }

                            this.ViewModel.RadarInstellingen.SelectieX = nieuwe_x;
                            this.ViewModel.RadarInstellingen.SelectieY = nieuwe_y;

                            SelectieVakTekenen();
                        }
                    }

                    // Tab cycles RadarAs through 0 to 3, which SelectieVakTekenen turns into 5,
                    // 10, 15 or 60 minute bars. The second window redraws its radar view as well.
                    if (e.Key.Equals(Key.Tab))
                    {
                        ViewModel.RadarInstellingen.RadarAs++;
                        if (ViewModel.RadarInstellingen.RadarAs > 3)
                        {
                            ViewModel.RadarInstellingen.RadarAs = 0;
                        }

                        SelectieVakTekenen();
                        RegenmeterTekenen();

                        if (this.BedekkingFactorWindow != null)
                        {
                            this.BedekkingFactorWindow.RadarTekenen(this, new EventArgs());
                        }
                    }

                    // E switches Eenheid between 0 and 1. Any value other than 0 becomes 0.
                    if (e.Key.Equals(Key.E))
                    {
                        int Eenheid = this.ViewModel.RadarInstellingen.Eenheid;

                        if (Eenheid.Equals(0))
                        {
                            Eenheid = 1;
                        } else
                        {
                            Eenheid = 0;
                        }

                        this.ViewModel.RadarInstellingen.Eenheid = Eenheid;
                        e.Handled = true;
                        return;
                    }
                }
                else if (Menu.SelectedItem.Equals(this.Radartellingen))
                {
                    // On the radar counts tab, Tab cycles Factor through 0 to 3.
                    if (e.Key.Equals(Key.Tab))
                    {
                        ViewModel.RadarInstellingen.Factor++;
                        if (ViewModel.RadarInstellingen.Factor > 3)
                        {
                            ViewModel.RadarInstellingen.Factor = 0;
                        }
                        e.Handled = true;
                    }

                    // Space centres the map. If a municipality is active, it goes to the first
                    // active one; otherwise it shows the whole country. The stored coordinates are
                    // divided by the number of tiles to get the centre.
                    if (e.Key.Equals(Key.Space))
                    {
                        if (this.ViewModel.Gemeenten.Where(Parameter => Parameter.Actief).Count() > 0)
                        {
                            Gemeente Actief = this.ViewModel.Gemeenten.Where(Parameter => Parameter.Actief).FirstOrDefault();
                            if (Actief.Actief)
                            {
                                this.RadarKaart.Center = new Location()
                                {
                                    Latitude = Actief.Breedtegraad / Actief.RadarVakken.Count,
                                    Longitude = Actief.Lengtegraad / Actief.RadarVakken.Count
                                };

                                // The zoom level depends on how many tile indices the municipality
                                // spans. For example, X from 5 to 40 gives a span of 35, so the
                                // map zooms to 9.75. A span of 25 gives 10.75, and 20 or less
                                // gives 11.75.
                                double x_diff = System.Math.Abs(Actief.RadarVakken.Min(Parameter => Parameter.X) - Actief.RadarVakken.Max(Parameter => Parameter.X));
                                double y_diff = System.Math.Abs(Actief.RadarVakken.Min(Parameter => Parameter.Y) - Actief.RadarVakken.Max(Parameter => Parameter.Y));

                                if (x_diff > 30 || y_diff > 30)
                                {
                                    this.RadarKaart.ZoomLevel = 9.75;
                                }
                                else if (x_diff > 20 || y_diff > 20)
                                {
                                    this.RadarKaart.ZoomLevel = 10.75;
                                }
                                else
                                {
                                    this.RadarKaart.ZoomLevel = 11.75;
                                }

                            }
                        }
                        else
                        {
                            this.RadarKaart.Center = new Location()
                            {
                                Latitude = Nederland.Latitude,
                                Longitude = Nederland.Longitude
                            };
                            this.RadarKaart.ZoomLevel = 7.25;
                        }

                        e.Handled = true;
                        return;
                    }
                } else if (Menu.SelectedItem.Equals(this.Netatmo))
                {
                    // On the Netatmo tab, Escape clears the table selection and Ctrl+S saves the
                    // summary.
                    if (e.Key.Equals(Key.Escape))
                    {
                        NetatmoTabel.SelectedItem = null;

                        e.Handled = true;
                        return;
                    }

                    if (e.Key.Equals(Key.S))
                    {
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                        {
                            NetatmoSamenvattingOpslaan();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread. The body therefore runs
        /// through Dispatcher.Invoke to read the slider and change the settings on the UI thread.
        /// </summary>
        private void StopwatchTick(object sender, System.Timers.ElapsedEventArgs e)
        {
            this.Dispatcher.Invoke(() =>
            {
                int Tijdstip = this.ViewModel.RadarInstellingen.Tijdstip;

                // The time step advances by one per tick and stops at the slider maximum. For
                // example, with a maximum of 287, a tick at 287 computes 288, sets the step back
                // to 287 and stops the timer.
                Tijdstip++;
                if (Tijdstip > (int)(this.RadarTijdSlider.Maximum))
                {
                    Tijdstip = (int)(this.RadarTijdSlider.Maximum);

                    Stopwatch.Stop();
                }

                this.ViewModel.RadarInstellingen.Tijdstip = Tijdstip;
            });
        }

        /// <summary>
        /// Redraws the red outline of the selected tile and the radar bar chart for that tile. It
        /// also tells the BedekkingFactor window, if there is one, to redraw its own selection.
        /// </summary>
        public void SelectieVakTekenen()
        {
            if (this.BedekkingFactorWindow != null)
            {
                this.BedekkingFactorWindow.SelectieVakTekenen();
            }

            // The old outline is found by its Brushes.Red stroke. It is collected into a list
            // first, because removing children while looping over Children would throw.
            List<UIElement> Verwijderen = new List<UIElement>();
            foreach (UIElement Element in this.RadarZoekLaag.Children)
            {
                /* er kan nooit meer dan 2 tekeningen zijn, een radarvak en een plaats van de meter; het kan dus geen Ellipse zijn */
                if (Element.GetType().Equals(typeof(MapPolyline))
                    && (Element as MapPolyline).Stroke.Equals(Brushes.Red))
                {
                    Verwijderen.Add(Element);
                }
            }
            foreach (UIElement Element in Verwijderen)
            {
                this.RadarZoekLaag.Children.Remove(Element);
            }

            int raster;
            int.TryParse(this.ViewModel.RadarInstellingen.Raster, out raster);

            // Tiles are stored row by row. With raster 10, SelectieX 2 and SelectieY 3, the index
            // is 23. An index beyond the list draws nothing at all, not even the time masks.
            int index = this.ViewModel.RadarInstellingen.SelectieX * raster + this.ViewModel.RadarInstellingen.SelectieY;

            if (index < this.ViewModel.RadarInstellingen.RadarVakken.Count)
            {
                RadarVak Radartelling = this.ViewModel.RadarInstellingen.RadarVakken[index];

                // Each corner array holds the longitude at [0] and the latitude at [1]. NW is
                // repeated at the end to close the outline.
                LocationCollection Vierhoek = new LocationCollection()
                {
                    new Location() { Longitude = Radartelling.NW[0], Latitude = Radartelling.NW[1] },
                    new Location() { Longitude = Radartelling.SW[0], Latitude = Radartelling.SW[1] },
                    new Location() { Longitude = Radartelling.SE[0], Latitude = Radartelling.SE[1] },
                    new Location() { Longitude = Radartelling.NE[0], Latitude = Radartelling.NE[1] },
                    new Location() { Longitude = Radartelling.NW[0], Latitude = Radartelling.NW[1] }
                };
                MapPolyline Rand = new MapPolyline()
                {
                    Locations = Vierhoek,
                    Stroke = Brushes.Red,
                    StrokeThickness = 2
                };
                Panel.SetZIndex(Rand, 100);

                this.RadarZoekLaag.Children.Add(Rand);

                /* update radar verloop */
                if (this.ViewModel.RadarInstellingen.RadarVakken.Count > 0
                    && this.ViewModel.RadarInstellingen.RadarVakken.Count > index)
                {
                    double Hoogte = this.RadarVerloopCanvas.ActualHeight;
                    double Breedte = this.RadarVerloopCanvas.ActualWidth;

                    this.RadarVerloopLegen();

                    // Rainfall values are in ten-thousandths of a millimetre, as the /10000 in the
                    // label shows. Scaling by AsSelectie * 10000 therefore makes the top of the
                    // canvas equal AsSelectie millimetres.
                    double Schaal = this.ViewModel.RadarInstellingen.AsSelectie * 10000;

                    if (this.ViewModel.RadarInstellingen.RadarVakken[index] != null
                        && this.ViewModel.RadarInstellingen.RadarVakken[index].Neerslagen != null)
                    {
                        // Sets the bar length in minutes from RadarAs. Any other value keeps the
                        // default of 5.
                        int Gebuffered = 5;
                        switch (this.ViewModel.RadarInstellingen.RadarAs)
                        {
                            case 0: Gebuffered = 5; break;
                            case 1: Gebuffered = 10; break;
                            case 2: Gebuffered = 15; break;
                            case 3: Gebuffered = 60; break;
                        }

                        double Buffer = 0;

                        double Totaal = 0;

                        DateTime DatumTijd = this.ViewModel.RadarInstellingen.DatumBegin;

                        double Tijddiff = 0;
                        double XPositie = 0;
                        // Each value covers 5 minutes. The time is advanced before the check, so a
                        // bar closes when the end of a step lands on a multiple of Gebuffered
                        // minutes. For example, with 15-minute bars starting at 00:00, the steps
                        // ending at 00:05, 00:10 and 00:15 make up one bar.
                        foreach (double Neerslag in this.ViewModel.RadarInstellingen.RadarVakken[index].Neerslagen)
                        {
                            Buffer += Neerslag;
                            Totaal += Neerslag;
                            Tijddiff++;

                            DatumTijd = DatumTijd.AddMinutes(5);
                            if ((DatumTijd.Minute % Gebuffered).Equals(0))
                            {
                                if (Buffer > 0)
                                {
                                    // The height is the mean per 5-minute step, because the buffer
                                    // is divided by the number of steps: 1, 2, 3 or 12. For
                                    // example, a 15-minute buffer of 60000 with AsSelectie 10
                                    // gives 60000 / 3 / 100000, which is 0.2 of the height.
                                    Rectangle rechthoek = new Rectangle()
                                    {
                                        Height = Buffer / (Gebuffered / 5) / Schaal * Hoogte,
                                        Width = Tijddiff * Breedte / (((this.ViewModel.RadarInstellingen.DatumEind.AddDays(1)) - this.ViewModel.RadarInstellingen.DatumBegin).TotalMinutes / 5),
                                        Fill = ((SolidColorBrush)new BrushConverter().ConvertFrom("#376092")),
                                        HorizontalAlignment = HorizontalAlignment.Left,
                                        VerticalAlignment = VerticalAlignment.Bottom,
                                        SnapsToDevicePixels = true
                                    };

                                    Canvas.SetLeft(rechthoek, XPositie);
                                    Canvas.SetBottom(rechthoek, 0);

                                    RadarVerloopCanvas.Children.Add(rechthoek);

                                    Buffer = 0;
                                }
                                // XPositie moves on even when the buffer is 0. Dry periods
                                // therefore leave a gap and later bars keep their place in time.
                                XPositie = XPositie + (Tijddiff * Breedte / (((this.ViewModel.RadarInstellingen.DatumEind.AddDays(1)) - this.ViewModel.RadarInstellingen.DatumBegin).TotalMinutes / 5));
                                Tijddiff = 0;
                            }
                        }

                        /* teken label */
                        RadarNeerslagLabel.Content = "neerslag: " + Math.Round(Totaal / 10000, 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture) + " mm";

                        // Steps left over after the last full period are drawn as a shorter bar at
                        // the end.
                        if (Buffer > 0)
                        {
                            Rectangle rechthoek = new Rectangle()
                            {
                                Height = Buffer / (Gebuffered / 5) / Schaal * Hoogte,
                                Width = Tijddiff * Breedte / (((this.ViewModel.RadarInstellingen.DatumEind.AddDays(1)) - this.ViewModel.RadarInstellingen.DatumBegin).TotalMinutes / 5),
                                Fill = ((SolidColorBrush)new BrushConverter().ConvertFrom("#376092")),
                                HorizontalAlignment = HorizontalAlignment.Left,
                                VerticalAlignment = VerticalAlignment.Bottom,
                                SnapsToDevicePixels = true
                            };

                            Canvas.SetLeft(rechthoek, XPositie);
                            Canvas.SetBottom(rechthoek, 0);

                            RadarVerloopCanvas.Children.Add(rechthoek);
                        }
                    }
                }
                // Both canvases get their time masks drawn again after the bars.
                TijdMaskerTekenen(RadarVerloopCanvas);
                TijdMaskerTekenen(RegenmeterVerloopCanvas);
            }
        }

        #region DIALOGS
        /// <summary>
        /// Marks every key event that reaches it as handled, so the element it is attached to does
        /// not act on any key.
        /// </summary>
        private void RadarKey(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }

        #region MESSAGE DIALOG
        /* aanroep: await this.ShowMessage("titel", "inhoud", MessageDialogStyle.Affirmative); */
        public async Task<MessageDialogResult> ShowMessage(string title, string message, MessageDialogStyle dialogStyle)
        {
            // Sets the theme colour scheme on the window's dialog options each time, before
            // showing the message with those options.
            MetroWindow window = this as MetroWindow;
            window.MetroDialogOptions.ColorScheme = MetroDialogColorScheme.Theme;
            return await DialogManager.ShowMessageAsync(window, title, message, dialogStyle, window.MetroDialogOptions);
        }
        #endregion
        #endregion

        /// <summary>
        /// Draws the gauge readings that fall inside the selected date range as bars on the gauge
        /// canvas, sets the gauge total label, redraws both time masks and appends a line to the
        /// log file. If there are no readings, the chart and label are left as they are.
        /// </summary>
        private void RegenmeterTekenen()
        {
            if (this.ViewModel.RadarInstellingen.RegenmeterWaarden.Count > 0)
            {
                // The sizes are read from the radar canvas, so gauge bars are laid out on the same
                // scale as the radar bars.
                double Hoogte = this.RadarVerloopCanvas.ActualHeight;
                double Breedte = this.RadarVerloopCanvas.ActualWidth;

                this.RegenmeterVerloopLegen();

                // The gauge interval is taken from the first two readings, assuming they are
                // evenly spaced; a single reading gets the 5-minute radar interval. With 10-minute
                // readings over one day, each bar is Breedte/144 wide.
                double timespan = this.ViewModel.RadarInstellingen.RegenmeterWaarden.Count > 1 ? (this.ViewModel.RadarInstellingen.RegenmeterWaarden[1].Datum - this.ViewModel.RadarInstellingen.RegenmeterWaarden[0].Datum).TotalMinutes : 5;
                // Uses the same scale as the radar chart. The gauge bar heights are not averaged,
                // because each reading is one interval.
                double Schaal = this.ViewModel.RadarInstellingen.AsSelectie * 10000;

                double Totaal = 0;
                // The date range includes all of DatumBegin through the whole last day, DatumEind.
                // The filter is half-open, so a reading at midnight after DatumEind is left out.
                foreach (RegenmeterWaarde Meting in this.ViewModel.RadarInstellingen.RegenmeterWaarden.Where(Parameter => Parameter.Datum >= this.ViewModel.RadarInstellingen.DatumBegin && Parameter.Datum < this.ViewModel.RadarInstellingen.DatumEind.AddDays(1)))
                {
                    if (Meting.Neerslag > 0)
                    {
                        Rectangle rechthoek = new Rectangle()
                        {
                            Height = Meting.Neerslag / Schaal * Hoogte,
                            Width = Breedte / (((this.ViewModel.RadarInstellingen.DatumEind.AddDays(1)) - this.ViewModel.RadarInstellingen.DatumBegin).TotalMinutes / timespan),
                            Fill = ((SolidColorBrush)new BrushConverter().ConvertFrom("#376092")),
                            HorizontalAlignment = HorizontalAlignment.Left,
                            VerticalAlignment = VerticalAlignment.Bottom,
                            SnapsToDevicePixels = true
                        };

                        // The position is the minutes since DatumBegin, divided by the minutes per
                        // pixel. For example, with one day on 720 pixels, a reading at 06:00 is
                        // 360 minutes in and so sits at 180 pixels.
                        Canvas.SetLeft(rechthoek, (Meting.Datum - ViewModel.RadarInstellingen.DatumBegin).TotalMinutes / (((this.ViewModel.RadarInstellingen.DatumEind.AddDays(1)) - this.ViewModel.RadarInstellingen.DatumBegin).TotalMinutes / Breedte));
                        Canvas.SetBottom(rechthoek, 0);

                        RegenmeterVerloopCanvas.Children.Add(rechthoek);
                    }

                    Totaal += Meting.Neerslag;
                }

                /* teken label */
                RegenmeterNeerslagLabel.Content = "neerslag: " + Math.Round(Totaal / 10000, 2, MidpointRounding.AwayFromZero).ToString(CultureInfo.InvariantCulture) + " mm";
            }
            TijdMaskerTekenen(RadarVerloopCanvas);
            TijdMaskerTekenen(RegenmeterVerloopCanvas);
            
            // AppendText creates the log file if it is missing, and the using block flushes and
            // closes it after each line.
            using (StreamWriter w = File.AppendText(this.LogPad))
            {
                w.WriteLine("regenmeter getekend");
            }
        }

        /// <summary>
        /// Keeps the two charts aligned by copying each horizontal scroll to the other viewer. The
        /// echo this causes stops because the other offset is then already equal.
        /// </summary>
        private void CanvasScroll(object sender, ScrollChangedEventArgs e)
        {
            if (sender.Equals(RadarScrollViewer))
            {
                this.RegenmeterScrollViewer.ScrollToHorizontalOffset(e.HorizontalOffset);
            } else
            {
                this.RadarScrollViewer.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
        }

        /// <summary>
        /// Picks the legend list from the button that was clicked. It asks for a name, copies the
        /// colours of the list's "default" legend into a new legend, and selects that legend in the
        /// settings.
        /// </summary>
        private async void LegendaToevoegen(object sender, RoutedEventArgs e)
        {
            ObservableCollection<Legenda> Legendas = null;
            if (sender.Equals(this.NeerslagLegendaNieuw))
            {
                Legendas = ViewModel.NeerslagLegendas;
            } else if (sender.Equals(this.FrequentieLegendaNieuw))
            {
                Legendas = ViewModel.FrequentieLegendas;
            } else if (sender.Equals(this.BedekkingLegendaNieuw))
            {
                Legendas = ViewModel.BedekkingLegendas;
            }

            string NieuweLegendaNaam = string.Empty;
            // ContinueWith runs off the UI thread, which is why the duplicate message goes through
            // the Dispatcher. The name is written to the captured local, and awaiting the
            // continuation ensures it is set before it is read below.
            await DialogManager.ShowInputAsync(this, "NIEUWE LEGENDA", "Geef een legendacode op.").ContinueWith(Input =>
            {
                if (Input.Result != null)
                {
                    // A null result means the dialog was cancelled. Names are compared without
                    // regard to case, so "Test" counts as a duplicate of "test". On a duplicate,
                    // the name stays empty and no legend is added.
                    if (Legendas.Where(Parameter => Parameter.Naam.Equals(Input.Result, StringComparison.InvariantCultureIgnoreCase)).Count().Equals(0))
                    {
                        NieuweLegendaNaam = Input.Result;
                    }
                    else
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            this.ShowMessage("NIEUWE LEGENDA", "\"" + Input.Result + "\" bestaat al.", MessageDialogStyle.Affirmative);
                        });
                    }
                }
            });

            // An empty name or one made only of spaces is rejected here, even though it passed the
            // duplicate check.
            if (!string.IsNullOrWhiteSpace(NieuweLegendaNaam))
            {
                Legenda Legenda = new Legenda()
                {
                    Naam = NieuweLegendaNaam
                };

                // The default legend is matched only by the exact, case-sensitive name. Its
                // colours are copied into new RadarKleur objects, so editing the new legend leaves
                // the default unchanged. Without a default, the new legend starts with no colours.
                var StandaardLegenda = Legendas.Where(Parameter => Parameter.Naam.Equals("default")).FirstOrDefault();
                if (StandaardLegenda != null)
                {
                    foreach (var radarkleur in StandaardLegenda.Kleuren)
                    {
                        Legenda.Kleuren.Add(new RadarKleur() { Grenswaarde = radarkleur.Grenswaarde, Kleur = radarkleur.Kleur });
                    }
                }

                Legendas.Add(Legenda);

                // The new legend becomes the active one for its type, chosen by the same button
                // that picked the list.
                if (sender.Equals(NeerslagLegendaNieuw))
                {
                    ViewModel.RadarInstellingen.NeerslagLegenda = Legenda;
                }
                else if (sender.Equals(FrequentieLegendaNieuw))
                {
                    ViewModel.RadarInstellingen.FrequentieLegenda = Legenda;
                }
                else if (sender.Equals(BedekkingLegendaNieuw))
                {
                    ViewModel.RadarInstellingen.BedekkingLegenda = Legenda;
                }
            }
        }
    }
}
