using System;

namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    /// This class provides technology constants.
    /// </summary>
    public static class FdiTechnology
    {
        /// <summary>
        /// Returns the version of the FDI technology required to read EDDs provided by this assembly.
        /// </summary>
        public static readonly Version Version = new Version(1, 3, 0);
    }
}
