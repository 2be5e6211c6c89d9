/*
 * A plain data holder for one account, made of nullable fields: ID, Key, IV and PID, usage
 * counters, download limits, account level, version strings and flags, mailing and terms values,
 * and an Exception slot. Because the fields are nullable, an unset field stays null instead of
 * reading as zero or false.
 */
using System;

namespace ValneMex
{
    public class Gebruiker
    {
        public string Key { get; set; }
        public int? ID { get; set; }
        public string Email { get; set; }
        public string IV { get; set; }
        public string PID { get; set; }
        public int? AantalTellingen { get; set; }
        public int? AantalMetingen { get; set; }
        public int? AantalNetatmo { get; set; }
        public int? AantalArchief { get; set; }
        public int? DownloadDagen { get; set; }
        public int? DownloadKM { get; set; }
        public int? AccountNiveau { get; set; }
        public string Versie { get; set; }
        public string VersieHuidig { get; set; }
        public bool? VersieNieuw { get; set; }
        public bool? Mailing { get; set; }
        public int? TOS { get; set; }
        public int? Inactief { get; set; }
        public Exception Exception { get; set; }
    }
}
