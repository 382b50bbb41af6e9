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
        DeviceLocked
    }
}
