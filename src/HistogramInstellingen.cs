namespace ValneMex
{
    /// <summary>
    /// One colour band of a histogram event: a cell whose plain amount lies between MinWaarde and
    /// MaxWaarde, both inclusive, is drawn in this colour. Blus is the alpha channel; 0 draws the
    /// cell light grey.
    /// </summary>
    public class HistogramInstellingen
    {
        public double MinWaarde { get; set; }

        public double MaxWaarde { get; set; }

        public int Rood { get; set; }

        public int Groen { get; set; }

        public int Blauw { get; set; }

        public int Blus { get; set; }
    }
}
