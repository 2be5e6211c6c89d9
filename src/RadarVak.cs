using Microsoft.Maps.MapControl.WPF;
using System.Collections.Generic;

namespace ValneMex
{
    /// <summary>
    /// Radar grid cell. It raises no change events, so edits made after binding do not reach bound
    /// views.
    /// </summary>
    public class RadarVak
    {
        public double X { get; set; }

        public double Y { get; set; }

        public string XY { get; set; }

        public double Lengtegraad { get; set; }

        public double Breedtegraad { get; set; }

        public string KernCBS { get; set; }

        public string Kern { get; set; }

        /// <summary>
        /// None of these members has an initializer, so the arrays, Locaties and every list are
        /// null until assigned.
        /// </summary>
        public double[] NW { get; set; }

        public double[] SW { get; set; }

        public double[] SE { get; set; }

        public double[] NE { get; set; }

        public Microsoft.Maps.MapControl.WPF.LocationCollection Locaties { get; set; }

        public bool Bebouwd { get; set; }

        public bool GrondEcho { get; set; }

        public string BebouwdString { get; set; }

        public string GemeenteCBS { get; set; }

        public string Gemeente { get; set; }

        public List<double> Neerslagen { get; set; }

        public List<double> N10 { get; set; }

        public List<double> N15 { get; set; }

        public List<double> N30 { get; set; }

        public List<double> N60 { get; set; }

        public List<double> N120 { get; set; }

        public List<double> N180 { get; set; }

        public List<double> N360 { get; set; }

        public List<double> N720 { get; set; }

        public List<double> N1440 { get; set; }

        public List<double> N2880 { get; set; }

        public double Neerslag { get; set; }

        /// <summary>
        /// The value shown for the current time step and filter, and the same value as a plain
        /// amount over the span (not per hour), which the histogram bands are compared against.
        /// </summary>
        public double RealWaarde { get; set; }

        public double RealBron { get; set; }

        /// <summary>
        /// The cell's own colour. Blus is the alpha channel; 0 means the cell has no colour of its
        /// own and is drawn light grey.
        /// </summary>
        public int Rood { get; set; }

        public int Groen { get; set; }

        public int Blauw { get; set; }

        public int Blus { get; set; }

        /// <summary>
        /// Code of the weather station for this cell; empty when there is none.
        /// </summary>
        public string Weerstation { get; set; }
    }
}
