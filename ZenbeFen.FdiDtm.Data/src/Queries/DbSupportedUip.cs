/*
 * Row linking a device type to a UIP it supports, returned by GetSupportedUip, or null when none
 * matches.
 */
using System;

namespace ZenbeFen.FdiDtm.Data.Queries
{
    public sealed class DbSupportedUip
    {
        public int idDeviceType { get; set; }

        public string UipGuid { get; set; }

        public string Name { get; set; }

        public int Optional { get; set; }

        public string Version { get; set; }
    }
}
