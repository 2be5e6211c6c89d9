using System.Windows;
using System.Windows.Media;

namespace ValneMex
{
    /// <summary>
    /// The border colour and thickness that the settings panel elements share.
    /// </summary>
    public class BorderSetClass
    {
        public Brush Rand { get; set; }

        public Thickness Dikte { get; set; }

        /// <summary>
        /// Each call gives a new set: a gray line one pixel wide.
        /// </summary>
        public static BorderSetClass GetBorderSetClass()
        {
            return new BorderSetClass { Rand = Brushes.Gray, Dikte = new Thickness(1) };
        }
    }
}
