using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ValneMex
{
    public static class Functies
    {
        /// <summary>
        /// Builds a row with a label, a slider inside the given border on a background of the
        /// given colour, and a text that starts as Waarde and then shows the slider's whole-number
        /// position.
        /// </summary>
        public static StackPanel KnopSchuifbalkStackLayout(string Tekst, string Waarde, Color Kleur, Border Rand, TextBox TekstVak)
        {
            StackPanel StackPanel = new StackPanel
            {
                Margin = FormatMarge.Rand(10, 10, 5, 10),
                Orientation = Orientation.Horizontal
            };

            TextBlock WaardeTekstBlok = new TextBlock { Text = Waarde, Margin = FormatMarge.Links(10), VerticalAlignment = VerticalAlignment.Center };

            Slider Schuifbalk = new Slider { Width = 150, Minimum = 0, Maximum = 100 };
            Schuifbalk.ValueChanged += (Afzender, e) =>
            {
                WaardeTekstBlok.Text = ((int)e.NewValue).ToString();
            };

            Rand.Background = new SolidColorBrush(Kleur);
            Rand.Child = Schuifbalk;

            StackPanel.Children.Add(new TextBlock { Text = Tekst, Margin = FormatMarge.Rand(0, 0, 10, 0), VerticalAlignment = VerticalAlignment.Center });
            StackPanel.Children.Add(Rand);
            StackPanel.Children.Add(WaardeTekstBlok);

            return StackPanel;
        }
    }
}
