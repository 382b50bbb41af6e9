namespace ZenbeFen.FdiDtm.Common
{
    /// <summary>
    ///     Used by the core
    /// </summary>
    public static class CurrentPersistence
    {
        /// <summary>
        ///     The namespace used for persistence by iDTM and iDevice
        /// </summary>
        public const string Namespace = "http://schemas.zenbefen.de/2017/10/idtm-fdi/persistence";

        /// <summary>
        ///     The persistence version that is written out by the application
        /// </summary>
        public static readonly int Version = 3;
    }
}
