// Stand-in for Microsoft.Maps.MapControl.WPF: the plain location types, free of WPF. Not the real library.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Maps.MapControl.WPF
{
    public class Location
    {
        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class LocationCollection : ObservableCollection<Location>
    {
    }

    /// <summary>
    /// Rechthoek in graden, begrensd door de uiterste breedte- en lengtegraden.
    /// </summary>
    public class LocationRect
    {
        public LocationRect(IEnumerable<Location> locations)
            : this(locations.Max(Locatie => Locatie.Latitude), locations.Min(Locatie => Locatie.Longitude), locations.Min(Locatie => Locatie.Latitude), locations.Max(Locatie => Locatie.Longitude))
        {
        }

        internal LocationRect(double Noord, double West, double Zuid, double Oost)
        {
            this.Noord = Noord;
            this.West = West;
            this.Zuid = Zuid;
            this.Oost = Oost;
        }

        internal double Noord { get; }
        internal double West { get; }
        internal double Zuid { get; }
        internal double Oost { get; }

        public double Width => Oost - West;
        public double Height => Noord - Zuid;
        public Location Center => new Location((Noord + Zuid) / 2, (West + Oost) / 2);
        public Location Northwest => new Location(Noord, West);
        public Location Northeast => new Location(Noord, Oost);
        public Location Southwest => new Location(Zuid, West);
        public Location Southeast => new Location(Zuid, Oost);

        /// <summary>
        /// Randen tellen mee, dus een rechthoek van één punt op de rand snijdt.
        /// </summary>
        public bool Intersects(LocationRect rect)
        {
            return rect.West <= Oost && rect.Oost >= West && rect.Zuid <= Noord && rect.Noord >= Zuid;
        }

        /// <summary>
        /// Zonder overlap komt er een rechthoek zonder breedte en hoogte terug.
        /// </summary>
        public LocationRect Intersection(LocationRect rect)
        {
            if (!Intersects(rect))
            {
                return new LocationRect(0, 0, 0, 0);
            }
            return new LocationRect(Math.Min(Noord, rect.Noord), Math.Max(West, rect.West), Math.Max(Zuid, rect.Zuid), Math.Min(Oost, rect.Oost));
        }
    }
}
