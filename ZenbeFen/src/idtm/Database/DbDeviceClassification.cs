namespace ZenbeFen.idtm.Database
{
    /// <summary>
    /// Represents rows in the "DeviceClassification" table.
    /// </summary>
    internal sealed class DbDeviceClassification
    {
        /// <summary>
        /// Key of the classification; DeviceType keeps the name as text, not this id.
        /// </summary>
        public int idDeviceClassification { get; set; }

        public string DeviceClassificationName { get; set; }
    }
}
