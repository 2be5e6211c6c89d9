// Stand-in for DotSpatial.Projections: the projections the code names, reprojected in place through
// ProjNET, with the polar stereographic radar grid computed here. Not the real library.
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using System;
using System.Globalization;
using System.Linq;

namespace DotSpatial.Projections
{
    public class ProjectionInfo
    {
        private MathTransform NaarWgs84, VanWgs84;
        // North polar stereographic: ellipsoid e, lon_0, x_0, y_0, and a * m(lat_ts) / t(lat_ts).
        private bool Polair;
        private double E, Lon0, X0, Y0, Schaal;

        public static ProjectionInfo FromEpsgCode(int epsg)
        {
            // Only EPSG codes 4326, 28992 and 28356 are known here, and any other code throws
            // because the switch has no match, whereas DotSpatial knows many more codes.
            return FromProj4String(epsg switch
            {
                4326 => "+proj=longlat +datum=WGS84 +no_defs",
                28992 => "+proj=sterea +lat_0=52.15616055555555 +lon_0=5.38763888888889 +k=0.9999079 +x_0=155000 +y_0=463000 +ellps=bessel +towgs84=565.4171,50.3319,465.5524,-0.398957,0.343988,-1.87740,4.0725 +units=m +no_defs",
                28356 => "+proj=utm +zone=56 +south +ellps=GRS80 +towgs84=0,0,0,0,0,0,0 +units=m +no_defs",
            });
        }

        public static ProjectionInfo FromProj4String(string proj4String)
        {
            var P = proj4String.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(d => d.TrimStart('+').Split('=')).ToDictionary(d => d[0], d => d.Length > 1 ? d[1] : "");
            double Getal(string Naam, double Standaard = 0) => P.TryGetValue(Naam, out var W) ? double.Parse(W, CultureInfo.InvariantCulture) : Standaard;

            if (P["proj"] == "stere")
            {
                double a = Getal("a"), b = Getal("b"), e = Math.Sqrt(1 - b * b / (a * a)), Lat = Getal("lat_ts") * Math.PI / 180;
                var Info = new ProjectionInfo { Polair = true, E = e, Lon0 = Getal("lon_0"), X0 = Getal("x_0"), Y0 = Getal("y_0") };
                Info.Schaal = a * Math.Cos(Lat) / Math.Sqrt(1 - e * e * Math.Sin(Lat) * Math.Sin(Lat)) / Info.T(Lat);
                return Info;
            }

            CoordinateSystem Stelsel = GeographicCoordinateSystem.WGS84;
            // Any proj other than stere, longlat or utm is built as oblique stereographic here,
            // and the ellps and towgs84 keys must be present; DotSpatial reads many more
            // projections.
            if (P["proj"] != "longlat")
            {
                bool Utm = P["proj"] == "utm";
                var (a, f) = P["ellps"] == "bessel" ? (6377397.155, 299.1528128) : (6378137.0, 298.257222101);
                string Wkt = string.Format(CultureInfo.InvariantCulture,
                    "PROJCS[\"{0}\",GEOGCS[\"{0}\",DATUM[\"{0}\",SPHEROID[\"{0}\",{1},{2}],TOWGS84[{3}]],PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]],PROJECTION[\"{4}\"],"
                    + "PARAMETER[\"latitude_of_origin\",{5}],PARAMETER[\"central_meridian\",{6}],PARAMETER[\"scale_factor\",{7}],PARAMETER[\"false_easting\",{8}],PARAMETER[\"false_northing\",{9}],UNIT[\"metre\",1]]",
                    P["ellps"], a, f, P["towgs84"], Utm ? "Transverse_Mercator" : "Oblique_Stereographic", Getal("lat_0"), Utm ? Getal("zone") * 6 - 183 : Getal("lon_0"),
                    Getal("k", Utm ? 0.9996 : 1), Getal("x_0", Utm ? 500000 : 0), Getal("y_0", P.ContainsKey("south") ? 10000000 : 0));
                Stelsel = new CoordinateSystemFactory().CreateFromWkt(Wkt);
            }
            var Fabriek = new CoordinateTransformationFactory();
            return new ProjectionInfo
            {
                NaarWgs84 = Fabriek.CreateFromCoordinateSystems(Stelsel, GeographicCoordinateSystem.WGS84).MathTransform,
                VanWgs84 = Fabriek.CreateFromCoordinateSystems(GeographicCoordinateSystem.WGS84, Stelsel).MathTransform
            };
        }

        private double T(double Lat)
        {
            return Math.Tan(Math.PI / 4 - Lat / 2) / Math.Pow((1 - E * Math.Sin(Lat)) / (1 + E * Math.Sin(Lat)), E / 2);
        }

        internal (double lon, double lat) NaarLengteBreedte(double x, double y)
        {
            if (!Polair)
                return NaarWgs84.Transform(x, y);

            double Dx = x - X0, Dy = y - Y0, t = Math.Sqrt(Dx * Dx + Dy * Dy) / Schaal, Lat = Math.PI / 2 - 2 * Math.Atan(t);
            for (int i = 0; i < 20; i++)
                Lat = Math.PI / 2 - 2 * Math.Atan(t * Math.Pow((1 - E * Math.Sin(Lat)) / (1 + E * Math.Sin(Lat)), E / 2));
            return (Lon0 + Math.Atan2(Dx, -Dy) * 180 / Math.PI, Lat * 180 / Math.PI);
        }

        internal (double x, double y) VanLengteBreedte(double lon, double lat)
        {
            if (!Polair)
                return VanWgs84.Transform(lon, lat);

            double Rho = Schaal * T(lat * Math.PI / 180), Lambda = (lon - Lon0) * Math.PI / 180;
            return (X0 + Rho * Math.Sin(Lambda), Y0 - Rho * Math.Cos(Lambda));
        }
    }

    public static class KnownCoordinateSystems
    {
        public static class Geographic
        {
            public static class World
            {
                public static ProjectionInfo WGS1984 => ProjectionInfo.FromEpsgCode(4326);
            }
        }
    }

    public static class Reproject
    {
        /// <summary>
        /// Overwrites the x,y pairs from startIndex on with their coordinates in dest. Heights in z
        /// are left as they are.
        /// </summary>
        public static void ReprojectPoints(double[] xy, double[] z, ProjectionInfo source, ProjectionInfo dest, int startIndex, int numPoints)
        {
            for (int i = startIndex; i < startIndex + numPoints; i++)
            {
                var (Lon, Lat) = source.NaarLengteBreedte(xy[2 * i], xy[2 * i + 1]);
                (xy[2 * i], xy[2 * i + 1]) = dest.VanLengteBreedte(Lon, Lat);
            }
        }
    }
}
