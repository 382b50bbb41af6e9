/*
 * Row of a device type's communication interface: profile name and version.
 */
using System;

namespace ZenbeFen.FdiDtm.Data.Queries
{
    internal sealed class DbCommunicationInterface
    {
        public int idDeviceType { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }
    }
}
