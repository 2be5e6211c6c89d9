/*
 * Plain holder for access and refresh token strings, an expiry string and a date.
 */
using System;

namespace ValneMex
{
    public class NetatmoAuth
    {
        public string access_token { get; set; }

        public string expires_in { get; set; }

        public string refresh_token { get; set; }

        public DateTime Datum { get; set; }
    }
}
