using System;

namespace Fdi.Frame.Ui
{
    /// <summary>
    /// <p>Defines the callback to cancel the current operation that is being executed by Dtm.</p>
    /// </summary>
    public delegate void CancelEventHandler();

    /// <summary>
    /// <p>
    /// Holds required callback methods to update the progress of an in-progress operation. Also, provides 
    /// method to cancel the current executing operation.
    /// </p> 
    /// </summary>
    public interface IProgressUi : IDisposable
    {
        /// <summary>
        /// <p>Updates the percentage of how much progress has been made for the current executing operation.</p>
        /// <p>This method is called by Dtm during an operation to update the percentage of how much progress has been made.</p>
        /// </summary>
        /// <param name="progressInfo"><see cref="ProgressInfo"/> object containing progress information.</param>
        void UpdateProgress( ProgressInfo progressInfo );

        /// <summary>
        /// End progress associated with the executing operation.
        /// </summary>
        /// <param name="progressInfo"><see cref="ProgressInfo"/> object containing progress information.</param>
        void EndProgress(ProgressInfo progressInfo);
    }
}
