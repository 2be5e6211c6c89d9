/*
 * Stores one search with a description, Neerslag and M60 figures, two dates, a duration, four
 * corner Locations, a zoom level, and a centre kept both as coordinate text and as a map Location.
 * Only Verwijderen, the two coordinate strings and Location raise PropertyChanged. Each coordinate
 * setter rebuilds Location from both strings.
 */
using Microsoft.Maps.MapControl.WPF;
using System;
using System.ComponentModel;
using System.Globalization;

namespace ValneMex
{
    public class NetatmoZoekopdracht : INotifyPropertyChanged
    {
        private bool _verwijderen;

        public bool Verwijderen
        {
            get
            {
                return _verwijderen;
            }
            set
            {
                _verwijderen = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Verwijderen"));
            }
        }

        public string Omschrijving { get; set; }

        public double Neerslag { get; set; }

        public double M60 { get; set; }

        public DateTime DatumArchief { get; set; }

        public DateTime Datum { get; set; }

        /// <summary>
        /// A double here, whereas Bui.Duur is an int.
        /// </summary>
        public double Duur { get; set; }

        /// <summary>
        /// NW, SW, SE and NE are independent auto-properties that stay null until set; the class
        /// derives none of them from Location or from each other.
        /// </summary>
        public Microsoft.Maps.MapControl.WPF.Location NW { get; set; }

        public Microsoft.Maps.MapControl.WPF.Location SW { get; set; }

        public Microsoft.Maps.MapControl.WPF.Location SE { get; set; }

        public Microsoft.Maps.MapControl.WPF.Location NE { get; set; }

        public string Breedtegraad
        {
            get
            {
                return _breedtegraad;
            }
            set
            {
                _breedtegraad = value;
                // Both strings are parsed with the invariant culture, and a failed or empty parse
                // gives 0, so the centre is complete only once both strings are set.
                double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double breedtegraad);
                double.TryParse(_lengtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out double lengtegraad);
                _location = new Microsoft.Maps.MapControl.WPF.Location { Latitude = breedtegraad, Longitude = lengtegraad };
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Breedtegraad"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Location"));
            }
        }

        public string Lengtegraad
        {
            get
            {
                return _lengtegraad;
            }
            set
            {
                _lengtegraad = value;
                // Performs the same rebuild as the latitude setter, reading the stored latitude
                // text.
                double.TryParse(_breedtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out double breedtegraad);
                double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double lengtegraad);
                _location = new Microsoft.Maps.MapControl.WPF.Location { Latitude = breedtegraad, Longitude = lengtegraad };
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Lengtegraad"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Location"));
            }
        }

        private Microsoft.Maps.MapControl.WPF.Location _location = new Microsoft.Maps.MapControl.WPF.Location();

        public Microsoft.Maps.MapControl.WPF.Location Location
        {
            get
            {
                return _location;
            }
            set
            {
                // A direct set leaves Breedtegraad and Lengtegraad unchanged.
                _location = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Location"));
            }
        }

        /// <summary>
        /// A plain double with no change notification.
        /// </summary>
        public double Zoom { get; set; }

        private string _breedtegraad = string.Empty;
        private string _lengtegraad = string.Empty;
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
