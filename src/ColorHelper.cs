using System;
using System.Windows.Media;

namespace ValneMex
{
    public static class ColorHelper
    {
        private static readonly Random Willekeurig = new Random();

        /// <summary>
        /// An opaque colour with random red, green and blue.
        /// </summary>
        public static Color GenereerWillekeurigeKleur()
        {
            return Color.FromRgb((byte)Willekeurig.Next(256), (byte)Willekeurig.Next(256), (byte)Willekeurig.Next(256));
        }
    }
}
