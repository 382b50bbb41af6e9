using System;

namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    ///     Static class containing information about the FDI technology.
    /// </summary>
    public static class FdiTechnology
    {
        /// <summary>
        ///     Root file version of the FDI profile.xsd definition in major.minor.maintenance.
        /// </summary>
        public static readonly Version Version = new Version(1, 3, 0);
    }
}
