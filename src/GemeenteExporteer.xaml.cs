using System.IO;
using System.Linq;
using System.Windows;
using MahApps.Metro.Controls;

namespace ValneMex
{
    /// <summary>
    /// Exports the radar cells of one municipality to "gemeenten/&lt;naam&gt;.txt" in the projects
    /// directory, one line per cell: X;Y;Bebouwd;Kern.
    /// </summary>
    public partial class GemeenteExporteer : MetroWindow
    {
        private Gemeente Gemeente;
        private string Bestand;

        public GemeenteExporteer(Gemeente Gemeente)
        {
            InitializeComponent();

            this.Gemeente = Gemeente;
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // The projects directory comes from the ViewModel the owner passes as DataContext.
            Bestand = Path.Combine(Path.Combine((DataContext as ViewModel).Instellingen.ProjectenDirectory, "gemeenten"), Gemeente.Omschrijving + ".txt");
            BestandLabel.Content = Bestand;
        }

        private void Exporteren(object sender, RoutedEventArgs e)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Bestand));
            File.WriteAllLines(Bestand, new[] { "X;Y;Bebouwd;Kern" }.Concat(Gemeente.RadarVakken.Select(Vak => Vak.X + ";" + Vak.Y + ";" + Vak.Bebouwd + ";" + Vak.Kern)));

            DialogResult = true;
        }

        private void Annuleren(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
