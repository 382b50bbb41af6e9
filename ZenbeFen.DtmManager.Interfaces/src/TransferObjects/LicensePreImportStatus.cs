namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
    /// <summary>
    /// Unknown is zero and is the default before the pre-import check.
    /// </summary>
    public enum LicensePreImportStatus
    {
        Unknown = 0,

        ReadyForImport,

        Invalid,

        NewerVersionAlreadyExists,

        // Results of reading a licence file before its import: every importable state is ReadyForImport.
        New = ReadyForImport,
        Valid = ReadyForImport,
        Newer = ReadyForImport,
        ImportOlderVersion = ReadyForImport,
        LicenseFileBroken = Invalid,
        NewerLicenseVersionAlreadyPresent = NewerVersionAlreadyExists
    }
}
