/*
 * One histogram cell with integer X and Y positions and a Neerslag value. Only Neerslag raises
 * PropertyChanged, so changing X or Y is not announced.
 */
using System.ComponentModel;

namespace ValneMex
{
    public class HistogramVak : INotifyPropertyChanged
    {
        public int X { get; set; }

        public int Y { get; set; }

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

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
