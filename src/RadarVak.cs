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
    }
}
