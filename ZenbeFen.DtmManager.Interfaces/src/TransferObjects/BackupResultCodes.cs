/*
 * Flags for backup and restore results, each its own bit from 1 to 2048, so one result can carry
 * several codes.
 */
namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
    using System;

    [Flags]
    public enum BackupResultCodes
    {
        Ok = 1,

        Error = 2,

        Warning = 4,

        Canceled = 8,

        InvalidBackupVersion = 16,

        Locked = 32,

        InvalidBackupStructure = 64,

        DatabaseError = 128,

        InvalidUipsSettings = 256,

        UpgradeError = 512,

        HasErrorDetails = 1024,

        // Names the backup service and the session views use.
        Success = Ok,
        /// <summary>
        /// The aliases add no bits, since Failure, Fail_DbError and the others equal earlier flags.
        /// For example, Failure | ErrorDetails is 2 | 1024 = 1026.
        /// </summary>
        Failure = Error,
        Cancel = Canceled,
        Message = HasErrorDetails,
        ErrorDetails = HasErrorDetails,
        Error_FilesInUse = Locked,
        FileIsLocked = Locked,
        RestoreFileIsLocked = Locked,
        Error_NotEnoughUipSettings = InvalidUipsSettings,
        ConfigurationIsInvalid = InvalidUipsSettings,
        Fail_DbError = DatabaseError,
        Fail_PackageInvalid = InvalidBackupStructure,
        Fail_PackageWrong = InvalidBackupVersion,
        Fail_Upgrade = UpgradeError,
        /// <summary>
        /// ImportFailed is the one new bit among the aliases.
        /// </summary>
        ImportFailed = 2048
    }
}
