/*
 * Checks Formules against fixed values: a WGS84-to-RD round trip at the grid origin, the return
 * period for rainfall over a duration, including cases that must give zero, and the angle for a
 * point near the Y axis.
 */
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

        [Theory]
        [InlineData(40, 60, 0.004177601362)]
        [InlineData(60, 720, 0.000327411254)]
        [InlineData(48, 1440, 297.508925888087)]
        [InlineData(40, 15, 0)]
        [InlineData(40, 180, 0)]
        [InlineData(0, 60, 0)]
        public void HerhalingstijdPerDuur(double Neerslag, double Minuten, double Verwacht)
        {
            // The tolerance is absolute, so the 297.5 case must match to about twelve significant
            // digits.
            Assert.Equal(Verwacht, Formules.HerhalingstijdBerekenen(Neerslag, Minuten), 1e-9);
        }

        [Theory]
        [InlineData(0, 5, 0)]
        [InlineData(0.001, 5, 0.011459)]
        public void HoekLangsDeYAs(double X, double Y, double Verwacht)
        {
            // The second expected value equals atan(0.001 / 5) in degrees: 0.0002 rad times
            // 57.2958 gives 0.011459.
            Assert.Equal(Verwacht, Formules.BerekenHoek(X, Y), 0.0001);
        }
    }
}
