/*
 * Holds the Netatmo query period, a duration and a date, and both raise PropertyChanged when set.
 * The constructor writes the backing fields directly, so no change events fire during
 * construction.
 */
using System;
using System.ComponentModel;

namespace ValneMex
{
    public class NetatmoInstellingen : INotifyPropertyChanged
    {
        private double _duur;
        public double Duur
        {
            get { return _duur; }
            set
            {
                _duur = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Duur)));
            }
        }

        private DateTime _datum;
        public DateTime Datum
        {
            get { return _datum; }
            set { _datum = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Datum))); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public NetatmoInstellingen()
        {
            _duur = 72;
            // The date is built from today's year, month and day, so its time is midnight. Run at
            // any hour on the 10th, it gives the 8th at 00:00.
            _datum = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day).AddDays(-2);
        }
    }
}
