// Stand-in for Itenso.TimePeriod: a time range with its length, overlap test and intersection.
// Not the real library.
using System;

namespace Itenso.TimePeriod
{
    public class TimeRange
    {
        private readonly DateTime Begin, Eind;

        public TimeRange(DateTime start, DateTime end)
        {
            Begin = start;
            Eind = end;
        }

        public TimeSpan Duration => Eind - Begin;

        /// <summary>
        /// True when the two ranges share more than a single moment; ranges that only touch do not overlap.
        /// </summary>
        public bool OverlapsWith(TimeRange other)
        {
            return Begin < other.Eind && other.Begin < Eind;
        }

        /// <summary>
        /// The part both ranges cover, or null when they do not overlap.
        /// </summary>
        public TimeRange GetIntersection(TimeRange other)
        {
            if (!OverlapsWith(other))
                return null;
            return new TimeRange(Begin > other.Begin ? Begin : other.Begin, Eind < other.Eind ? Eind : other.Eind);
        }
    }
}
