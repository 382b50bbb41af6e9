namespace ZenbeFen.DtmAdapter.Managers.DatasetManagement
{
    /// <summary>
    /// UiFunctions can be exectuted on the dataset and on the Device.
    /// </summary>
    public enum UiFunctionDataSource
    {
        /// <summary>
        /// The Locked variants run against the same source while it is locked.
        /// </summary>
        Dataset,
        Device,
        DatasetLocked,
        DeviceLocked,
        /// <summary>
        /// Other names of the same values, as 002's status bar converters read them.
        /// </summary>
        Database = Dataset,
        DatabaseLocked = DatasetLocked
    }
}
