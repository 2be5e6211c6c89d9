using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ValneMex
{
    /// <summary>
    /// One radar cell reading for one duration window: the cell, the start time, the rainfall
    /// amount and the return period computed from it. Vak, Datum, Neerslag and Herhalingstijd raise
    /// PropertyChanged only when the value really changes; Zichtbaar raises it on every set.
    /// Aantal always starts with 24 zeroed slots, indexed 0 to 23; assigning another array replaces
    /// that length. Changes to Index, Aantal, AbsX, HistogramWaarden and DatumActieKlasse are not
    /// announced.
    /// </summary>
    public class HistogramGebeurtenis : INotifyPropertyChanged
    {
        public HistogramGebeurtenis()
        {
            Aantal = new int[24];
        }

        public int Index { get; set; }
        public int[] Aantal { get; set; }

        /// <summary>
        /// Grid column matched against Gemeente.RDX and its options when the radar cells are drawn.
        /// </summary>
        public int AbsX { get; set; }

        /// <summary>
        /// Colour bands for the cells of this event. Starts empty rather than null, so a filter on
        /// it finds nothing until bands are added.
        /// </summary>
        public ObservableCollection<HistogramInstellingen> HistogramWaarden { get; set; } = new ObservableCollection<HistogramInstellingen>();

        /// <summary>
        /// Null until assigned; the histogram chart skips events whose class is "ZonderKlasse".
        /// </summary>
        public string DatumActieKlasse { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string Naam)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Naam));
        }

        private bool _zichtbaar = false;
        public bool Zichtbaar
        {
            get { return _zichtbaar; }
            set
            {
                _zichtbaar = value;
                RaisePropertyChanged(nameof(Zichtbaar));
            }
        }

        private RadarVak fVak;
        public RadarVak Vak
        {
            get { return fVak; }
            set
            {
                // A reference comparison, so assigning an equal but separate RadarVak still raises
                // the event.
                if (fVak != value)
                {
                    fVak = value;
                    RaisePropertyChanged(nameof(Vak));
                }
            }
        }
        private DateTime fDatum;
        public DateTime Datum
        {
            get { return fDatum; }
            set
            {
                if (fDatum != value)
                {
                    fDatum = value;
                    RaisePropertyChanged(nameof(Datum));
                }
            }
        }
        private double fNeerslag;
        public double Neerslag
        {
            get { return fNeerslag; }
            set
            {
                // An exact double comparison; NaN never equals itself, so setting NaN always
                // raises the event.
                if (fNeerslag != value)
                {
                    fNeerslag = value;
                    RaisePropertyChanged(nameof(Neerslag));
                }
            }
        }
        private double fHerhalingstijd;
        public double Herhalingstijd
        {
            get { return fHerhalingstijd; }
            set
            {
                if (fHerhalingstijd != value)
                {
                    fHerhalingstijd = value;
                    RaisePropertyChanged(nameof(Herhalingstijd));
                }
            }
        }
    }
}
