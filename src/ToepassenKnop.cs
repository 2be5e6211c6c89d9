using System.Windows.Controls;

namespace ValneMex
{
    /// <summary>
    /// The "Toepassen" button under a settings panel row, outlined by a BrederSetClass.
    /// </summary>
    public class ToepassenKnop : Button
    {
        public ToepassenKnop()
        {
            Content = "Toepassen";
        }

        private BrederSetClass _borderSetClass;
        public BrederSetClass BorderSetClass
        {
            get { return _borderSetClass; }
            set
            {
                _borderSetClass = value;
                BorderBrush = value.Rand;
                BorderThickness = value.Dikte;
            }
        }
    }
}
