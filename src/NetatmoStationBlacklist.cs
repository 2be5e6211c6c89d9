/*
 * Pairs a station ID with a Reden string. ViewModel.NetatmoBlacklist holds a list of these.
 */
namespace ValneMex
{
    public class NetatmoStationBlacklist
    {
        public string ID { get; set; }
        public string Reden { get; set; }
    }
}
