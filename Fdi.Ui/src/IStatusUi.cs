namespace Fdi.Ui
{
    /// <summary>
    /// Provides a user interface element to indicate the status of an operation
    /// </summary>
    public interface IStatusUi
    {
        /// <summary>
        /// Show status information on some UI element that user interface facility consider appropriate.
        /// </summary>
        void ShowStatus(string statusText);
    }
}
