/*
 * Draws a stacked bar chart on HerhalingstijdCanvas for one overview event, with one bar per
 * configured histogram. For each histogram, the events that have a date class are counted per
 * colour band of the recurrence-time legend. The running totals become nested rectangles whose
 * heights are scaled against the municipality's Bebouwd value. A dashed reference line, a code
 * label under each bar and, where a positive ratio exists, a value label above the bar complete
 * the chart. The event handler picks the first visible overview event and passes it to the drawing
 * method, which clears and rebuilds the canvas on every call.
 */
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using MahApps.Metro.Controls;

namespace ValneMex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Pakt de herhalingstijdcanvas en tekent daarin de grafiek met de data van de ViewModel
        /// </summary>
        /// <param name="OverzichtGebeurtenis">De overzichtsgebeurtenis die in de grafiek moet worden weergegeven</param>
        private void HerhalingstijdGrafiekTekenen(HistogramGemeenteGebeurtenis OverzichtGebeurtenis)
        {
            Canvas MijnCanvas = HerhalingstijdCanvas;

            // Each redraw starts from an empty canvas, so repeated calls replace the chart instead
            // of adding a second copy on top of it.
            MijnCanvas.Children.Clear();

            double CanvasBreedte = MijnCanvas.ActualWidth;
            // The bottom 25 units are kept free for the histogram code labels, which sit at bottom
            // 0 with height 25, while the bars start at bottom 25.
            double CanvasHoogte = MijnCanvas.ActualHeight - 25;

            // ActualWidth and ActualHeight are zero before layout, so nothing is drawn until the
            // canvas has a real size.
            if (CanvasBreedte > 0 && CanvasHoogte > 0)
            {
                // The bars share the full width, with a 5-unit gap between neighbours; a 500-wide
                // canvas with 4 histograms gives bars (500 - 3 * 5) / 4 = 121.25 wide.
                double RechthoekBreedte = (CanvasBreedte - (5 * (ViewModel.RadarInstellingen.Histogrammen.Count - 1))) / ViewModel.RadarInstellingen.Histogrammen.Count;

                // The municipality is matched on its description, and its Bebouwd value sets the
                // vertical scale of every rectangle and value label below.
                Gemeente MijnGemeente = ViewModel.Gemeenten.Where(Parameter => Parameter.Omschrijving == OverzichtGebeurtenis.Gemeente).FirstOrDefault();

                if (OverzichtGebeurtenis != null)
                {
                    //Teken gestippelde lijn
                    Line Lijn = new Line()
                    {
                        X1 = 0,
                        X2 = CanvasBreedte,
                        Y1 = CanvasHoogte * 0.33333333333333337,
                        Y2 = CanvasHoogte * 0.33333333333333337,
                        Stroke = Brushes.Black,
                        StrokeThickness = 1,
                        StrokeDashArray = { 4, 4 }
                    };
                    // A bar whose total equals Bebouwd is CanvasHoogte / 1.5 tall and starts 25
                    // above the canvas bottom, so its top lands CanvasHoogte / 3 from the top,
                    // exactly where this dashed line runs; z-index 99 keeps the line above the
                    // rectangles, whose z-indexes go no higher than the number of legend colours.
                    Panel.SetZIndex(Lijn, 99);

                    MijnCanvas.Children.Add(Lijn);

                    foreach (Histogram Histogram in ViewModel.RadarInstellingen.Histogrammen)
                    {
                        //Maak een array van het aantal kleuren in herhalingstijdlegenda lengte
                        int[] KleurenArray = new int[ViewModel.RadarInstellingen.HerhalingstijdLegenda.Kleuren.Count];

                        // ActueleHoogte adds up the counts colour by colour, so each rectangle
                        // shows the running total up to its colour, not just its own count.
                        double ActueleHoogte = 0;
                        double AfgekeurdPercentage = 0;

                        // The histogram's position in the list picks which of the seven numbered
                        // field groups on the event supplies the ratio; positions past 6 keep 0
                        // and get no value label.
                        switch (ViewModel.RadarInstellingen.Histogrammen.IndexOf(Histogram))
                        {
                            case 0:
                                // The ratio is only taken when the matching BG field is set;
                                // otherwise it stays 0 and no value label is drawn.
                                if (OverzichtGebeurtenis.BG1 != null)
                                {
                                    AfgekeurdPercentage = OverzichtGebeurtenis.T1 / OverzichtGebeurtenis.TV1;
                                }
                                break;
                            case 1:
                                if (OverzichtGebeurtenis.BG2 != null)
                                {
                                    AfgekeurdPercentage = OverzichtGebeurtenis.T2 / OverzichtGebeurtenis.TV2;
                                }
                                break;
                            case 2:
                                if (OverzichtGebeurtenis.BG3 != null)
                                {
                                    AfgekeurdPercentage = OverzichtGebeurtenis.T3 / OverzichtGebeurtenis.TV3;
                                }
                                break;
                            case 3:
                                if (OverzichtGebeurtenis.BG4 != null)
                                {
                                    AfgekeurdPercentage = OverzichtGebeurtenis.T4 / OverzichtGebeurtenis.TV4;
                                }
                                break;
                            case 4:
                                if (OverzichtGebeurtenis.BG5 != null)
                                {
                                    AfgekeurdPercentage = OverzichtGebeurtenis.T5 / OverzichtGebeurtenis.TV5;
                                }
                                break;
                            case 5:
                                if (OverzichtGebeurtenis.BG6 != null)
                                {
                                    AfgekeurdPercentage = OverzichtGebeurtenis.T6 / OverzichtGebeurtenis.TV6;
                                }
                                break;
                            case 6:
                                if (OverzichtGebeurtenis.BG7 != null)
                                {
                                    AfgekeurdPercentage = OverzichtGebeurtenis.T7 / OverzichtGebeurtenis.TV7;
                                }
                                break;
                        }

                        //Selecteer alleen gebeurtenissen die datumkleur hebben
                        foreach (HistogramGebeurtenis Gebeurtenis in Histogram.HistogramOverzicht.Where(Parameter => Parameter.DatumActieKlasse != "ZonderKlasse"))
                        {
                            //Voeg één toe aan het aantal per kleur
                            if (ViewModel.RadarInstellingen.HerhalingstijdLegenda.Kleuren.Where(Parameter => Parameter.Grenswaarde <= Gebeurtenis.Herhalingstijd).LastOrDefault() != null)
                            {
                                // An event is counted under the last colour whose Grenswaarde
                                // is at or below its Herhalingstijd, so the colours are expected in
                                // ascending Grenswaarde order. Events below the lowest
                                // threshold are not counted.
                                KleurenArray[ViewModel.RadarInstellingen.HerhalingstijdLegenda.Kleuren.IndexOf(ViewModel.RadarInstellingen.HerhalingstijdLegenda.Kleuren.Where(Parameter => Parameter.Grenswaarde <= Gebeurtenis.Herhalingstijd).LastOrDefault())]++;
                            }
                        }

                        // The code label fills the reserved 25-unit strip under its bar, with the
                        // same width so the text centres under the bar.
                        Label MijnHistogramLabel = new Label()
                        {
                            Content = Histogram.Code,
                            Height = 25,
                            Width = RechthoekBreedte,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Bottom,
                            VerticalContentAlignment = VerticalAlignment.Center
                        };
                        // Left edge is index * (bar width + gap); in the 121.25 example the
                        // histogram at index 2 starts at 2 * 126.25 = 252.5.
                        Canvas.SetLeft(MijnHistogramLabel, ViewModel.RadarInstellingen.Histogrammen.IndexOf(Histogram) * (RechthoekBreedte + 5));
                        Canvas.SetBottom(MijnHistogramLabel, 0);
                        MijnCanvas.Children.Add(MijnHistogramLabel);

                        // Going through the legend in order makes each rectangle at least as tall
                        // as the one before it, because the running total never decreases.
                        foreach (RadarKleur Kleur in ViewModel.RadarInstellingen.HerhalingstijdLegenda.Kleuren)
                        {
                            //Tel alle kleuren op die niet nul zijn voor juiste verhouding
                            ActueleHoogte += KleurenArray[ViewModel.RadarInstellingen.HerhalingstijdLegenda.Kleuren.IndexOf(Kleur)];

                            //Doe zelfde berekening als overzichtscountdown
                            Rectangle MijnRechthoek = new Rectangle()
                            {
                                Height = (ActueleHoogte / (MijnGemeente.Bebouwd * 1.5)) * CanvasHoogte,
                                Width = RechthoekBreedte,
                                Fill = Kleur.LegendaKleur,
                                HorizontalAlignment = HorizontalAlignment.Left,
                                VerticalAlignment = VerticalAlignment.Bottom,
                                SnapsToDevicePixels = true
                            };

                            Canvas.SetLeft(MijnRechthoek, ViewModel.RadarInstellingen.Histogrammen.IndexOf(Histogram) * (RechthoekBreedte + 5));
                            Canvas.SetBottom(MijnRechthoek, 25);
                            // Earlier colours get higher z-indexes, so the shorter cumulative
                            // rectangles lie on top of the taller ones and the bar looks like
                            // stacked segments; with 4 colours the z-indexes run 4, 3, 2, 1.
                            Panel.SetZIndex(MijnRechthoek, KleurenArray.Length - ViewModel.RadarInstellingen.HerhalingstijdLegenda.Kleuren.IndexOf(Kleur));

                            MijnCanvas.Children.Add(MijnRechthoek);
                        }

                        // Only a positive ratio gets a label; the "F" format with invariant
                        // culture shows two decimals with a dot, so 0.25 reads "0.25" whatever the
                        // system settings are.
                        if (AfgekeurdPercentage > 0)
                        {
                            Label MijnPercentageLabel = new Label()
                            {
                                Content = AfgekeurdPercentage.ToString("F", CultureInfo.InvariantCulture),
                                Height = 25,
                                Width = RechthoekBreedte,
                                HorizontalAlignment = HorizontalAlignment.Left,
                                HorizontalContentAlignment = HorizontalAlignment.Center,
                                VerticalAlignment = VerticalAlignment.Bottom,
                                VerticalContentAlignment = VerticalAlignment.Center
                            };
                            Canvas.SetLeft(MijnPercentageLabel, ViewModel.RadarInstellingen.Histogrammen.IndexOf(Histogram) * (RechthoekBreedte + 5));
                            // The value label sits on top of the bar: the bar's total scaled the
                            // same way as the rectangles, plus the 25-unit strip for the code
                            // labels.
                            Canvas.SetBottom(MijnPercentageLabel, (ActueleHoogte / (MijnGemeente.Bebouwd * 1.5)) * CanvasHoogte + 25);

                            MijnCanvas.Children.Add(MijnPercentageLabel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tekent de grafiek voor het geselecteerde gebeurtenissetype
        /// </summary>
        private void HerhalingstijdGrafiekTekenen(object sender, RoutedEventArgs e)
        {
            // The first overview event marked Zichtbaar is drawn; sender and e are not used.
            HistogramGemeenteGebeurtenis GeselecteerdeHistogramGemeenteGebeurtenis = ViewModel.RadarInstellingen.HistogramGebeurtenisOverzicht.Where(Parameter => Parameter.Zichtbaar).FirstOrDefault();
            // With no visible event nothing is drawn, and the canvas keeps whatever it showed
            // before.
            if (GeselecteerdeHistogramGemeenteGebeurtenis != null)
            {
                HerhalingstijdGrafiekTekenen(GeselecteerdeHistogramGemeenteGebeurtenis);
            }
        }
    }
}
