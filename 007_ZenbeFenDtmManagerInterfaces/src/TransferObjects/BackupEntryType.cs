namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
    /// <summary>
    /// Kinds of entries stored in a backup package.
    /// </summary>
    public enum BackupEntryType
    {
        Database,

        UipsStorage,

        BralaTiasStorage,

        Uips,

        BralaTias,

        Licenses
    }
}
