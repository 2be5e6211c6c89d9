using System.Windows;

namespace ValneMex
{
    /// <summary>
    /// Margins for the settings panel elements.
    /// </summary>
    public static class FormatMarge
    {
        public static Thickness Rand(double Links, double Boven, double Rechts, double Onder)
        {
            return new Thickness(Links, Boven, Rechts, Onder);
        }

        /// <summary>
        /// The same margin on all four sides.
        /// </summary>
        public static Thickness Rond(double Marge)
        {
            return new Thickness(Marge);
        }

        /// <summary>
        /// A margin on the left side only.
        /// </summary>
        public static Thickness Links(double Marge)
        {
            return new Thickness(Marge, 0, 0, 0);
        }
    }
}
