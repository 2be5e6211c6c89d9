/*
 * A reading with a point in time, a TimeRange and an amount.
 */
using Itenso.TimePeriod;
using System;

namespace ValneMex
{
    public class RegenmeterWaarde
    {
        public DateTime Datum { get; set; }
        public TimeRange DatumRange { get; set; }
        public double Neerslag { get; set; }
    }
}
