/*
 * Carries one row of event results with GemeenteCBS/Gemeente and KernCBS/Kern codes and names,
 * begin and end times, a duration, and many grouped result values for fixed minute steps and
 * numbered groups. Most result values are nullable, so an unset entry stays null instead of
 * reading as 0. Only Zichtbaar and Uitvouwen raise PropertyChanged, so changes to any other value
 * after binding are not announced. The constructor sets the starting values of the Max fields.
 */
using System;
using System.ComponentModel;

namespace ValneMex
{
    public class HistogramGemeenteGebeurtenis : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int Index { get; set; }

        public int SubIndex { get; set; }

        public string GebeurtenisIndex { get; set; }

        public string Omschrijving { get; set; }

        public string GemeenteCBS { get; set; }

        public string Gemeente { get; set; }

        public string KernCBS { get; set; }

        public string Kern { get; set; }

        public bool Actief { get; set; }

        /// <summary>
        /// Kept apart from DatumBegin, just as DuurStringNeerslag is kept apart from DuurString.
        /// The class sets no link between the members of either pair.
        /// </summary>
        public DateTime DatumBeginNeerslag { get; set; }

        public DateTime DatumBegin { get; set; }

        public DateTime DatumEind { get; set; }

        public int Duur { get; set; }

        public string DuurStringNeerslag { get; set; }

        public string DuurString { get; set; }

        #region Grafiekpunt 5, 10, 15, 20, 30, 40, 50, 60, 70, 80, 90, 100 & 120 (minuten)

        /// <summary>
        /// Each value here and in the next three regions is an int?, so null marks a missing value
        /// and stays distinct from 0. Nothing in this class assigns them.
        /// </summary>
        public int? N5 { get; set; }

        public int? N10 { get; set; }

        public int? N15 { get; set; }

        public int? N20 { get; set; }

        public int? N30 { get; set; }

        public int? N40 { get; set; }

        public int? N50 { get; set; }

        public int? N60 { get; set; }

        public int? N70 { get; set; }

        public int? N80 { get; set; }

        public int? N90 { get; set; }

        public int? N100 { get; set; }

        public int? N120 { get; set; }

        #endregion Grafiekpunt 5, 10, 15, 20, 30, 40, 50, 60, 70, 80, 90, 100 & 120(minuten)

        #region Percentiel voor 5, 10, 15, 20, 30, 40, 50, 60, 70, 80, 90, 100 & 120 (minuten)

        /// <summary>
        /// One nullable value per minute step, matching the N group one to one by suffix.
        /// </summary>
        public int? B5 { get; set; }

        public int? B10 { get; set; }

        public int? B15 { get; set; }

        public int? B20 { get; set; }

        public int? B30 { get; set; }

        public int? B40 { get; set; }

        public int? B50 { get; set; }

        public int? B60 { get; set; }

        public int? B70 { get; set; }

        public int? B80 { get; set; }

        public int? B90 { get; set; }

        public int? B100 { get; set; }

        public int? B120 { get; set; }

        #endregion Percentiel voor 5, 10, 15, 20, 30, 40, 50, 60, 70, 80, 90, 100 & 120 (minuten)

        #region Pixels per neerslaggroep voor 5, 10, 15, 20, 30, 40, 50, 60, 70, 80, 90, 100 & 120 (minuten)

        public int? O5 { get; set; }

        public int? O10 { get; set; }

        public int? O15 { get; set; }

        public int? O20 { get; set; }

        public int? O30 { get; set; }

        public int? O40 { get; set; }

        public int? O50 { get; set; }

        public int? O60 { get; set; }

        public int? O70 { get; set; }

        public int? O80 { get; set; }

        public int? O90 { get; set; }

        public int? O100 { get; set; }

        public int? O120 { get; set; }

        #endregion Pixels per neerslaggroep voor 5, 10, 15, 20, 30, 40, 50, 60, 70, 80, 90, 100 & 120 (minuten)

        #region Pixels per neerslaggroep

