namespace ZenbeFen.idtm.Database
{
    /// <summary>
    /// Represents rows in the "DeviceRevision" table.
    /// </summary>
    internal sealed class DbDeviceRevision
    {
        public int idDeviceType { get; set; }

        /// <summary>
        /// Revision held as text; rows join to DeviceType through idDeviceType.
        /// </summary>
        public string DeviceRevision { get; set; }
    }
}
