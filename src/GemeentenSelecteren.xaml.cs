/*
 * Export options dialog: it holds the chosen export type, layout and a Twitter flag, and its
 * buttons mark or unmark every municipality in the shared view model for export. Exporteren and
 * Annuleren only set DialogResult, leaving the chosen options on the window's properties.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using System.Collections.ObjectModel;
using System.Linq;

namespace ValneMex
{
    /// <summary>
    /// Interaction logic for GemeentenSelecteren.xaml
    /// </summary>
    public partial class GemeentenSelecteren : MetroWindow
    {
        /// <summary>
        /// Choices offered for export; ExportType and ExportIndeling are plain ints, and the
        /// ExportIndeling default of 2 is the position of "kernen" here.
        /// </summary>
        public ObservableCollection<string> ExportTypen { get; set; } = new ObservableCollection<string>() { "overzicht", "tijdvakken" };
        public ObservableCollection<string> ExportIndelingen { get; set; } = new ObservableCollection<string>() { "gemeenten", "gemeenten+kernen", "kernen" };
        /// <summary>
        /// Taken from DataContext at load; Selecteren and Deselecteren need it set.
        /// </summary>
        private ViewModel ViewModel;
        private int _exportType;
        public int ExportType
        {
            get { return _exportType; }
            set
            {
                _exportType = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(ExportType)));
                }
            }
        }
        private int _exportIndeling = 2;
        public int ExportIndeling
        {
            get { return _exportIndeling; }
            set
            {
                _exportIndeling = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(ExportIndeling)));
                }
            }
        }
        private string _oppervlakMax = string.Empty;
        private bool _twitter = true;
        /// <summary>
        /// Defaults to true; like the other settable properties it raises PropertyChanged on every
        /// set, even when the value is unchanged.
        /// </summary>
        public bool Twitter
        {
            get { return _twitter; }
            set
            {
                _twitter = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(Twitter)));
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public GemeentenSelecteren()
        {
            InitializeComponent();
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            ViewModel = DataContext as ViewModel;
        }

        private void Exporteren(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Annuleren(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Selecteren(object sender, RoutedEventArgs e)
        {
            // Only municipalities not yet marked are touched, so the setter runs only where the
            // value changes; Deselecteren does the reverse.
            foreach (Gemeente Gemeente in ViewModel.Gemeenten.Where(Parameter => !Parameter.Exporteren))
            {
                Gemeente.Exporteren = true;
            }
        }
        private void Deselecteren(object sender, RoutedEventArgs e)
        {
            foreach (Gemeente Gemeente in ViewModel.Gemeenten.Where(Parameter => Parameter.Exporteren))
            {
                Gemeente.Exporteren = false;
            }
        }
    }
}
