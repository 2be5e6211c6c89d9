/*
 * Holds the state and settings of a radar view as one bindable object: each public property with a
 * backing field stores the new value and then raises PropertyChanged under its own name, so WPF
 * bindings re-read it. A few setters also derive a second value and announce both: RadarAs turns
 * an index into a minute count held as text, and Doorzichtigheid sets Opacity to its complement.
 * Seven Histogram presets are built in a field initializer, and the constructor selects the third.
 * Each Histogram copies its minimum filter and threshold into the current values when those
 * minimums are set. Update lets other code announce a change that bypassed a setter.
 */
using Microsoft.Maps.MapControl.WPF;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System;

namespace ValneMex
{
    /// <summary>
    /// No setter validates or clamps its value, and none compares the old and new values, so
    /// assigning the same value again still raises PropertyChanged.
    /// </summary>
    public class RadarInstellingen : INotifyPropertyChanged
    {
        /// <summary>
        /// Unlike the other collections, these two are auto-properties. Assigning a new collection
        /// raises no PropertyChanged, so a binding keeps showing the old instance. Items added to
        /// or removed from the existing instance are still reported through the
        /// ObservableCollection's own CollectionChanged.
        /// </summary>
        public ObservableCollection<RegenmeterWaarde> RegenmeterWaardenBron { get; set; }
        public ObservableCollection<RegenmeterWaarde> RegenmeterWaarden { get; set; }


        /// <summary>
        /// Field initializers run before this body, so _histogrammen is already filled when the
        /// selection is taken. PropertyChanged has no subscribers yet, so the notifications raised
        /// by these setters go nowhere.
        /// </summary>
        public RadarInstellingen()
        {
                  // Both start empty, and this constructor is the only place in this class that
                  // creates them.
                  RegenmeterWaardenBron = new ObservableCollection<RegenmeterWaarde>();
            RegenmeterWaarden = new ObservableCollection<RegenmeterWaarde>();
            // Index 2 is the 60min preset. If the preset list had fewer than three entries, this
            // indexer would throw ArgumentOutOfRangeException.
            HistogramSelectie = Histogrammen[2];
            // Overrides the field default of 0, while GebeurtenissenGemeenteSortering and
            // LandSortering keep 0.
            GebeurtenissenOverzichtSortering = 3;
        }

