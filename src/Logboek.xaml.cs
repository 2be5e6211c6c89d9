using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using MahApps.Metro.Controls;

namespace ValneMex
{
    /// <summary>
    /// Een klasse waarin alle GUI elementen zitten voor logboeken
    /// </summary>
    public partial class Logboek : MetroWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Set only in WindowLoaded from the DataContext, which must be a ViewModel for the three
        /// logbook kinds built on the projects directory.
        /// </summary>
        ViewModel ViewModel;

        private Bui _bui;
        public Bui Bui { get { return _bui; } set { _bui = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Bui")); } }
        private RadarGebeurtenis radarGebeurtenis;
        public RadarGebeurtenis RadarGebeurtenis { get { return radarGebeurtenis; } set { radarGebeurtenis = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("RadarGebeurtenis")); } }
        private NetatmoZoekopdracht _zoekopdracht;
        public NetatmoZoekopdracht Zoekopdracht { get { return _zoekopdracht; } set { _zoekopdracht = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Zoekopdracht")); } }
        private string _buiPad = string.Empty;
        public string BuiPad { get { return _buiPad; } set { _buiPad = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("BuiPad")); } }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Aanroepen venster logboek bui
        /// </summary>
        /// <param name="Bui">De bui die geholpen moet worden mer info</param>
        public Logboek(Bui Bui)
        {
            InitializeComponent();

            // Each constructor sets just one source; the file name comes from the first non-null
            // one in the order Bui, RadarGebeurtenis, Zoekopdracht, BuiPad.
            this.Bui = Bui;
            this.Title += " regenmeter";
        }

        /// <summary>
        /// Aanroepen venster logboek radargebeurtenis
        /// </summary>
        /// <param name="RadarGebeurtenis">De radargebeurtenis die geholpen moet worden mer info</param>
        public Logboek(RadarGebeurtenis RadarGebeurtenis)
        {
            InitializeComponent();

            this.RadarGebeurtenis = RadarGebeurtenis;
            this.Title += " radargebeurtenis";
        }

        /// <summary>
        /// Aanroepen venster logboek Netatmo zoekopdracht
        /// </summary>
        /// <param name="Zoekopdracht">De Netatmo zoekopdracht die geholpen moet worden mer info</param>
        public Logboek(NetatmoZoekopdracht Zoekopdracht)
        {
            InitializeComponent();

            this.Zoekopdracht = Zoekopdracht;
            this.Title += " zoekopdracht";
        }

        /// <summary>
        /// Aanroepen venster logboek bui
        /// </summary>
        /// <param name="BuiPad">Pad naar de XML met de bui die geholpen moet worden mer info</param>
        public Logboek(string BuiPad)
        {
            InitializeComponent();

            this.BuiPad = BuiPad;
            this.Title += " bui";
        }

        /// <summary>
        /// Open het logboekbestand of maak lege aan
        /// </summary>
        private void LogboekOpenen()
        {
            string logboekPad = string.Empty;

            if (Bui != null)
            {
                // The int casts truncate the cell coordinates, so X 12.7 and Y 3.9 give "12_3_"
                // followed by the start time as yyyyMMddHHmm.
                logboekPad = Path.Combine(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "regenmeters"), ((int)Bui.Vak.X) + "_" + ((int)Bui.Vak.Y) + "_" + Bui.DatumBegin.ToString("yyyyMMddHHmm") + ".txt");
            }
            else if (RadarGebeurtenis != null)
            {
                logboekPad = Path.Combine(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "radar"), ((int)RadarGebeurtenis.Vak.X) + "_" + ((int)RadarGebeurtenis.Vak.Y) + "_" + RadarGebeurtenis.DatumBegin.ToString("yyyyMMddHHmm") + ".txt");
            }
            else if (Zoekopdracht != null)
            {
                // Invariant culture keeps a decimal point in the coordinates whatever the system
                // culture; with only the date in the name, one spot and day share a logbook.
                logboekPad = Path.Combine(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "netatmo"), Zoekopdracht.Breedtegraad.ToString(CultureInfo.InvariantCulture) + "_" + Zoekopdracht.Lengtegraad.ToString(CultureInfo.InvariantCulture) + "_" + Zoekopdracht.Datum.ToString("yyyyMMdd") + ".txt");
            }
            else
            {
                // Places the logbook beside the saved shower file, with the same name ending in
                // .txt.
                logboekPad = Path.ChangeExtension(BuiPad, ".txt");
            }

            if (File.Exists(logboekPad) == true)
            {
                using (StreamReader streamReader = new StreamReader(logboekPad))
                {
                    Text.Text = streamReader.ReadToEnd();
                }
            }
            else
            {
                // File.Create returns an open stream, which is closed at once so later saves can
                // write the file.
                File.Create(logboekPad).Dispose();
            }
        }

        /// <summary>
        /// Sla het logboekbestand op of maak aan
        /// </summary>
        private void LogboekOpslaan(object sender, EventArgs e)
        {
            // Runs on every focus loss of both window and text box; the path must stay built
            // exactly as in LogboekOpenen or edits land in another file.
            string logboekPad = string.Empty;

            if (Bui != null)
            {
                logboekPad = Path.Combine(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "regenmeters"), ((int)Bui.Vak.X) + "_" + ((int)Bui.Vak.Y) + "_" + Bui.DatumBegin.ToString("yyyyMMddHHmm") + ".txt");
            }
            else if (RadarGebeurtenis != null)
            {
                logboekPad = Path.Combine(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "radar"), ((int)RadarGebeurtenis.Vak.X) + "_" + ((int)RadarGebeurtenis.Vak.Y) + "_" + RadarGebeurtenis.DatumBegin.ToString("yyyyMMddHHmm") + ".txt");
            }
            else if (Zoekopdracht != null)
            {
                logboekPad = Path.Combine(Path.Combine(ViewModel.Instellingen.ProjectenDirectory, "netatmo"), Zoekopdracht.Breedtegraad.ToString(CultureInfo.InvariantCulture) + "_" + Zoekopdracht.Lengtegraad.ToString(CultureInfo.InvariantCulture) + "_" + Zoekopdracht.Datum.ToString("yyyyMMdd") + ".txt");
            }
            else
            {
                logboekPad = Path.ChangeExtension(BuiPad, ".txt");
            }

            // Overwrites the whole file with the text as it stands, so a reopened logbook reads
            // back exactly what was saved.
            File.WriteAllText(logboekPad, Text.Text);
        }

        /// <summary>
        /// Het venster is opgestart, voeg informatie toe
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Must come before LogboekOpenen, which reads the settings through ViewModel.
            ViewModel = DataContext as ViewModel;

            LogboekOpenen();
        }
    }
}
