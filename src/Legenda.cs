using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ValneMex
{
    /// <summary>
    /// Colour legend. Every setter raises PropertyChanged. Adding or removing colours is reported
    /// by the collection itself through CollectionChanged.
    /// </summary>
    public class Legenda : INotifyPropertyChanged
    {
        private string _naam = string.Empty;

        private bool _default = false;

        /// <summary>
        /// WPF opacity runs from 0 to 1, so 0.6 draws at 60 percent. Nothing here clamps values
        /// outside that range.
        /// </summary>
        private double _opacity = 0.6;

        /// <summary>
        /// Starts as an empty collection, not null.
        /// </summary>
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
