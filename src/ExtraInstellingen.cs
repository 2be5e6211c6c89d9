using System.ComponentModel;

namespace ValneMex
{
    /// <summary>
    /// Display settings for the shower export. The setter raises PropertyChanged.
    /// </summary>
    public class ExtraInstellingen : INotifyPropertyChanged
    {
        /// <summary>
        /// Grid size of an exported shower, as a spinner value. Starts at 120, the size written in
        /// the export's header template.
        /// </summary>
        private double? _buienWeergaveGrootteSpinner = 120;
        public double? BuienWeergaveGrootteSpinner
        {
            get { return _buienWeergaveGrootteSpinner; }
            set { _buienWeergaveGrootteSpinner = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(BuienWeergaveGrootteSpinner))); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
