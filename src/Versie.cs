/*
 * A plain record of an integer ID, a Nummer string and an integer Status.
 */
namespace ValneMex
{
    public class Versie
    {
        public int ID { get; set; }
        public string Nummer { get; set; }
        public int Status { get; set; }
    }
}
