using System;
using System.Collections.Generic;
using System.Globalization;

namespace ValneMex
{
    /// <summary>
    /// Layout of a VVDB rain-gauge sheet, read from its cell values, indexed by sheet row and
    /// column. The first column holds the row labels and the dates; every further column is one
    /// station. The row labelled "stationMetadataId" holds the station IDs, the two rows below it
    /// the longitude and latitude, and each row whose first cell is a date holds the rain (mm) of
    /// every station at that time.
    /// </summary>
    public partial class ExcelBestand
    {
        /// <summary>
        /// Row labelled "stationMetadataId", or 0 when there is none.
        /// </summary>
        public static int MetadataRij(object[,] Waarden)
        {
            for (int Rij = Waarden.GetLowerBound(0); Rij <= Waarden.GetUpperBound(0); Rij++)
            {
                if (Convert.ToString(Waarden[Rij, Waarden.GetLowerBound(1)]).Trim() == "stationMetadataId")
                {
                    return Rij;
                }
            }
            return 0;
        }

        public static List<DateDatapunt> Datums(object[,] Waarden)
        {
            List<DateDatapunt> Datums = new List<DateDatapunt>();
            for (int Rij = Waarden.GetLowerBound(0); Rij <= Waarden.GetUpperBound(0); Rij++)
            {
                if (DatumLezen(Waarden[Rij, Waarden.GetLowerBound(1)], out DateTime Datum))
                {
                    Datums.Add(new DateDatapunt(Datum));
                }
            }
            return Datums;
        }

        /// <summary>
        /// Every data row of every station, station by station. A column without a station ID is
        /// no station.
        /// </summary>
        public static IEnumerable<Datapunt> Datapunten(object[,] Waarden, int MetadataRij)
        {
            int LabelKolom = Waarden.GetLowerBound(1);
            for (int Kolom = LabelKolom + 1; Kolom <= Waarden.GetUpperBound(1); Kolom++)
            {
                string Station = Convert.ToString(Waarden[MetadataRij, Kolom]);
                if (string.IsNullOrWhiteSpace(Station))
                {
                    continue;
                }
                string[] Lenbreedtegraad = { Getal(Waarden[MetadataRij + 1, Kolom]), Getal(Waarden[MetadataRij + 2, Kolom]) };
                for (int Rij = Waarden.GetLowerBound(0); Rij <= Waarden.GetUpperBound(0); Rij++)
                {
                    if (DatumLezen(Waarden[Rij, LabelKolom], out DateTime Datum))
                    {
                        yield return new Datapunt(Datum, Lenbreedtegraad, Station, Getal(Waarden[Rij, Kolom]));
                    }
                }
            }
        }

        /// <summary>
        /// Excel gives a date cell as an OLE Automation number; a date in a text cell is parsed.
        /// </summary>
        private static bool DatumLezen(object Cel, out DateTime Datum)
        {
            if (Cel is double Getal)
            {
                Datum = DateTime.FromOADate(Getal);
                return true;
            }
            return DateTime.TryParse(Cel as string, CultureInfo.InvariantCulture, DateTimeStyles.None, out Datum);
        }

        /// <summary>
        /// A number as text with a decimal point, also when the cell holds text with a decimal comma.
        /// </summary>
        private static string Getal(object Cel)
        {
            return Convert.ToString(Cel, CultureInfo.InvariantCulture).Replace(",", ".");
        }
    }
}
