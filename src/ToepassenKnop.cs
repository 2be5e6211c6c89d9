using System.Windows.Controls;

namespace ValneMex
{
    /// <summary>
    /// The "Toepassen" button under a settings panel row, outlined by a BorderSetClass.
    /// </summary>
    public class ToepassenKnop : Button
    {
        public ToepassenKnop()
        {
            Content = "Toepassen";
        }

        private BorderSetClass _borderSetClass;
        public BorderSetClass BorderSetClass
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
