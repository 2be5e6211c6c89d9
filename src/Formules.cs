using DotSpatial.Projections;
using System;

namespace ValneMex
{
    /// <summary>
    /// Return period formulas, distance and angle helpers, and coordinate conversions that use
    /// DotSpatial.
    /// </summary>
    public static class Formules
    {
        /// <summary>
        /// Returns 0 for zero or negative intensity and for any interval other than 60, 720 or 1440
        /// minutes, so the 15, 30, 180 and 360 windows always give 0.
        /// </summary>
        public static double HerhalingstijdBerekenen(double pNeerslag, double pInterval)
        {
            double Herhalingstijd = 0.0;
            // Intensity is per hour. For example, 30 mm over 720 minutes is 30 / 12 = 2.5.
            double Intensiteit = pNeerslag / (pInterval / 60.0);

            // Also guards Log10 against zero and negative values. A NaN intensity passes this
            // check.
            if (Intensiteit <= 0)
                return Herhalingstijd;

            if (pInterval.Equals(60))
            {
                // For example, an intensity of 40 gives 10^(-3.1 + 0.45 * 1.602), which is about
                // 0.0043.
                Herhalingstijd = Math.Pow(10, -3.1 + 0.45 * Math.Log10(Intensiteit));
            }
            else if (pInterval.Equals(720))
            {
                Herhalingstijd = Math.Pow(10, -4.1 + 0.88 * Math.Log10(Intensiteit));
            }
            else if (pInterval.Equals(1440))
            {
                // This curve is linear in intensity, not in its log. It grows as intensity drops
                // below 4.35 and shrinks above it.
                Herhalingstijd = Math.Pow(10, -0.37 - 1.21 * (Intensiteit - 4.35));
            }
            return Herhalingstijd;
        }

        /// <summary>
        /// Plain Euclidean length; the Abs calls have no effect before squaring.
        /// </summary>
        public static double BerekenAfstand(double pVerschilX, double pVerschilY)
        {
            return Math.Sqrt(Math.Pow(Math.Abs(pVerschilX), 2.0) + Math.Pow(Math.Abs(pVerschilY), 2.0));
        }

        /// <summary>
        /// Returns a bearing in degrees from the y axis: 0 when x is about 0, 0 to 90 for positive
        /// x and 270 to 360 for negative x. The sign of y is ignored, so points above and below map
        /// to the same angle.
        /// </summary>
        public static double BerekenHoek(double pVerschilX, double pVerschilY)
        {
            double Hoek;

            if (Math.Abs(pVerschilX) < 0.00001)
                return 0;

            if (pVerschilX > 0)
            {
                Hoek = 90 - Math.Atan(Math.Abs(pVerschilY) / Math.Abs(pVerschilX)) * (180 / Math.PI);
            }
            else 
            {
                Hoek = 270 + Math.Atan(Math.Abs(pVerschilY) / Math.Abs(pVerschilX)) * (180 / Math.PI);
            }

            return Hoek;
        }

        /// <summary>
        /// Reprojects from EPSG 28356 to EPSG 28992 in place on a single point, with no z values.
        /// </summary>
        public static (double x, double y) UMTS_EL_TO_UMTS_BD(double Xel, double Yel)
        {  
            /*---UMTSn_EL_TO_UMTS_BD---*/
            ProjectionInfo UMTS = ProjectionInfo.FromEpsgCode(28992);
            ProjectionInfo EL = ProjectionInfo.FromEpsgCode(28356);

            double[] xyBuffer = new double[2];

            xyBuffer[0] = Xel;
            xyBuffer[1] = Yel;

            Reproject.ReprojectPoints(xyBuffer, new double[0], EL, UMTS, 0, 1);

            return (xyBuffer[0], xyBuffer[1]);   
        }

        /// <summary>
        /// Reprojects from EPSG 28992 to EPSG 28356, then wraps the result into the
        /// ECEFInstellingen bounds in steps of 80 in x and 120 in y.
        /// </summary>
        public static (double x, double y) UMTS_BD_TO_UMTS_EL(double Xrd, double Yrd)
        {
            /*---UMTS_BD_TO_UMTS_EL---*/
            ProjectionInfo UMTS = ProjectionInfo.FromEpsgCode(28992);
            ProjectionInfo EL = ProjectionInfo.FromEpsgCode(28356);

            double[] xyBuffer = new double[2];

            xyBuffer[0] = Xrd;
            xyBuffer[1] = Yrd;

            Reproject.ReprojectPoints(xyBuffer, new double[0], UMTS, EL, 0, 1);

            // These loops end only if the range width is at least the step. A NaN coordinate skips
            // all four loops.
            while (xyBuffer[0] < ECEFInstellingen.LOWEST_X)
                xyBuffer[0] += 80;

            while (xyBuffer[0] >= ECEFInstellingen.HIGHEST_X)
                xyBuffer[0] -= 80;

            while (xyBuffer[1] < ECEFInstellingen.LOWEST_Y)
                xyBuffer[1] += 120;

            while (xyBuffer[1] >= ECEFInstellingen.HIGHEST_Y)
                xyBuffer[1] -= 120;

            return (xyBuffer[0], xyBuffer[1]);
        }

