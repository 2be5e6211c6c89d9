/*
 * Holds one entry's location name, module details, rainfall total, duration and date span, plus
 * its coordinates kept both as text and as a map Location for binding. Setting either coordinate
 * string reparses both strings and replaces Location, so the map point follows the text. Setting
 * Location directly leaves the strings as they were. Only Verwijderen, the coordinate strings and
 * Location raise PropertyChanged; the other properties change without notice.
 */
using Microsoft.Maps.MapControl.WPF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace ValneMex
{
    public class Bui : INotifyPropertyChanged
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

        public string Locatie { get; set; }

        public string ModuleNaam { get; set; }

        public string ModuleType { get; set; }

        public double Neerslag { get; set; }

        public int Duur { get; set; }

        public DateTime DatumBegin { get; set; }

        public DateTime DatumEind { get; set; }

        public string Breedtegraad
        {
            get
            {
                return _breedtegraad;
            }
            set
            {
                _breedtegraad = value;
                // Both strings are reparsed with the invariant culture, so only a dot counts as a
                // decimal separator. A failed parse gives 0, and so does the empty string the
                // fields start with. For example, setting Breedtegraad to "52.1" before any
                // Lengtegraad gives a Location of 52.1, 0 until Lengtegraad is set.
                double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double breedtegraad);
                double.TryParse(_lengtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out double lengtegraad);
                // A new Location instance is assigned rather than the old one being changed, so
                // bindings receive a different object with the Location notification below.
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
                // Mirrors the latitude setter: the stored latitude text is parsed again together
                // with the new longitude.
                double.TryParse(_breedtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out double breedtegraad);
                double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double lengtegraad);
                _location = new Microsoft.Maps.MapControl.WPF.Location { Latitude = breedtegraad, Longitude = lengtegraad };
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Lengtegraad"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Location"));
            }
        }

        public RadarVak Vak { get; set; }

        /// <summary>
        /// Rainfall per data point of the rain gauge, as read from the sheet. Starts empty rather
        /// than null.
        /// </summary>
        public Dictionary<DateDatapunt, string> DatapuntNeerslag { get; set; } = new Dictionary<DateDatapunt, string>();

        private Microsoft.Maps.MapControl.WPF.Location _location = new Microsoft.Maps.MapControl.WPF.Location();

        public Microsoft.Maps.MapControl.WPF.Location Location
        {
            get
            {
                return _location;
            }
            set
            {
                // Breedtegraad and Lengtegraad are not written back from here, and the next
                // coordinate string that is set replaces this value.
                _location = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Location"));
            }
        }

        private string _breedtegraad = string.Empty;
        private string _lengtegraad = string.Empty;
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
