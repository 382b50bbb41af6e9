namespace ZenbeFen.DtmManager.View.Events
{
    /// <summary>
    /// Packages is the default value for an unset display mode.
    /// </summary>
    public enum DisplayContentType
    {
        Packages,
        Licenses,

        /// <summary>
        /// Another name of Packages (the device types' list), which the toolbars use.
        /// </summary>
        Devices = Packages,
    }
}
