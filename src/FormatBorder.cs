using System.Windows.Controls;

namespace ValneMex
{
    /// <summary>
    /// A Border that takes its colour and thickness from a BrederSetClass.
    /// </summary>
    public class FormatBorder : Border
    {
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
