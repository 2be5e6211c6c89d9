using DotSpatial.Projections;
using Xunit;

namespace ValneMex.Tests
{
    public class FormulesTests
    {
        [Fact]
        public void WGS84NaarRDEnTerug()
        {
            // Amersfoort tower, the origin of the RD grid.
            var (X, Y) = Formules.WGS84_TO_UMTS_BD(5.38721, 52.15517);
            Assert.InRange(X, 154999.0, 155001.0);
            Assert.InRange(Y, 462999.0, 463001.0);

            var (Lengte, Breedte) = Formules.UMTS_BD_TO_WGS84(155000, 463000);
            Assert.Equal(5.38721, Lengte, 0.00001);
            Assert.Equal(52.15517, Breedte, 0.00001);
        }

        [Fact]
        public void WGS84NaarRadarRasterEnTerug()
        {
            // The radar grid the code projects to, in km. Its top row lies at y = -3650, on the 0 meridian
            // at about 55.9736 N; the grid is 700 cells wide, ending at about 10.8565 E, 55.3890 N.
            var Wgs84 = KnownCoordinateSystems.Geographic.World.WGS1984;
            var Radar = ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");
            double[] Punten = { 0.0, 55.973602, 10.856453, 55.388973 };

            Reproject.ReprojectPoints(Punten, new double[2], Wgs84, Radar, 0, 2);
            Assert.Equal(new[] { 0.0, -3650.0, 700.0, -3650.0 }, Punten, (Verwacht, Gevonden) => System.Math.Abs(Verwacht - Gevonden) < 0.01);

            Reproject.ReprojectPoints(Punten, new double[2], Radar, Wgs84, 0, 2);
            Assert.Equal(new[] { 0.0, 55.973602, 10.856453, 55.388973 }, Punten, (Verwacht, Gevonden) => System.Math.Abs(Verwacht - Gevonden) < 1e-6);
        }

        [Theory]
        [InlineData(40, 60, 0.004177601362)]
        [InlineData(60, 720, 0.000327411254)]
        [InlineData(48, 1440, 297.508925888087)]
        [InlineData(40, 15, 0)]
        [InlineData(40, 180, 0)]
        [InlineData(0, 60, 0)]
        public void HerhalingstijdPerDuur(double Neerslag, double Minuten, double Verwacht)
        {
            Assert.Equal(Verwacht, Formules.HerhalingstijdBerekenen(Neerslag, Minuten), 1e-9);
        }
    }
}
