// Stands in for: FDT 2 .NET standard, the PROFINET protocol annex (Fdt.Profinet): the annex's constants.
namespace Fdt.Profinet
{
    using System;

    public static class Constants
    {
        /// <summary>The PROFINET IO protocol identifier.</summary>
        public static readonly Guid ProtocolId = ProfinetInfo.ProtocolId;
    }
}
