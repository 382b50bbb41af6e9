/*
 * Lists kinds of package conflicts and, after them, the actions that fix them, in one plain
 * sequence.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    public enum FixableConflictType
    {
        UnequalBinaries,

        MismatchUipLocation,

        SignatureIsInvalid,

        UnknownPackageSource,

        RegistrationCertMissing,

        SignatureAndRegistrationCertInvalid,

        // What fixing a conflict does.
        Update,
        /// <summary>
        /// Update follows SignatureAndRegistrationCertInvalid (5) as 6, so RemoveUip is 7 and the
        /// values run on to SaveChangesConflict at 13; no action shares a value with a conflict
        /// kind.
        /// </summary>
        RemoveUip,
        RemoveOldPackageVersion,
        RemoveEntireContainer,
        RemoveIfNotCertified,
        RemoveUnsignedUncertifiedContainer,
        SaveChangesConflict
    }
}
