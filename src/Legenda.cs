/*
 * Describes a named colour legend with a Default flag, an opacity and an ordered collection of
 * RadarKleur entries, and draws those entries as an image of bands. Replacing Kleuren announces
 * both Kleuren and LegendaAfbeelding. Adding to or removing from the existing collection raises
 * only that collection's own events, not a LegendaAfbeelding change.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ValneMex
{
    public class Legenda : INotifyPropertyChanged
    {
        private string _naam = string.Empty;

        private bool _default = false;

        /// <summary>
        /// Starts at 0.6; the setter stores any value it is given without limiting it to the 0 to 1
        /// range.
        /// </summary>
        private double _opacity = 0.6;

        private ObservableCollection<RadarKleur> _kleuren = new ObservableCollection<RadarKleur>();

        public string Naam
        {
            get
            {
                return _naam;
            }
            set
            {
                _naam = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Naam"));
            }
        }

        public bool Default
        {
            get
            {
                return _default;
            }
            set
            {
                _default = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Default"));
            }
        }

        public ObservableCollection<RadarKleur> Kleuren
        {
            get
            {
                return _kleuren;
            }
            set
            {
                _kleuren = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Kleuren"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LegendaAfbeelding"));
            }
        }

        /// <summary>
        /// One band per colour, left to right in the order of Kleuren, built anew on every read.
        /// </summary>
        public ImageSource LegendaAfbeelding
        {
            get
            {
                DrawingGroup Banden = new DrawingGroup();
                // With an empty Kleuren no bands are added and an empty drawing is returned.
                for (int i = 0; i < _kleuren.Count; i++)
                {
                    // Colour i fills the unit square from x = i to i + 1, with no outline pen.
                    // Three colours, for example, give a drawing 3 units wide and 1 high.
                    Banden.Children.Add(new GeometryDrawing(new SolidColorBrush(_kleuren[i].Kleur), null, new RectangleGeometry(new Rect(i, 0, 1, 1))));
                }
                return new DrawingImage(Banden);
            }
        }

        public double Opacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                _opacity = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Opacity"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
