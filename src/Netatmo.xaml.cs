/*
 * Shows one Netatmo station's precipitation series as a bar chart drawn in code. The constructor
 * stores the station and builds the title from its ID and the first and last sample dates. Tekenen
 * runs on a canvas SizeChanged event. It clears the canvas and redraws at the new size: a label
 * with the station total, two dashed guide lines, one bar for each sample that has rain, and
 * vertical markers every 36 samples.
 */
using MahApps.Metro.Controls;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ValneMex
{
    /// <summary>
    /// Interaction logic for Netatmo.xaml
    /// </summary>
    public partial class Netatmo : MetroWindow
    {
        private NetatmoStation Station;

        public Netatmo(NetatmoStation Station)
        {
            InitializeComponent();

            this.Station = Station;

            // The title dates use the yyyyMMdd format, taken from the first and last entries of
            // Waarden.
            this.Title = "NETATMO - " + Station.ID + " [" + Station.Waarden.FirstOrDefault().Datum.ToString("yyyyMMdd") +
                " - " + Station.Waarden.LastOrDefault().Datum.ToString("yyyyMMdd") + "]";
        }

        private void Tekenen(object sender, SizeChangedEventArgs e)
        {
            Canvas Canvas = sender as Canvas;

            // Clearing first lets each resize rebuild the chart from scratch instead of stacking
            // copies on top of the old one.
            Canvas.Children.Clear();

            double H = Canvas.ActualHeight;
            double W = Canvas.ActualWidth;
            double X = 0;

            Label Header = new Label()
            {
                Content = Station.Neerslag.ToString("F", CultureInfo.InvariantCulture) + " mm",
                VerticalContentAlignment = VerticalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left
            };

            Canvas.SetLeft(Header, 0);
            Canvas.SetTop(Header, 0);
            Canvas.Children.Add(Header);

            // The lines sit at one third and two thirds of H from the top. With bars scaled so
            // that 15 fills the height, they mark the levels 10 and 5 measured from the bottom.
            for (int Lijn = 0; Lijn < 2; Lijn++)
            {
                Line Capaciteit = new Line()
                {
                    X1 = 0,
                    X2 = W,
                    Y1 = (1 + Lijn) / ((double)3) * H,
                    Y2 = (1 + Lijn) / ((double)3) * H,
                    Stroke = Brushes.Black,
                    StrokeThickness = 1, 
                    StrokeDashArray = new DoubleCollection() { 6, 6 }
                };

                // Aliased edges keep the thin dashed lines crisp. A z-index of -1 puts them behind
                // the bars.
                RenderOptions.SetEdgeMode(Capaciteit, EdgeMode.Aliased);
                Panel.SetZIndex(Capaciteit, -1);
                Canvas.Children.Add(Capaciteit);
            }

            foreach (RegenmeterWaarde Waarde in Station.Waarden)
            {
                if (Waarde.Neerslag > 0)
                {
                    // The height is Neerslag divided by 15, times H, so a value of 15 reaches the
                    // full canvas height and larger values extend past the top. Each sample gets
                    // an equal slot of W divided by the number of samples.
                    Rectangle Rectangle = new Rectangle()
                    {
                        Height = Waarde.Neerslag / 15 * H,
                        Width = W / Station.Waarden.Count,
                        Fill = new BrushConverter().ConvertFrom("#376092") as SolidColorBrush,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Bottom,
                        SnapsToDevicePixels = true
                    };

                    // Bars are anchored to the bottom edge at the running X position.
                    Canvas.SetLeft(Rectangle, X);
                    Canvas.SetBottom(Rectangle, 0);

                    StackPanel StackPanel = new StackPanel() { Orientation = Orientation.Vertical };
                    StackPanel.Children.Add(new TextBlock() { FontWeight = FontWeights.SemiBold, Text = Waarde.Datum.ToString("yyyyMMdd HH:mm:ss") + " UTC" });
                    StackPanel.Children.Add(new TextBlock() { Text = Waarde.Neerslag.ToString("F", CultureInfo.InvariantCulture) + " mm" });

                    Rectangle.ToolTip = StackPanel;
                    Canvas.Children.Add(Rectangle);
                }

                // X advances for every sample, including dry ones, so each bar keeps its own time
                // slot and dry periods show as empty space.
                X += W / Station.Waarden.Count;

                // IndexOf finds the sample's position, so a marker follows samples 36, 72 and so
                // on. Every 288th sample, which is 8 × 36, gets a 2-pixel line.
                if ((Station.Waarden.IndexOf(Waarde) + 1) % 36 == 0)
                {
                    Line Markering = new Line()
                    {
                        X1 = X,
                        X2 = X,
                        Y1 = 0,
                        Y2 = H,
                        Stroke = Brushes.Black,
                        StrokeThickness = 1,
                        StrokeDashArray = new DoubleCollection() { 4, 4 }
                    };

                    if ((Station.Waarden.IndexOf(Waarde) + 1) % 288 == 0)
                    {
                        Markering.StrokeThickness = 2;
                    }

                    RenderOptions.SetEdgeMode(Markering, EdgeMode.Aliased);
                    Panel.SetZIndex(Markering, -1);
                    Canvas.Children.Add(Markering);
                }
            }
        }
    }
}
