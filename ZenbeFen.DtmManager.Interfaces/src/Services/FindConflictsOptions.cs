/*
 * Flags that narrow a conflict search.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using System;

    [Flags]
    public enum FindConflictsOptions
    {
        Default = 0,
        SkipSignatureAndCertificate = 1,

        /// <summary>
        /// None and Default both equal 0, and OnlyCriticalConflicts equals
        /// SkipSignatureAndCertificate, 1, so both names of a pair test the same bit.
        /// </summary>
        None = Default,
        OnlyCriticalConflicts = SkipSignatureAndCertificate
    }
}
