/*
 * Holds application-wide settings: project and local folders, the chosen dataset, a welcome status
 * text, a version number and date, and Netatmo access strings with an open flag. Every property
 * raises PropertyChanged on each set, even when the value is unchanged. The welcome status and the
 * Netatmo strings start empty instead of null. The folders, the dataset and the version date start
 * as null.
 */
using System.ComponentModel;

namespace ValneMex
{
    public class Instellingen : INotifyPropertyChanged
    {
        private string _projectenDirectory;
        public string ProjectenDirectory
        {
            get { return _projectenDirectory; }
            set { _projectenDirectory = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ProjectenDirectory))); }
        }

        private string _lokaleDirectory;
        public string LokaleDirectory
        {
            get { return _lokaleDirectory; }
            set { _lokaleDirectory = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LokaleDirectory))); }
        }

        /// <summary>
        /// Only a reference is stored here. Changes to the dataset's own properties raise that
        /// dataset's PropertyChanged, not this object's.
        /// </summary>
        private Dataset _dataset;
        public Dataset Dataset
        {
            get { return _dataset; }
            set { _dataset = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Dataset))); }
        }

        private string _welkomStatus = string.Empty;
        public string WelkomStatus
        {
            get { return _welkomStatus; }
            set { _welkomStatus = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(WelkomStatus))); }
        }

        /// <summary>
        /// ViewModel sets this to "5.0" when it builds the settings.
        /// </summary>
        private string _versieNummer;
        public string VersieNummer
        {
            get { return _versieNummer; }
            set { _versieNummer = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(VersieNummer))); }
        }

        private string _versieDatum;
        public string VersieDatum
        {
            get { return _versieDatum; }
            set { _versieDatum = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(VersieDatum))); }
        }

        /// <summary>
        /// The five Netatmo strings all start empty. NetatmoStations here is a single string,
        /// unlike the station collection held in ViewModel.
        /// </summary>
        private string netatmoID = string.Empty;
        public string NetatmoID
        {
            get { return netatmoID; }
            set { netatmoID = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NetatmoID))); }
        }

        private string netatmoSecret = string.Empty;
        public string NetatmoSecret
        {
            get { return netatmoSecret; }
            set { netatmoSecret = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NetatmoSecret))); }
        }

        private string netatmoToken = string.Empty;
        public string NetatmoToken
        {
            get { return netatmoToken; }
            set { netatmoToken = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NetatmoToken))); }
        }

        private string netatmoRefresh = string.Empty;
        public string NetatmoRefresh
        {
            get { return netatmoRefresh; }
            set { netatmoRefresh = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NetatmoRefresh))); }
        }

        private string netatmoStations = string.Empty;
        public string NetatmoStations
        {
            get { return netatmoStations; }
            set { netatmoStations = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NetatmoStations))); }
        }

        /// <summary>
        /// NetatmoOpen starts false until it is set.
        /// </summary>
        private bool netatmoOpen = false;
        public bool NetatmoOpen
        {
            get { return netatmoOpen; }
            set { netatmoOpen = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(NetatmoOpen))); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
