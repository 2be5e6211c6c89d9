using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DotSpatial.Projections;
using Excel = Microsoft.Office.Interop.Excel;

namespace ValneMex
{
    /// <summary>
    /// A VVDB rain-gauge export, opened in Excel so that .xlsx, .xls and .csv all read the same
    /// way. The layout of the sheet is described in ExcelBestand.Waarden.cs.
    /// </summary>
    public partial class ExcelBestand
    {
        private readonly ObservableCollection<Gemeente> Gemeenten;
        private string Pad;
        private Excel.Workbook Werkboek;

        public ExcelBestand(ObservableCollection<Gemeente> Gemeenten, string ProjectenDirectory)
        {
            this.Gemeenten = Gemeenten;
        }

        /// <summary>
        /// Opens the file and looks up the row labelled "stationMetadataId". Doorgaan is false when
        /// there is none.
        /// </summary>
        public void Ophalen(string BestandPad, ref bool Doorgaan, ref int RegenmeterRij)
        {
            Pad = BestandPad;
            RegenmeterRij = MetadataRij(Blad((Excel.Worksheet)Openen().Sheets[1]));
            Doorgaan = RegenmeterRij > 0;
        }

        /// <summary>
        /// The workbook is opened once, in a hidden Excel without alerts; later calls return the
        /// same workbook.
        /// </summary>
        public Excel.Workbook Openen()
        {
            if (Werkboek == null)
            {
                Excel.Application ExcelApplicatie = new Excel.Application { Visible = false, DisplayAlerts = false };
                Werkboek = ExcelApplicatie.Workbooks.Open(Pad);
            }
            return Werkboek;
        }

        /// <summary>
        /// One shower for each station that measured rain, in the radar cell that holds the
        /// station. Its period is the whole sheet, as reading the saved file back gives it.
        /// Stations outside the loaded municipalities are left out.
        /// </summary>
        public async Task<List<Bui>> VVDB_InlezenAsync(Excel.Worksheet Sheet, int Rij)
        {
            object[,] Waarden = Blad(Sheet);
            List<Datapunt> Punten = await Task.Run(() => Datapunten(Waarden, Rij).ToList());
            ProjectionInfo Radar = ProjectionInfo.FromProj4String("+proj=stere +lat_0=90 +lon_0=0.0 +lat_ts=60.0 +a=6378.137 +b=6356.752 +x_0=0 +y_0=0");
            List<Bui> Buien = new List<Bui>();
            foreach (IGrouping<string, Datapunt> Station in Punten.GroupBy(Parameter => Parameter.PlaatsLandCode))
            {
                Datapunt Eerste = Station.First();
                double[] XY = { Convert.ToDouble(Eerste.Lenbreedtegraad[0], NumberFormatInfo.InvariantInfo), Convert.ToDouble(Eerste.Lenbreedtegraad[1], NumberFormatInfo.InvariantInfo) };
                Reproject.ReprojectPoints(XY, new double[1], KnownCoordinateSystems.Geographic.World.WGS1984, Radar, 0, 1);
                int X = (int)Math.Floor(Math.Abs(XY[1] + 3650));
                int Y = (int)Math.Floor(XY[0]);
                RadarVak Vak = Gemeenten.SelectMany(Parameter => Parameter.RadarVakken).FirstOrDefault(Parameter => Parameter.X.Equals(X) && Parameter.Y.Equals(Y));
                Dictionary<DateDatapunt, string> DatapuntNeerslag = new Dictionary<DateDatapunt, string>();
                double Neerslag = 0;
                foreach (Datapunt Datapunt in Station)
                {
                    double.TryParse(Datapunt.Regenwaarde, NumberStyles.Any, CultureInfo.InvariantCulture, out double Waarde);
                    Neerslag += Waarde;
                    // Saved showers hold the rain in ten-thousandths of a millimetre.
                    DatapuntNeerslag[new DateDatapunt(Datapunt.DatumBegin)] = (Waarde * 10000).ToString(CultureInfo.InvariantCulture);
                }
                if (Vak != null && Neerslag > 0)
                {
                    Buien.Add(new Bui()
                    {
                        Locatie = Station.Key,
                        ModuleNaam = Station.Key,
                        ModuleType = "VVDB",
                        Lengtegraad = Eerste.Lenbreedtegraad[0],
                        Breedtegraad = Eerste.Lenbreedtegraad[1],
                        Vak = Vak,
                        DatumBegin = Eerste.DatumBegin,
                        DatumEind = Station.Last().DatumBegin,
                        Neerslag = Neerslag,
                        Duur = (int)Math.Round((Station.Last().DatumBegin - Eerste.DatumBegin).TotalHours),
                        DatapuntNeerslag = DatapuntNeerslag
                    });
                }
            }
            return Buien;
        }

        public List<DateDatapunt> VVDB_DatumsOphalen(Excel.Worksheet Sheet)
        {
            return Datums(Blad(Sheet));
        }

        /// <summary>
        /// The data points of all stations from Begin to Eind. Both are yyyyMMddHHmm, which sorts
        /// as text in time order.
        /// </summary>
        public static IEnumerable<Datapunt> VVDB_DatapuntenOphalen(Excel.Worksheet Sheet, int Rij, string Begin, string Eind, string ProjectenDirectory, ObservableCollection<Gemeente> Gemeenten)
        {
            return Datapunten(Blad(Sheet), Rij).Where(Parameter => string.CompareOrdinal(Parameter.DatumBegin.ToString("yyyyMMddHHmm"), Begin) >= 0 && string.CompareOrdinal(Parameter.DatumBegin.ToString("yyyyMMddHHmm"), Eind) <= 0);
        }

        /// <summary>
        /// All values of the sheet in one call, indexed by sheet row and column also when the used
        /// range does not start at A1.
        /// </summary>
        private static object[,] Blad(Excel.Worksheet Sheet)
        {
            Excel.Range Gebied = Sheet.UsedRange;
            object[,] Waarden = (object[,])Gebied.Value2;
            object[,] Blad = (object[,])Array.CreateInstance(typeof(object), new[] { Waarden.GetLength(0), Waarden.GetLength(1) }, new[] { Gebied.Row, Gebied.Column });
            Array.Copy(Waarden, Blad, Waarden.Length);
            return Blad;
        }
    }
}
