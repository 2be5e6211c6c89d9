/*
 * Holds one municipality for map display: descriptive codes, built-up and open counts, surface and
 * recurrence statistics, a coordinate, and collections of Kern and RadarVak items. The flags,
 * counts, collections and Location raise PropertyChanged on set. The statistics, the coordinates
 * and Geladen do not. The constructor gives the Max fields their placeholders and creates the
 * three filter arrays, so those arrays are non-null from the start.
 */
using Microsoft.Maps.MapControl.WPF;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ValneMex
{
    public class Gemeente : INotifyPropertyChanged
    {
        public string Omschrijving { get; set; }
        public string CBS { get; set; }
        public string Code { get; set; }

        private bool _actief;
        public bool Actief
        {
            get { return _actief; }
            set { _actief = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Actief))); }
        }

        private bool _landActief;
        public bool LandActief
        {
            get { return _landActief; }
            set { _landActief = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LandActief))); }
        }

        private bool _exporteren;
        public bool Exporteren
        {
            get { return _exporteren; }
            set { _exporteren = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Exporteren))); }
        }

        /// <summary>
        /// Geladen does not notify, unlike the flags above, so a view bound to it is not told when
        /// it changes.
        /// </summary>
        public bool Geladen { get; set; }

        /// <summary>
        /// Kernen and RadarVakken start as empty collections, so items can be added without a null
        /// check. Replacing a whole collection raises PropertyChanged for that property.
        /// </summary>
        private ObservableCollection<Kern> _kernen = new ObservableCollection<Kern>();
        public ObservableCollection<Kern> Kernen
        {
            get { return _kernen; }
            set { _kernen = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Kernen))); }
        }

        private ObservableCollection<RadarVak> _radarVakken = new ObservableCollection<RadarVak>();
        public ObservableCollection<RadarVak> RadarVakken
        {
            get { return _radarVakken; }
            set { _radarVakken = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(RadarVakken))); }
        }

        private int _bebouwd;
        public int Bebouwd
        {
            get { return _bebouwd; }
            set { _bebouwd = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Bebouwd))); }
        }

        private int _onbebouwd;
        public int Onbebouwd
        {
            get { return _onbebouwd; }
            set { _onbebouwd = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Onbebouwd))); }
        }

        /// <summary>
        /// These are nullable, so a missing statistic stays distinct from a result of zero.
        /// </summary>
        public double? OppervlakKort { get; set; }
        public double? OppervlakMidden { get; set; }
        public double? OppervlakLang { get; set; }

        public double? HerhalingstijdKort { get; set; }
        public double? HerhalingstijdMidden { get; set; }
        public double? HerhalingstijdLang { get; set; }

        /// <summary>
        /// The constructor sets MaxOppervlak and MaxHerhalingstijd to 0 but leaves MaxOppervlakSub
        /// alone, so MaxOppervlakSub stays null until it is assigned.
        /// </summary>
        public double? MaxOppervlak { get; set; }
        public double? MaxOppervlakSub { get; set; }
        public double? MaxHerhalingstijd { get; set; }
        /// <summary>
        /// This is a string rather than a number, so it can hold the constructor's dash placeholder
        /// when there is no value.
        /// </summary>
        public string MaxHerhalingstijdSub { get; set; }

        /// <summary>
        /// Breedtegraad and Lengtegraad are stored apart from Location. Setting one pair does not
        /// change the other.
        /// </summary>
        public double Breedtegraad { get; set; }
        public double Lengtegraad { get; set; }

        /// <summary>
        /// Grid columns by which histogram events (HistogramGebeurtenis.AbsX) are matched to this
        /// municipality when its radar cells are drawn.
        /// </summary>
        public int RDX { get; set; }
        public int RDXOpt2 { get; set; }
        public int RDXOpt3 { get; set; }
        public int RDXOpt4 { get; set; }

        /// <summary>
        /// Minimum, maximum and sum of the drawn cell values, one slot per ZoekFilter choice (0 to
        /// 8).
        /// </summary>
        public double[] ZoekFilterMinimaal { get; set; }
        public double[] ZoekFilterMaximaal { get; set; }
        public double[] ZoekFilterGemiddelde { get; set; }

        /// <summary>
        /// Location starts as a new Location object instead of null, so bindings to it have an
        /// object before one is assigned.
        /// </summary>
        private Location _location = new Location();
        public Location Location
        {
            get { return _location; }
            set { _location = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Location))); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The Max fields start at zero and a dash, so a municipality without results shows those
        /// instead of blanks. The ZoekFilter arrays start with nine zeroed slots.
        /// </summary>
        public Gemeente()
        {
            MaxOppervlak = 0;
            MaxHerhalingstijd = 0;
            MaxHerhalingstijdSub = "-";
            ZoekFilterMinimaal = new double[9];
            ZoekFilterMaximaal = new double[9];
            ZoekFilterGemiddelde = new double[9];
        }
    }
}
