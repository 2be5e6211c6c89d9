using System;
using System.IO;
using System.Linq;
using DotSpatial.Projections;
using Xunit;

namespace ValneMex.Tests
{
    public class GemeentenBestandTests
    {
        [Fact]
        public void HerkenningspuntenLiggenInEenVakVanHunGemeente()
        {
            // The shipped file, one cell a line as GemeentenLaden reads it:
            // gemeente-CBS;gemeente;kern-CBS;kern;X;Y;bebouwd.
            var Regels = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "datasets", "gemeenten.txt")).Select(Regel => Regel.Split(';')).ToList();
            Assert.All(Regels, Data => Assert.True(Data.Length == 7 && (Data[6] == "0" || Data[6] == "1")));
            // The code joins on the name, so a name stands for one municipality.
            Assert.All(Regels.GroupBy(Data => Data[1]), Groep => Assert.Single(Groep.Select(Data => Data[0]).Distinct()));

            // The Dom tower and the centre of Den Burg, put in a cell by RadarVakkenLaden's rule.
            var Radar = ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");
            foreach (var (Lengtegraad, Breedtegraad, Gemeente, Kern) in new[] { (5.1214, 52.0907, "Utrecht", ""), (4.7975, 53.0545, "Texel", "Den Burg") })
            {
                double[] Punt = { Lengtegraad, Breedtegraad };
                Reproject.ReprojectPoints(Punt, new double[1], KnownCoordinateSystems.Geographic.World.WGS1984, Radar, 0, 1);
                string X = Math.Floor(Math.Abs(Punt[1] + 3650)).ToString(), Y = Math.Floor(Punt[0]).ToString();
                Assert.Contains(Regels, Data => Data[1] == Gemeente && Data[3] == Kern && Data[4] == X && Data[5] == Y);
            }
        }
    }
}
