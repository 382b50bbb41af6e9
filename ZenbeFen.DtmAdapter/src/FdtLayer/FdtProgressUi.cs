using Fdt;
using Fdt.Frame.Ui;
using System;

namespace ZenbeFen.DtmAdapter.FdtLayer
{
    /// <summary>
    /// Represents the progress callback instance.
    /// </summary>
    internal sealed class FdtProgressUi : IProgressUi
    {
        private readonly CancelEventHandler _CancelEventHandler;
        private readonly DtmAdapter.Managers.ProgressManager _ProgressManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="FdtProgressUi"/> class.
        /// </summary>
        /// <param name="progressManager">The progress manager.</param>
        /// <param name="cancelEventHandler">The cancel event handler.</param>
        public FdtProgressUi(Managers.ProgressManager progressManager, CancelEventHandler cancelEventHandler)
        {
            _ProgressManager = progressManager;
            _CancelEventHandler = cancelEventHandler;
        }

        /// <summary>
        /// Handles the Cancel Button of the UI.
        /// </summary> 
        public void CancelProgress()
        {
            // The cancel callback is optional. Without one, CancelProgress does nothing.
            _CancelEventHandler?.Invoke();
        }

        /// <summary> 
        /// Updates the displayed progress.
        /// </summary>
        /// <param name="progressInfo">The progress state.</param>
        void IProgressUi.UpdateProgress(ProgressInfo progressInfo)
        {
            _ProgressManager.UpdateProgress(progressInfo);
        }

        /// <summary>
        /// Dispose is empty, so disposing this object does not close the displayed progress.
        /// </summary>
        void IDisposable.Dispose()
        {
        }
    }
}