        /// <summary>
        /// Null only until the constructor runs. After that it refers to the very object at
        /// Histogrammen[2], not a copy, so changing Filter or Drempel through the selection changes
        /// that list entry as well.
        /// </summary>
        private Histogram _histogramSelectie;
        /// <summary>
        /// Object initializers assign members left to right, and that order matters here. MinFilter
        /// also sets Filter, and MinDrempel also sets Drempel. For the 15min entry, Filter becomes
        /// 5 and Drempel is first set to 15, then to 20 by the later Drempel assignment, while
        /// MinDrempel stays 15. Putting Drempel before MinDrempel would leave Drempel equal to
        /// MinDrempel.
        /// </summary>
        private ObservableCollection<Histogram> _histogrammen = new ObservableCollection<Histogram>
        {
            new Histogram(){Code="15min",Omschrijving="15 minuten",Minuten=15,MinFilter=5,MinDrempel=15,Drempel=20,Overzicht=true},
            new Histogram(){Code="30min",Omschrijving="30 minuten",Minuten=30,MinFilter=10,MinDrempel=20,Drempel=25,Overzicht=true},
            new Histogram(){Code="60min",Omschrijving="60 minuten",Minuten=60,MinFilter=15,MinDrempel=25,Drempel=30,Overzicht=true},
            new Histogram(){Code="180min",Omschrijving="180 minuten",Minuten=180,MinFilter=20,MinDrempel=35,Drempel=40,Overzicht=true},
            new Histogram(){Code="06h",Omschrijving="6 uur",Minuten=360,MinFilter=30,MinDrempel=40,Drempel=50,Overzicht=true},
            new Histogram(){Code="12h",Omschrijving="12 uur",Minuten=720,MinFilter=30,MinDrempel=45,Drempel=60,Overzicht=true},
            new Histogram(){Code="24h",Omschrijving="24 uur",Minuten=1440,MinFilter=30,MinDrempel=55,Drempel=70,Overzicht=true}
        };
        /// <summary>
        /// Starts empty and is not filled anywhere in this class.
        /// </summary>
        private ObservableCollection<Periode> _perioden = new ObservableCollection<Periode>();
        /// <summary>
        /// Bebouwd starts true and Onbebouwd false. They are separate fields, and neither setter
        /// touches the other.
        /// </summary>
        private bool _bebouwd = true;
        private bool _onbebouwd;
        private bool _aanpassing = true;
        private bool _landAanpassing = true;
        /// <summary>
        /// Text fields start as string.Empty, so their getters return an empty string rather than
        /// null until something is assigned.
        /// </summary>
        private string _gemeente = string.Empty;
        private string _locatie = string.Empty;
        private string _moduleNaam = string.Empty;
        private string _moduleType = string.Empty;
        /// <summary>
        /// These doubles are kept apart from the string fields _breedtegraad and _lengtegraad, and
        /// nothing in this class converts between them.
        /// </summary>
        private double _meterBreedtegraad;
        private double _meterLengtegraad;
        /// <summary>
        /// Each initializer reads the local clock separately when the instance is built. The four
        /// dates therefore start at the moment of construction and can differ by a few ticks.
        /// </summary>
        private DateTime _filterBegin = DateTime.Now;
        private DateTime _filterEind = DateTime.Now;
        private DateTime _datumBegin = DateTime.Now;
        private DateTime _datumEind = DateTime.Now;
        private string _raster = "11";
        private string _breedtegraad = string.Empty;
        private string _lengtegraad = string.Empty;
        /// <summary>
        /// RDX, RDY, VakX and VakY are held as strings, so any parsing or formatting happens in the
        /// code that sets and reads them.
        /// </summary>
        private string _rdX = string.Empty;
        private string _rdY = string.Empty;
        private string _vakX = string.Empty;
        private string _vakY = string.Empty;
        private string _toolTipHeader = string.Empty;
        private string _toolTip = string.Empty;
        /// <summary>
        /// LocationCollection comes from the WPF map control library. Hoeken and Masker start as
        /// empty point lists, and replacing either through its setter raises PropertyChanged so
        /// bindings pick up the new instance.
        /// </summary>
        private LocationCollection _hoeken = new LocationCollection();
        private LocationCollection _masker = new LocationCollection();
        /// <summary>
        /// Both collections start empty. Items added to them are announced by CollectionChanged,
        /// while swapping in a new collection is announced by the setter's PropertyChanged.
        /// </summary>
        private ObservableCollection<RadarVak> _radarVakken = new ObservableCollection<RadarVak>();
        private ObservableCollection<HistogramGebeurtenis> _landVakken = new ObservableCollection<HistogramGebeurtenis>();
        /// <summary>
        /// The selection indexes, Factor, Tijdstip and most filters default to 0. The exceptions
        /// are _neerslagFilter at 10 and _asSelectie at 15.
        /// </summary>
        private int _selectieX;
        private int _selectieY;
        private int _factor;
        private int _tijdstip;
        private int _filter;
        private int _dataFilter;
        private int _neerslagFilter = 10;
        private int _zoekFilter;
        private int _landFilter;
        private int _asSelectie = 15;
        /// <summary>
        /// _radarAs at 0 and _radarAsString at "5" agree with the mapping in the RadarAs setter,
        /// where 0 falls to the default of 5 minutes. Changing one default without the other leaves
        /// them out of step until RadarAs is next set.
        /// </summary>
        private int _radarAs;
        private int _eenheid;
        private string _radarAsString = "5";
        /// <summary>
        /// Each settings object owns four separate Legenda instances, made with Legenda's
        /// parameterless constructor.
        /// </summary>
        private Legenda _neerslagLegenda = new Legenda();
        private Legenda _bedekkingLegenda = new Legenda();
        private Legenda _frequentieLegenda = new Legenda();
        private Legenda _herhalingstijdLegenda = new Legenda();
        private bool _slot;
        private bool _netatmoSlot;
        /// <summary>
        /// The defaults sum to 1, matching the rule that Doorzichtigheid's setter keeps: Opacity =
        /// 1 - Doorzichtigheid.
        /// </summary>
        private double _doorzichtigheid = 0.4;
        private double _opacity = 0.6;
        /// <summary>
        /// These are sort index and direction pairs. The constructor sets the overview index to 3,
        /// the other two indexes stay 0, and all three directions start true.
        /// </summary>
        private int _gebeurtenissenGemeenteSortering;
        private bool _gebeurtenissenGemeenteRichting = true;
        private int _gebeurtenissenOverzichtSortering;
        private bool _gebeurtenissenOverzichtRichting = true;
        private int _landSortering = 0;
        private bool _landRichting = true;
        /// <summary>
        /// Cell outlines are SchaalX / 2400 wide and SchaalY / 2400 high. These defaults make that
        /// the 2400 / 256 = 9 of a drawn radar cell; at 0 the outline width would be negative,
        /// which WPF rejects.
        /// </summary>
        private double _schaalX = 2400 * (2400 / 256);
        /// <summary>
        /// 2400 / 256 is integer division and truncates 9.375 to 9, so both scales start at
        /// 21600.0.
        /// </summary>
        private double _schaalY = 2400 * (2400 / 256);
        private bool _zonderLijnen;
        private bool _radarCellen;
        private int _achtergrondTint;
        /// <summary>
        /// This is a separate collection of the same item type as each Histogram's
        /// HistogramGemeenten and is not linked to any of them.
        /// </summary>
        private ObservableCollection<HistogramGemeenteGebeurtenis> _histogramGebeurtenisOverzicht = new ObservableCollection<HistogramGemeenteGebeurtenis>();

