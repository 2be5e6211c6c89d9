using System;
using System.Linq;
using Xunit;

namespace ValneMex.Tests
{
    public class ExcelBestandTests
    {
        /// <summary>
        /// Cell values as Excel gives them for a sheet whose used range starts at row 2: numbers as
        /// double, a date cell as an OLE Automation number, text as string, empty cells as null.
        /// </summary>
        private static object[,] Blad(object[][] Rijen)
        {
            object[,] Blad = (object[,])Array.CreateInstance(typeof(object), new[] { Rijen.Length, 4 }, new[] { 2, 1 });
            for (int Rij = 0; Rij < Rijen.Length; Rij++)
            {
                for (int Kolom = 0; Kolom < 4; Kolom++)
                {
                    Blad[Rij + 2, Kolom + 1] = Rijen[Rij][Kolom];
                }
            }
            return Blad;
        }

        private static readonly DateTime Datum1 = new DateTime(2023, 3, 15, 12, 0, 0);

        private static readonly object[,] VVDB = Blad(new[]
        {
            new object[] { "VVDB export", null, null, null },
            new object[] { "stationMetadataId", "A1", 1234.0, null },
            new object[] { "lengtegraad", 5.18, "4,9", null },
            new object[] { "breedtegraad", 52.1, 52.0, null },
            new object[] { Datum1.ToOADate(), 0.2, "0,4", null },
            new object[] { "2023-03-15 12:05", 0.0, 1.5, null },
        });

        [Fact]
        public void VVDBBladLezen()
        {
            Assert.Equal(3, ExcelBestand.MetadataRij(VVDB));
            Assert.Equal(0, ExcelBestand.MetadataRij(Blad(new[] { new object[] { "datum", "A1", null, null } })));

            var Datums = ExcelBestand.Datums(VVDB);
            Assert.Equal(new[] { Datum1, Datum1.AddMinutes(5) }, Datums.Select(Parameter => Parameter.DatumBegin));
            // A time read again must find the entry a shower stored under it.
            Assert.Contains(new DateDatapunt(Datum1), Datums);

            var Punten = ExcelBestand.Datapunten(VVDB, 3).ToList();
            Assert.Equal(new[] { "A1", "A1", "1234", "1234" }, Punten.Select(Parameter => Parameter.PlaatsLandCode));
            Assert.Equal(new[] { "0.2", "0", "0.4", "1.5" }, Punten.Select(Parameter => Parameter.Regenwaarde));
            Assert.Equal(new[] { Datum1, Datum1.AddMinutes(5), Datum1, Datum1.AddMinutes(5) }, Punten.Select(Parameter => Parameter.DatumBegin));
            Assert.Equal(new[] { "5.18", "52.1" }, Punten[0].Lenbreedtegraad);
            Assert.Equal(new[] { "4.9", "52" }, Punten[2].Lenbreedtegraad);
        }
    }
}
