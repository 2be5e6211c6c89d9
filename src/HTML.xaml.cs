/*
 * Shows a web address or an existing local file in the Pagina browser under the caller's title, or
 * the PaginaLeeg placeholder when the path is neither.
 */
using System.Windows;
using System.IO;
using MahApps.Metro.Controls;
using System;

namespace ValneMex
{
    public partial class HTML : MetroWindow
    {
        public HTML(string Titel, string PaginaPad)
        {
            InitializeComponent();

            // A path containing "https" anywhere is navigated to without a file check; any other
            // path must exist on disk.
            if (PaginaPad.Contains("https"))
            {
                PaginaLeeg.Visibility = Visibility.Collapsed;
                Pagina.Visibility = Visibility.Visible;
                Pagina.Navigate(PaginaPad);
            }
            else if (File.Exists(PaginaPad))
            {
                PaginaLeeg.Visibility = Visibility.Collapsed;
                Pagina.Visibility = Visibility.Visible;
                Pagina.Navigate(PaginaPad);
            }
            else
            {
                PaginaLeeg.Visibility = Visibility.Visible;
                Pagina.Visibility = Visibility.Collapsed;
            }

            Title = Titel;
        }
    }
}
