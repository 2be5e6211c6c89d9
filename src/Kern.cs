/*
 * A core held in Gemeente.Kernen, stored as an Omschrijving and a CBS string.
 */
namespace ValneMex
{
    public class Kern
    {
        public string Omschrijving { get; set; }
        public string CBS { get; set; }
    }
}
