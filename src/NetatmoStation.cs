/*
 * Holds one station for display and calculation: identity fields, coordinate text mirrored into a
 * map Location, an integer X and Y, a Neerslag value, a nullable RadarNeerslag, values M5 to M180,
 * and two collections of RegenmeterWaarde readings. Most displayed values raise PropertyChanged on
 * every set, even when the value is unchanged. The identity fields, X, Y and Afstand do not raise
 * it. Each coordinate setter reparses both strings and rebuilds Location, so the map point
 * reflects both texts as they stand after the latest set.
 */
using Microsoft.Maps.MapControl.WPF;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;

namespace ValneMex
{
    public class NetatmoStation : INotifyPropertyChanged
    {
        /// <summary>
        /// Tabel and Downloaden start false, and each set raises PropertyChanged whether or not the
        /// value changed.
        /// </summary>
        private bool _tabel;

        public bool Tabel
        {
            get
            {
                return _tabel;
            }
            set
            {
                _tabel = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Tabel"));
            }
        }

        private bool _downloaden;

        public bool Downloaden
        {
            get
            {
                return _downloaden;
            }
            set
            {
                _downloaden = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Downloaden"));
            }
        }

        /// <summary>
        /// Starts true, unlike the other two flags, so a station counts as Betrouwbaar until it is
        /// set otherwise.
        /// </summary>
        private bool _betrouwbaar = true;

        public bool Betrouwbaar
        {
            get
            {
                return _betrouwbaar;
            }
            set
            {
                _betrouwbaar = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Betrouwbaar"));
            }
        }

        /// <summary>
        /// Nummer, ID, Code and Module are plain auto-properties with no change notification.
        /// </summary>
        public int Nummer { get; set; }

        public string ID { get; set; }

        public string Code { get; set; }

        public string Module { get; set; }

        private string _breedtegraad = string.Empty;

        public string Breedtegraad
        {
            get
            {
                return _breedtegraad;
            }
            set
            {
                _breedtegraad = value;
                // Both strings are parsed with the invariant culture, and an empty or unreadable
                // string becomes 0. With only Breedtegraad set, Location therefore has a longitude
                // of 0.
                double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double breedtegraad);
                double.TryParse(_lengtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out double lengtegraad);
                // A fresh Location is built on each set rather than the existing one being
                // changed.
                _location = new Microsoft.Maps.MapControl.WPF.Location { Latitude = breedtegraad, Longitude = lengtegraad };
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Breedtegraad"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Location"));
            }
        }

        private string _lengtegraad = string.Empty;

        public string Lengtegraad
        {
            get
            {
                return _lengtegraad;
            }
            set
            {
                _lengtegraad = value;
                // Mirrors the latitude setter: the stored latitude text is parsed again alongside
                // the new value.
                double.TryParse(_breedtegraad, NumberStyles.Any, CultureInfo.InvariantCulture, out double breedtegraad);
                double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double lengtegraad);
                _location = new Microsoft.Maps.MapControl.WPF.Location { Latitude = breedtegraad, Longitude = lengtegraad };
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Lengtegraad"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Location"));
            }
        }

        /// <summary>
        /// An integer position that is separate from the geographic coordinates and is not updated
        /// when they change.
        /// </summary>
        public int X { get; set; }

        public int Y { get; set; }

        private Microsoft.Maps.MapControl.WPF.Location _location = new Microsoft.Maps.MapControl.WPF.Location();

        public Microsoft.Maps.MapControl.WPF.Location Location
        {
            get
            {
                return _location;
            }
            set
            {
                // Setting Location directly does not update the coordinate strings, and the next
                // coordinate string that is set overwrites it.
                _location = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Location"));
            }
        }

        /// <summary>
        /// Starts at -1 rather than 0; the setter accepts any int.
        /// </summary>
        private int _bedekkingFactor = -1;

        public int BedekkingFactor
        {
            get
            {
                return _bedekkingFactor;
            }
            set
            {
                _bedekkingFactor = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BedekkingFactor"));
            }
        }

        private double _neerslag;

        public double Neerslag
        {
            get
            {
                return _neerslag;
            }
            set
            {
                _neerslag = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Neerslag"));
            }
        }

        /// <summary>
        /// Nullable, so null stays distinct from a radar value of 0. Neerslag above, by contrast,
        /// is a plain double that defaults to 0.
        /// </summary>
        private double? _radarNeerslag;

        public double? RadarNeerslag
        {
            get
            {
                return _radarNeerslag;
            }
            set
            {
                _radarNeerslag = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RadarNeerslag"));
            }
        }

        /// <summary>
        /// M5 through M180 all follow the same pattern: a double that raises PropertyChanged on
        /// every set.
        /// </summary>
        private double _m5;

        public double M5
        {
            get
            {
                return _m5;
            }
            set
            {
                _m5 = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("M5"));
            }
        }

        private double _m15;

        public double M15
        {
            get
            {
                return _m15;
            }
            set
            {
                _m15 = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("M15"));
            }
        }

        private double _m30;

        public double M30
        {
            get
            {
                return _m30;
            }
            set
            {
                _m30 = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("M30"));
            }
        }

        private double _m60;

        public double M60
        {
            get
            {
                return _m60;
            }
            set
            {
                _m60 = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("M60"));
            }
        }

        private double _m120;

        public double M120
        {
            get
            {
                return _m120;
            }
            set
            {
                _m120 = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("M120"));
            }
        }

        private double _m180;

        public double M180
        {
            get
            {
                return _m180;
            }
            set
            {
                _m180 = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("M180"));
            }
        }

        /// <summary>
        /// BronWaarden and Waarden are two separate collections that both start empty; nothing here
        /// copies one into the other.
        /// </summary>
        private ObservableCollection<RegenmeterWaarde> _bronWaarden = new ObservableCollection<RegenmeterWaarde>();

        public ObservableCollection<RegenmeterWaarde> BronWaarden
        {
            get
            {
                return _bronWaarden;
            }
            // Replacing the collection raises PropertyChanged. Adding or removing items raises
            // only the ObservableCollection's own CollectionChanged.
            set
            {
                _bronWaarden = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BronWaarden"));
            }
        }

        private ObservableCollection<RegenmeterWaarde> _waarden = new ObservableCollection<RegenmeterWaarde>();

        public ObservableCollection<RegenmeterWaarde> Waarden
        {
            get
            {
                return _waarden;
            }
            set
            {
                _waarden = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Waarden"));
            }
        }

        /// <summary>
        /// A plain double with no notification, so a bound Afstand does not refresh when it
        /// changes.
        /// </summary>
        public double Afstand { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