        /// <summary>
        /// Replacing this list does not change HistogramSelectie, which can go on referring to an
        /// item from the old list.
        /// </summary>
        public ObservableCollection<Histogram> Histogrammen
        {
            get { return _histogrammen; }
            set { _histogrammen = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Histogrammen")); }
        }

        public ObservableCollection<Periode> Perioden
        {
            get { return _perioden; }
            set { _perioden = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Perioden")); }
        }

        public ObservableCollection<HistogramGemeenteGebeurtenis> HistogramGebeurtenisOverzicht
        {
            get { return _histogramGebeurtenisOverzicht; }
            set { _histogramGebeurtenisOverzicht = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HistogramGebeurtenisOverzicht")); }
        }
        /// <summary>
        /// Raises only its own name. Edits to the selected Histogram's Filter or Drempel raise
        /// PropertyChanged on that Histogram, not on this object.
        /// </summary>
        public Histogram HistogramSelectie
        {
            get { return _histogramSelectie; }
            set
            {
                _histogramSelectie = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HistogramSelectie"));
            }
        }

        /// <summary>
        /// Like every setter below, it stores first and notifies second, so a handler that reads
        /// the property already sees the new value.
        /// </summary>
        public bool Bebouwd
        {
            get { return _bebouwd; }
            set
            {
                _bebouwd = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Bebouwd"));
            }
        }

        public bool Onbebouwd
        {
            get { return _onbebouwd; }
            set
            {
                _onbebouwd = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Onbebouwd"));
            }
        }

        public string Gemeente
        {
            get { return _gemeente; }
            set
            {
                _gemeente = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Gemeente"));
            }
        }

        public string Locatie
        {
            get { return _locatie; }
            set
            {
                _locatie = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Locatie"));
            }
        }

        public string ModuleNaam
        {
            get { return _moduleNaam; }
            set
            {
                _moduleNaam = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ModuleNaam"));
            }
        }

        public string ModuleType
        {
            get { return _moduleType; }
            set
            {
                _moduleType = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ModuleType"));
            }
        }

        public double MeterBreedtegraad
        {
            get { return _meterBreedtegraad; }
            set
            {
                _meterBreedtegraad = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MeterBreedtegraad"));
            }
        }

        public double MeterLengtegraad
        {
            get { return _meterLengtegraad; }
            set
            {
                _meterLengtegraad = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("MeterLengtegraad"));
            }
        }

        public bool Aanpassing
        {
            get { return _aanpassing; }
            set
            {
                _aanpassing = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Aanpassing"));
            }
        }

        public bool LandAanpassing
        {
            get { return _landAanpassing; }
            set
            {
                _landAanpassing = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LandAanpassing"));
            }
        }

        public DateTime FilterBegin
        {
            get { return _filterBegin; }
            set
            {
                _filterBegin = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FilterBegin"));
            }
        }

        public DateTime FilterEind
        {
            get { return _filterEind; }
            set
            {
                _filterEind = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FilterEind"));
            }
        }

        public DateTime DatumBegin
        {
            get { return _datumBegin; }
            set
            {
                _datumBegin = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DatumBegin"));
            }
        }

        public DateTime DatumEind
        {
            get { return _datumEind; }
            set
            {
                _datumEind = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DatumEind"));
            }
        }

        public string Raster
        {
            get { return _raster; }
            set
            {
                _raster = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Raster"));
            }
        }

        public string Breedtegraad
        {
            get { return _breedtegraad; }
            set
            {
                _breedtegraad = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Breedtegraad"));
            }
        }

        public string Lengtegraad
        {
            get { return _lengtegraad; }
            set
            {
                _lengtegraad = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Lengtegraad"));
            }
        }

        public string RDX
        {
            get { return _rdX; }
            set
            {
                _rdX = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RDX"));
            }
        }

        public string RDY
        {
            get { return _rdY; }
            set
            {
                _rdY = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RDY"));
            }
        }

        public string VakX
        {
            get { return _vakX; }
            set
            {
                _vakX = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("VakX"));
            }
        }

        public string VakY
        {
            get { return _vakY; }
            set
            {
                _vakY = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("VakY"));
            }
        }

