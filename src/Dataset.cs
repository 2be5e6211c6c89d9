/*
 * Describes one radar data source: a code, a web location, a local folder, a set of dates and a
 * collection of ground echoes. Actief, Geladen, Tellingen, Opacity and WebDatumEind raise
 * PropertyChanged on every set, even when the value is unchanged. The other properties do not
 * notify.
 */
using Microsoft.Maps.MapControl.WPF;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ValneMex
{
    public class Dataset : INotifyPropertyChanged
    {
        /// <summary>
        /// Opacity reads 0.3 until it is set.
        /// </summary>
        private double _opacity = 0.3;

        public string Code { get; set; }
        public string WebCode { get; set; }
        public string Pad { get; set; }
        public DateTime Datum { get; set; }
        public DateTime DatumBegin { get; set; }
        public DateTime DatumEind { get; set; }   
        /// <summary>
        /// Each dataset built in ViewModel gets an empty collection here. A Dataset created
        /// elsewhere keeps null unless it is given one.
        /// </summary>
        public ObservableCollection<GrondEcho> GrondEchos { get; set; }

        private bool _actief;
        public bool Actief
        {
            get { return _actief; }
            set { _actief = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Actief))); }
        }

        private bool _geladen;
        public bool Geladen
        {
            get { return _geladen; }
            set { _geladen = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Geladen))); }
        }

        private bool _tellingen;
        public bool Tellingen
        {
            get { return _tellingen; }
            set { _tellingen = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Tellingen))); }
        }

        public double Opacity
        {
            get { return _opacity; }
            set { _opacity = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Opacity))); }
        }

        /// <summary>
        /// WebDatumEind notifies on change but DatumEind does not, so only WebDatumEind updates
        /// bound views by itself.
        /// </summary>
        private DateTime _webDatumEind;
        public DateTime WebDatumEind
        {
            get { return _webDatumEind; }
            set { _webDatumEind = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WebDatumEind))); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
