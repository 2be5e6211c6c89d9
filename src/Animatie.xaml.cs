/*
 * Collects the settings for an animation export as five strings: a file name, a start time, a
 * duration, a time step and a speed. The constructor takes the duration from the caller and gives
 * the other numbers fixed defaults. Exporteren accepts the input only when every field is filled
 * and each number reads back as a whole number, and then closes the window with a true result.
 * Otherwise it shows a themed message and the window stays open.
 */
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ValneMex
{
    /// <summary>
    /// Interaction logic for Animatie.xaml
    /// </summary>
    public partial class Animatie : MetroWindow
    {
        public Animatie(int RadarDuur)
        {
            Tijdstip = 0.ToString();
            Duur = RadarDuur.ToString();
            Tijdstap = 5.ToString();
            Snelheid = 250.ToString();

            InitializeComponent();
        }

        public string Bestand { get; set; }
        public string Tijdstip { get; set; }
        public string Duur { get; set; }
        public string Tijdstap { get; set; }
        public string Snelheid { get; set; }

        private void Exporteren(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(Bestand) && !string.IsNullOrWhiteSpace(Tijdstip) && !string.IsNullOrWhiteSpace(Duur) && !string.IsNullOrWhiteSpace(Tijdstap) && !string.IsNullOrWhiteSpace(Snelheid))
            {
                int.TryParse(Tijdstip, out int TijdstipGetal);
                int.TryParse(Duur, out int DuurGetal);
                int.TryParse(Tijdstap, out int TijdstapGetal);
                int.TryParse(Snelheid, out int SnelheidGetal);

                // This is a round-trip test. "12" passes. "12.5" fails to parse and becomes 0. "
                // 12", "+12" and "012" all parse to 12, which prints back as "12" and so fails the
                // comparison.
                if (TijdstipGetal.ToString().Equals(Tijdstip) && DuurGetal.ToString().Equals(Duur) && TijdstapGetal.ToString().Equals(Tijdstap) && SnelheidGetal.ToString().Equals(Snelheid))
                {
                    DialogResult = true;
                }
                else
                {
                    // The message task is not awaited, so the handler returns at once and the
                    // window stays open under the dialog.
                    ShowMessage("ANIMATIE", "Vul hele getallen in.", MessageDialogStyle.Affirmative).ConfigureAwait(false);
                }
            }
            else
            {
                ShowMessage("ANIMATIE", "Vul alle gegevens in.", MessageDialogStyle.Affirmative).ConfigureAwait(false);
            }
        }

        private void Annuleren(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }


        /// <summary>
        /// Sets the theme colour scheme on the window's own dialog options, then shows a message
        /// over this window and returns the button the user pressed.
        /// </summary>
        public async Task<MessageDialogResult> ShowMessage(string title, string message, MessageDialogStyle dialogStyle)
        {
            this.MetroDialogOptions.ColorScheme = MetroDialogColorScheme.Theme;

            return await DialogManager.ShowMessageAsync(this, title, message, dialogStyle, this.MetroDialogOptions);
        }
    }
}