        public string ToolTipHeader
        {
            get { return _toolTipHeader; }
            set
            {
                _toolTipHeader = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ToolTipHeader"));
            }
        }

        public string ToolTip
        {
            get { return _toolTip; }
            set
            {
                _toolTip = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ToolTip"));
            }
        }

        public LocationCollection Hoeken
        {
            get { return _hoeken; }
            set
            {
                _hoeken = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Hoeken"));
            }
        }

        public LocationCollection Masker
        {
            get { return _masker; }
            set
            {
                _masker = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Masker"));
            }
        }

        public ObservableCollection<RadarVak> RadarVakken
        {
            get { return _radarVakken; }
            set
            {
                _radarVakken = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RadarVakken"));
            }
        }

        public ObservableCollection<HistogramGebeurtenis> LandVakken
        {
            get { return _landVakken; }
            set
            {
                _landVakken = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LandVakken"));
            }
        }

        /// <summary>
        /// Held as an int, while VakX and VakY are strings, and no code here links them.
        /// </summary>
        public int SelectieX
        {
            get { return _selectieX; }
            set
            {
                _selectieX = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectieX"));
            }
        }

        public int SelectieY
        {
            get { return _selectieY; }
            set
            {
                _selectieY = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectieY"));
            }
        }

        public int Factor
        {
            get { return _factor; }
            set
            {
                _factor = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Factor"));
            }
        }

        public int Tijdstip
        {
            get { return _tijdstip; }
            set
            {
                _tijdstip = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Tijdstip"));
            }
        }

