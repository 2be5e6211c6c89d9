/*
 * A single ground echo: a date and time plus an X, Y position.
 */
using System;

namespace ValneMex
{
    public class GrondEcho
    {
        public DateTime Datum { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
    }
}
