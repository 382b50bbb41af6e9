namespace ZenbeFen.idtm.Database
{
    /// <summary>
    /// Represents rows in the "CommunicationInterface" table.
    /// </summary>
    internal sealed class DbCommunicationInterface
    {
        /// <summary>
        /// idDeviceType links the interface to its DeviceType row, and one device type may have
        /// several interfaces.
        /// </summary>
        public int idDeviceType { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }
    }
}
