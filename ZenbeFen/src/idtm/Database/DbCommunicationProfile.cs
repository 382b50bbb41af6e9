namespace ZenbeFen.idtm.Database
{
    /// <summary>
    /// Represents rows in the "CommunicationProfile" table.
    /// </summary>
    internal sealed class DbCommunicationProfile
    {
        /// <summary>
        /// Key of the profile; idProtocol ties it to a protocol row.
        /// </summary>
        public int idCommunicationProfile { get; set; }

        public int idProtocol { get; set; }

        public string CommunicationProfileName { get; set; }
    }
}
