/*
 * A plain holder of three strings, Aan, Onderwerp and Bericht, with no behaviour.
 */
namespace ValneMex
{
    public class Mail
    {
        public string Aan { get; set; }
        public string Onderwerp { get; set; }
        public string Bericht { get; set; }
    }
}
