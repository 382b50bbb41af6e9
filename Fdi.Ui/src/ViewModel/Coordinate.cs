namespace Fdi.Ui.ViewModel
{
    /// <summary>
    /// Defines a coordinate axis.
    /// </summary>
    public enum Coordinate
    {
        /// <summary>
        /// No coordinate.
        /// </summary>
        None,

        /// <summary>
        /// The X coordinate.
        /// </summary>
        X,

        /// <summary>
        /// The Y coordinate.
        /// </summary>
        Y
    }
}
