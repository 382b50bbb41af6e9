namespace ZenbeFen.FdiDtm.CommunicationManagement
{
    /// <summary>
    /// Turns the online flag of a function or node into its connection state (Online, Offline), the form in
    /// which UIP entity names and audit-trail texts carry it.
    /// </summary>
    public static class ConnectionStateConverter
    {
        public static ConnectionState FromBool(this bool isOnline)
        {
            return isOnline ? ConnectionState.Online : ConnectionState.Offline;
        }
    }
}
