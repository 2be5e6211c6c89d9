/*
 * One legend entry: a threshold with its display text, a colour, and a brush made from that
 * colour. Setting Grenswaarde rewrites GrenswaardeString, and setting Kleur rebuilds LegendaKleur.
 * Setting the text or the brush directly does not feed back into the number or the colour.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace ValneMex
{
    public class RadarKleur : INotifyPropertyChanged
    {
        private int _grenswaarde;
        private string _grenswaardeString = string.Empty;
        private Color _kleur;
        private SolidColorBrush _legendaKleur;

        public int Grenswaarde
        {
            get
            {
                return _grenswaarde;
            }
            set
            {
                _grenswaarde = value;

                // Zero gets ">" and every other value gets "≥": 0 gives ">0" and 5 gives "≥5".
                if (value.Equals(0))
                {
                    _grenswaardeString = ">" + value.ToString();
                }
                else
                {
                    _grenswaardeString = "≥" + value.ToString();
                }

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Grenswaarde"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GrenswaardeString"));
            }
        }

        public string GrenswaardeString
        {
            get
            {
                return _grenswaardeString;
            }
            set
            {
                // A direct set overrides the text only until Grenswaarde is next set.
                _grenswaardeString = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("GrenswaardeString"));
            }
        }

        public Color Kleur
        {
            get
            {
                return _kleur;
            }
            set
            {
                _kleur = value;
                // A new brush is made on each set. LegendaKleur stays null until Kleur or
                // LegendaKleur is first set.
                _legendaKleur = new SolidColorBrush(value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Kleur"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LegendaKleur"));
            }
        }

        public SolidColorBrush LegendaKleur
        {
            get
            {
                return _legendaKleur;
            }
            set
            {
                // Setting the brush directly leaves Kleur unchanged, and Legenda draws its bands
                // from Kleur, not from this brush.
                _legendaKleur = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LegendaKleur"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
