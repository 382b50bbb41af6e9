namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines the change state of an item.
    /// </summary>
    public enum ChangeState
    {
        /// <summary>
        /// The item has not been modified.
        /// </summary>
        NotModified,

        /// <summary>
        /// The item has been modified.
        /// </summary>
        Modified,

        /// <summary>
        /// The item is in a warning state.
        /// </summary>
        Warning,

        /// <summary>
        /// The item is in an error state.
        /// </summary>
        Error,
        /// <summary>
        /// Same as <see cref="NotModified"/>.
        /// </summary>
        None = NotModified,
        /// <summary>
        /// Same as <see cref="NotModified"/>.
        /// </summary>
        NotSpecified = NotModified,
    }
}