        /// <summary>
        /// EPSG 4326 input takes x as longitude and y as latitude in DotSpatial.
        /// </summary>
        public static (double x, double y) WGS84_TO_UMTS_BD(double X, double Y)
        {
            /*---WGS84_To_RD---*/
            ProjectionInfo WGS84 = ProjectionInfo.FromEpsgCode(4326);
            ProjectionInfo UMTS = ProjectionInfo.FromEpsgCode(28992);

            double[] xyBuffer = new double[2];

            xyBuffer[0] = X;
            xyBuffer[1] = Y;

            Reproject.ReprojectPoints(xyBuffer, new double[0], WGS84, UMTS, 0, 1);

            return (xyBuffer[0], xyBuffer[1]);
        }

        public static (double x, double y) UMTS_BD_TO_WGS84(double X, double Y)
        {
            /*---RD_To_WGS84---*/
            ProjectionInfo UMTS = ProjectionInfo.FromEpsgCode(28992);
            ProjectionInfo WGS84 = ProjectionInfo.FromEpsgCode(4326);

            double[] xyBuffer = new double[2];

            xyBuffer[0] = X;
            xyBuffer[1] = Y;

            Reproject.ReprojectPoints(xyBuffer, new double[0], UMTS, WGS84, 0, 1);

            return (xyBuffer[0], xyBuffer[1]);
        }

        /// <summary>
        /// Geodetic to ECEF coordinates, with a and b in kilometres, so Hoogte must also be in
        /// kilometres. Returns X and Y, and in place of Z a height-like value H.
        /// </summary>
        public static (double x, double y, double h) WGS84_TO_ECEF(double Latitude, double Longitude, double Hoogte)
        {
            /*---WGS84_TO_ECEF---*/
            double a, b, C, n, N, e2;
            double sinlat = Math.Sin(Latitude * Math.PI / 180.0);
            double coslat = Math.Cos(Latitude * Math.PI / 180.0);
            double sinlon = Math.Sin(Longitude * Math.PI / 180.0);
            double coslon = Math.Cos(Longitude * Math.PI / 180.0);
            /*
             * N is de normaalafstand tussen het punt en de verlengde z-as.
             * a is de halve lange as van de ellips.
             * b is de halve korte as van de ellips.
             * C is de afplatting
             * e is de lineaire excentriciteit van de ellips
             * e2 is het kwadraat van de numerieke excentriciteit
             * b2 is het kwadraat van b
             */
            double b2;
            a = 6378.1369;
            b = 6356.7523;
            // Flattening C is about 0.00335 with these axes.
            C = (a - b) / a;
            /* E2 = 2C -C^2 */
            e2 = 2 * C - (C * C);
            N = a / Math.Sqrt(1 - e2 * sinlat * sinlat);
            // This equals b squared only to first order in C.
            b2 = (1 - 2 * C) * a * a;

            var X = (N + Hoogte) * coslat * coslon;
            var Y = (N + Hoogte) * coslat * sinlon;
            /*
             * n is de loodlijn vanaf het middelpunt van de aarde naar de locatie van het punt
             * n kan echter ook uitgerekend worden uit x, y en b
             */
            var Z = sinlat * (N * (1 - e2) + Hoogte);

            n = Math.Sqrt(X * X + Y * Y + Z * Z);
            // H compares the point's true distance from the centre with a scaled ellipsoid
            // distance. The Abs means it is never negative.
            var H = Math.Abs(n - Math.Sqrt(X * X + Y * Y + b2 * (Z * Z) / (a * a)));

            return (X, Y, H);
        }
    }

    // The bounds UMTS_BD_TO_UMTS_EL wraps into, each exactly one wrap step (80, 120) wide.
    public static class ECEFInstellingen
    {
        public const double LOWEST_X = 0, HIGHEST_X = 80, LOWEST_Y = 0, HIGHEST_Y = 120;
    }
}
