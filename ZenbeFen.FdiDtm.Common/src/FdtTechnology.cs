using System;

namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    ///     Contains information about the FDT technology.
    /// </summary>
    public static class FdtTechnology
    {
        /// <summary>
        ///     Root version of the FDT profile.xsd definition
        /// </summary>
        public static readonly Version Version = new Version(2, 0, 0);
    }
}
