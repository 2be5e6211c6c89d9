/*
 * Modal dialog that lets the user pick one municipality from a list supplied by the caller,
 * preselecting the first and closing with true or false.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace ValneMex
{
    /// <summary>
    /// Interaction logic for GemeenteSelecteren.xaml
    /// </summary>
    public partial class GemeenteSelecteren : MetroWindow, INotifyPropertyChanged
    {
        public List<string> Gemeenten { get; set; }
        private string _gemeente = string.Empty;
        /// <summary>
        /// Raises PropertyChanged so bindings see the preselection made in WindowLoaded.
        /// </summary>
        public string Gemeente
        {
            get { return _gemeente; }
            set
            {
                _gemeente = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(nameof(Gemeente)));
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public GemeenteSelecteren(List<string> Gemeenten)
        {
            InitializeComponent();
            this.Gemeenten = Gemeenten;
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            HeaderLabel.Content = Gemeenten.Count.ToString() + " beschikbare gemeenten";
            // The list must hold at least one name; the header shows how many there are.
            Gemeente = Gemeenten[0];
        }

        private void Selecteren(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and becomes its return
            // value.
            DialogResult = true;
        }

        private void Annuleren(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
