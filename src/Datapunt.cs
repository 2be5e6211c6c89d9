using System;

namespace ValneMex
{
    /// <summary>
    /// Time of a data row of a rain-gauge sheet. As a record it compares by value, so the same time
    /// read again finds its entry in Bui.DatapuntNeerslag.
    /// </summary>
    public record DateDatapunt(DateTime DatumBegin);

    /// <summary>
    /// Rain of one station at one time. Lenbreedtegraad holds longitude and latitude; they and
    /// Regenwaarde are text with a decimal point.
    /// </summary>
    public record Datapunt(DateTime DatumBegin, string[] Lenbreedtegraad, string PlaatsLandCode, string Regenwaarde);
}
