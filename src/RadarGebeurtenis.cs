/*
 * Records one event for a RadarVak with a date span, an amount and a duration, and exposes the
 * cell's position as a map Location. Setting Vak copies the cell's double coordinates into a new
 * Location without any parsing. Later changes to that cell's coordinates do not move the Location.
 */
using Microsoft.Maps.MapControl.WPF;
using System;
using System.ComponentModel;

namespace ValneMex
{
    public class RadarGebeurtenis : INotifyPropertyChanged
    {
        private bool _verwijderen;
        /// <summary>
        /// Starts as a new RadarVak, but Location starts as a separate default Location, not one
        /// built from this cell.
        /// </summary>
        private RadarVak _vak = new RadarVak();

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

        public DateTime DatumBegin { get; set; }

        public DateTime DatumEind { get; set; }

        public double Neerslag { get; set; }

        public double Duur { get; set; }

        public RadarVak Vak
        {
            get
            {
                return _vak;
            }
            set
            {
                _vak = value;
                // Vak must not be null: its coordinates are read at once, so a null value is
                // stored and then throws here before any notification is raised.
                _location = new Microsoft.Maps.MapControl.WPF.Location { Latitude = _vak.Breedtegraad, Longitude = _vak.Lengtegraad };
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Vak"));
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
                _location = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Location"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
