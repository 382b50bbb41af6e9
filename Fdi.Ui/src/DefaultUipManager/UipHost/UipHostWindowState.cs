namespace Fdi.Ui.DefaultUipManager.UipHost
{
    /// <summary>
    /// The UIP host window state.
    /// </summary>
    public enum UipHostWindowState
    {
        /// <summary>
        /// The state has not yet been set.
        /// </summary>
        None,

        /// <summary>
        /// The UIP host window has been created.
        /// </summary>
        UipHostWindowCreated,

        /// <summary>
        /// The UIP code has finished its initialization and the UIP is initialized.  The main loop
        /// is running.
        /// </summary>
        UipInitialized,

        /// <summary>
        /// The UIP is shutting down the main loop.
        /// </summary>
        UipClosing,

        /// <summary>
        /// The UIP has been shut down and the main UI thread has finished.
        /// </summary>
        UipClosed
    }
}
