using System;

namespace ValneMex
{
    /// <summary>
    /// One radar cell reading for one duration window: the cell, the start time, the rainfall
    /// amount and the return period computed from it. Every setter raises PropertyChanged only when
    /// the value really changes.
    /// </summary>
    public class HistogramGebeurtenis : ObservableObject
    {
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
