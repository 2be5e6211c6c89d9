/*
 * A WPF Label whose text is its string Content, centred vertically, and whose border brush and
 * thickness are copied from the assigned BorderSetClass.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValneMex
{
    /// <summary>
    /// A label for the settings panel rows, outlined by a BorderSetClass.
    /// </summary>
    public class TekstBlok : Label
    {
        public TekstBlok()
        {
            VerticalContentAlignment = VerticalAlignment.Center;
        }

        public string Tekst
        {
            // Content that is not a string gives null.
            get { return Content as string; }
            set { Content = value; }
        }

        private BorderSetClass _borderSetClass;
        public BorderSetClass BorderSetClass
        {
            get { return _borderSetClass; }
            set
            {
                // Assigning null throws, since value.Rand is read.
                _borderSetClass = value;
                BorderBrush = value.Rand;
                BorderThickness = value.Dikte;
            }
        }
    }
}
