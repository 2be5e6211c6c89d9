/*
 * Records a date, a RadarVak and a Platform string. ViewModel keeps these in Meldingen.
 */
using System;

namespace ValneMex
{
    public class Melding
    {
        public DateTime Datum { get; set; }
        public RadarVak Vak { get; set; }
        public string Platform { get; set; }
    }
}