        /// <summary>
        /// Seven numbered values in each of three groups, NG, BG and OG, all nullable like the
        /// minute-step groups.
        /// </summary>
        public int? NG1 { get; set; }

        public int? NG2 { get; set; }

        public int? NG3 { get; set; }

        public int? NG4 { get; set; }

        public int? NG5 { get; set; }

        public int? NG6 { get; set; }

        public int? NG7 { get; set; }

        public int? BG1 { get; set; }

        public int? BG2 { get; set; }

        public int? BG3 { get; set; }

        public int? BG4 { get; set; }

        public int? BG5 { get; set; }

        public int? BG6 { get; set; }

        public int? BG7 { get; set; }

        public int? OG1 { get; set; }

        public int? OG2 { get; set; }

        public int? OG3 { get; set; }

        public int? OG4 { get; set; }

        public int? OG5 { get; set; }

        public int? OG6 { get; set; }

        public int? OG7 { get; set; }

        #endregion Pixels per neerslaggroep

        #region Duurstatistiek (gemiddelden in uren)

        /// <summary>
        /// Unlike the groups above, these are non-nullable doubles, so an unset value reads 0.
        /// </summary>
        public double T1 { get; set; }

        public double T2 { get; set; }

        public double T3 { get; set; }

        public double T4 { get; set; }

        public double T5 { get; set; }

        public double T6 { get; set; }

        public double T7 { get; set; }

        #endregion Duurstatistiek (gemiddelden in uren)

        #region Toenamevoorwaarden

        /// <summary>
        /// Plain ints that read 0 when unset.
        /// </summary>
        public int TV1 { get; set; }

        public int TV2 { get; set; }

        public int TV3 { get; set; }

        public int TV4 { get; set; }

        public int TV5 { get; set; }

        public int TV6 { get; set; }

        public int TV7 { get; set; }

        #endregion Toenamevoorwaarden

        public int Bebouwd { get; set; }

        public int Onbebouwd { get; set; }

        /// <summary>
        /// Nullable, so null means no count was set.
        /// </summary>
        public int? Twitter { get; set; }

        /// <summary>
        /// The Kort, Midden and Lang values for Oppervlak and Herhalingstijd are nullable and
        /// independent; nothing here derives one from another.
        /// </summary>
        public double? OppervlakKort { get; set; }

        public double? OppervlakMidden { get; set; }

        public double? OppervlakLang { get; set; }

        public double? HerhalingstijdKort { get; set; }

        public double? HerhalingstijdMidden { get; set; }

        public double? HerhalingstijdLang { get; set; }

        /// <summary>
        /// The constructor sets MaxOppervlak and MaxHerhalingstijd to 0 rather than null.
        /// MaxOppervlakSub is not set there and starts null.
        /// </summary>
        public double? MaxOppervlak { get; set; }

        public double? MaxOppervlakSub { get; set; }

        public double? MaxHerhalingstijd { get; set; }

        /// <summary>
        /// A string set beside the numeric Max values. The constructor gives it "-", so it shows a
        /// dash before any value is assigned.
        /// </summary>
        public string MaxHerhalingstijdSub { get; set; }

        /// <summary>
        /// Plain flags with no change notification.
        /// </summary>
        public bool Begin { get; set; }

        public bool Eind { get; set; }

        public bool Tabel { get; set; }

        private bool _zichtbaar;

        public bool Zichtbaar
        {
            get
            {
                return _zichtbaar;
            }
            set
            {
                _zichtbaar = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Zichtbaar"));
            }
        }

        /// <summary>
        /// Starts true, unlike every other flag in the class, which starts false.
        /// </summary>
        private bool _uitvouwen = true;

        public bool Uitvouwen
        {
            get
            {
                return _uitvouwen;
            }
            set
            {
                _uitvouwen = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Uitvouwen"));
            }
        }

        //Methodes

        public HistogramGemeenteGebeurtenis()
        {
            // Eind is already false by default, so this line only makes the starting state
            // explicit.
            Eind = false;
            MaxOppervlak = 0;
            MaxHerhalingstijd = 0;
            MaxHerhalingstijdSub = "-";
        }
    }
}
