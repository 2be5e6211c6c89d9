using System.Windows.Controls;

namespace ValneMex
{
    /// <summary>
    /// A Border that takes its colour and thickness from a BorderSetClass.
    /// </summary>
    public class FormatBorder : Border
    {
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
