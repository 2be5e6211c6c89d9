using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ValneMex
{
    /// <summary>
    /// Interaction logic for RadarExporteren.xaml
    /// </summary>
    public partial class RadarExporteren
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Has no change notification, so it is filled in the constructor before the view binds
        /// to it; assigning a new list later will not update bindings.
        /// </summary>
        public List<string> Typen { get; set; }
        public int Type
        {
            get { return _type; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set
            {
                _type = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Type"));
                }
            }
        }

        private int _type;

        public bool Meta
        {
            get { return _meta; }
            set
            {
                _meta = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Meta"));
                }
            }
        }

        private bool _meta;

        public RadarExporteren()
        {
            Typen = new List<string> {"selectie vak", "raster", "overzicht"};

            InitializeComponent();
        }
        private void Exporteer(object sender, RoutedEventArgs e)
        {
            // Closes the window and makes ShowDialog return true; throws if the window was not
            // opened with ShowDialog.
            DialogResult = true;
        }

        private void Annuleren(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
