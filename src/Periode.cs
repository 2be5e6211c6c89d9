/*
 * Holds a Code and a Pad with an Actief flag. Only Actief raises PropertyChanged, so views see
 * changes to Actief but not to Code or Pad.
 */
using System.ComponentModel;

namespace ValneMex
{
    public class Periode : INotifyPropertyChanged
    {
        public string Code { get; set; }
        public string Pad { get; set; }

        private bool _actief;
        public bool Actief
        {
            get { return _actief; }
            set { _actief = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Actief))); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