        public int Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Filter"));
            }
        }

        public int DataFilter
        {
            get { return _dataFilter; }
            set
            {
                _dataFilter = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DataFilter"));
            }
        }

        public int NeerslagFilter
        {
            get { return _neerslagFilter; }
            set
            {
                _neerslagFilter = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NeerslagFilter"));
            }
        }

        public int ZoekFilter
        {
            get { return _zoekFilter; }
            set
            {
                _zoekFilter = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ZoekFilter"));
            }
        }

        public int LandFilter
        {
            get { return _landFilter; }
            set
            {
                _landFilter = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LandFilter"));
            }
        }

        public int AsSelectie
        {
            get { return _asSelectie; }
            set
            {
                _asSelectie = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AsSelectie"));
            }
        }

        /// <summary>
        /// Maps a choice index to a minute count: 1 gives 10, 2 gives 15 and 3 gives 60. Zero,
        /// negative values and anything above 3 give 5. The raw index is kept in _radarAs and the
        /// minutes as text in _radarAsString.
        /// </summary>
        public int RadarAs
        {
            get { return _radarAs; }
            set
            {
                _radarAs = value;

                // This starting 5 is always overwritten by the switch, whose default case also
                // yields 5.
                int Minuten = 5;
                switch (value)
                {
                    case 1:
                        Minuten = 10;
                        break;
                    case 2:
                        Minuten = 15;
                        break;
                    case 3:
                        Minuten = 60;
                        break;
                    default:
                        Minuten = 5;
                        break;
                }

                // Written to the field rather than through RadarAsString, so that setter's
                // notification does not fire here and the explicit raise below covers it. For
                // example, RadarAs = 2 stores "15".
                _radarAsString = Minuten.ToString ();

                // Both names are raised, because bindings to RadarAsString would not otherwise
                // learn that the text changed.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RadarAs"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RadarAsString"));
            }
        }

        /// <summary>
        /// Setting this directly changes only the text, and _radarAs keeps its old index, so the
        /// two can disagree until RadarAs is set again.
        /// </summary>
        public string RadarAsString
        {
            get { return _radarAsString; }
            set
            {
                _radarAsString = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RadarAsString"));
            }
        }

        public int Eenheid
        {
            get { return _eenheid; }
            set
            {
                _eenheid = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Eenheid"));
            }
        }

        public Legenda NeerslagLegenda
        {
            get { return _neerslagLegenda; }
            set
            {
                _neerslagLegenda = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NeerslagLegenda"));
            }
        }

        public Legenda BedekkingLegenda
        {
            get { return _bedekkingLegenda; }
            set
            {
                _bedekkingLegenda = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BedekkingLegenda"));
            }
        }

        public Legenda FrequentieLegenda
        {
            get { return _frequentieLegenda; }
            set
            {
                _frequentieLegenda = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FrequentieLegenda"));
            }
        }

        public Legenda HerhalingstijdLegenda
        {
            get { return _herhalingstijdLegenda; }
            set
            {
                _herhalingstijdLegenda = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HerhalingstijdLegenda"));
            }
        }

        public bool Slot
        {
            get { return _slot; }
            set
            {
                _slot = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Slot"));
            }
        }

        public bool NetatmoSlot
        {
            get { return _netatmoSlot; }
            set
            {
                _netatmoSlot = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NetatmoSlot"));
            }
        }

        /// <summary>
        /// Stores the value and derives Opacity as its complement; for example, 0.25 gives 0.75.
        /// Nothing clamps the value, so 1.5 would give an Opacity of -0.5.
        /// </summary>
        public double Doorzichtigheid
        {
            get { return _doorzichtigheid; }
            set
            {
                _doorzichtigheid = value;
                // Writes the field directly, which skips the Opacity setter, so the "Opacity"
                // notification is raised explicitly below.
                _opacity = 1 - value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Doorzichtigheid"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Opacity"));
            }
        }

        /// <summary>
        /// Setting Opacity directly does not update Doorzichtigheid, so after such a write the two
        /// no longer sum to 1.
        /// </summary>
        public double Opacity
        {
            get { return _opacity; }
            set
            {
                _opacity = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Opacity"));
            }
        }

        public int GebeurtenissenGemeenteSortering
        {
            get { return _gebeurtenissenGemeenteSortering; }
            set
            {
                _gebeurtenissenGemeenteSortering = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GebeurtenissenGemeenteSortering"));
            }
        }

        public bool GebeurtenissenGemeenteRichting
        {
            get { return _gebeurtenissenGemeenteRichting; }
            set
            {
                _gebeurtenissenGemeenteRichting = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GebeurtenissenGemeenteRichting"));
            }
        }

        public int GebeurtenissenOverzichtSortering
        {
            get { return _gebeurtenissenOverzichtSortering; }
            set
            {
                _gebeurtenissenOverzichtSortering = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GebeurtenissenOverzichtSortering"));
            }
        }

        public bool GebeurtenissenOverzichtRichting
        {
            get { return _gebeurtenissenOverzichtRichting; }
            set
            {
                _gebeurtenissenOverzichtRichting = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GebeurtenissenOverzichtRichting"));
            }
        }

        public int LandSortering
        {
            get { return _landSortering; }
            set
            {
                _landSortering = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LandSortering"));
            }
        }

        public bool LandRichting
        {
            get { return _landRichting; }
            set
            {
                _landRichting = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LandRichting"));
            }
        }

        /// <summary>
        /// Any double is accepted here, including 0 and negative values, and bindings receive the
        /// value unchanged.
        /// </summary>
        public double SchaalX
        {
            get { return _schaalX; }
            set
            {
                _schaalX = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SchaalX"));
            }
        }

        public double SchaalY
        {
            get { return _schaalY; }
            set
            {
                _schaalY = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SchaalY"));
            }
        }

        public bool ZonderLijnen
        {
            get { return _zonderLijnen; }
            set
            {
                _zonderLijnen = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ZonderLijnen"));
            }
        }

        public bool RadarCellen
        {
            get { return _radarCellen; }
            set
            {
                _radarCellen = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RadarCellen"));
            }
        }

        /// <summary>
        /// 2 gives cells without rainfall data a black tile instead of a white one.
        /// </summary>
        public int AchtergrondTint
        {
            get { return _achtergrondTint; }
            set
            {
                // No range check: any int is stored and announced.
                _achtergrondTint = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AchtergrondTint"));
            }
        }

        /// <summary>
        /// Raised by every notifying setter and by Update. The ?. calls make each raise a no-op
        /// while nothing is subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for whatever name is passed, without checking that a property of
        /// that name exists. Use it after changing something no setter saw, such as a member of an
        /// object held in one of the properties, so bindings to that property re-read it.
        /// </summary>
        public void Update(string Property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Property));
        }
    }
    /// <summary>
    /// One entry of the preset list: its Minuten, the current Filter and Drempel with the minimums
    /// they start from, and three collections.
    /// </summary>
    public class Histogram : INotifyPropertyChanged
    {
        /// <summary>
        /// Code, Omschrijving, Minuten and Overzicht are auto-properties and raise no
        /// PropertyChanged, so changes made after a binding has read them are not shown.
        /// </summary>
        public string Code { get; set; }
        public string Omschrijving { get; set; }
        /// <summary>
        /// Typed as double, although every preset uses whole minutes from 15 to 1440.
        /// </summary>
        public double Minuten { get; set; }
        public bool Overzicht { get; set; }

        /// <summary>
        /// Like the other two collections, this one starts empty.
        /// </summary>
        private ObservableCollection<HistogramGebeurtenis> _histogramOverzicht = new ObservableCollection<HistogramGebeurtenis>();
        private ObservableCollection<HistogramGebeurtenis> _histogramVakken = new ObservableCollection<HistogramGebeurtenis>();
        private ObservableCollection<HistogramGemeenteGebeurtenis> _histogramGemeenten = new ObservableCollection<HistogramGemeenteGebeurtenis>();
        /// <summary>
        /// All four fields stay 0 until MinFilter, Drempel and MinDrempel are assigned, as the
        /// preset initializers do.
        /// </summary>
        private int _filter;
        private int _minFilter;
        private int _drempel;
        private int _minDrempel;
        public event PropertyChangedEventHandler PropertyChanged;

        public int Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Filter"));
            }
        }

        /// <summary>
        /// Setting the minimum also resets the current Filter to it. No notification is raised
        /// under the name MinFilter itself, so a binding to MinFilter does not refresh.
        /// </summary>
        public int MinFilter
        {
            get { return _minFilter; }
            set
            {
                _minFilter = value;
                // Going through the property rather than the field is what sends the "Filter"
                // notification.
                Filter = value;
            }
        }

        public int Drempel
        {
            get { return _drempel; }
            set
            {
                _drempel = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Drempel"));
            }
        }

        /// <summary>
        /// Same pattern as MinFilter: the minimum becomes the current Drempel, and only "Drempel"
        /// is raised. When both are wanted, assign MinDrempel first, as the presets do; for
        /// example, MinDrempel=25 followed by Drempel=30 leaves 25 and 30.
        /// </summary>
        public int MinDrempel
        {
            get { return _minDrempel; }
            set
            {
                _minDrempel = value;
                Drempel = value;
            }
        }

        /// <summary>
        /// The three collection setters replace the instance and raise their names. Items added to
        /// an existing collection are reported by CollectionChanged instead.
        /// </summary>
        public ObservableCollection<HistogramGebeurtenis> HistogramOverzicht
        {
            get { return _histogramOverzicht; }
            set
            {
                _histogramOverzicht = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HistogramOverzicht"));
            }
        }

        public ObservableCollection<HistogramGebeurtenis> HistogramVakken
        {
            get { return _histogramVakken; }
            set
            {
                _histogramVakken = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HistogramVakken"));
            }
        }

        public ObservableCollection<HistogramGemeenteGebeurtenis> HistogramGemeenten
        {
            get { return _histogramGemeenten; }
            set
            {
                _histogramGemeenten = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("HistogramGemeenten"));
            }
        }
    }
}
