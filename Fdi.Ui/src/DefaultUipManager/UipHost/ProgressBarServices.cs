namespace Fdi.Ui.DefaultUipManager.UipHost
{
    using System;
    using Fdi.Frame;
    using Fdi.Frame.Ui;
    using Fdi.Ui.Web.Backend;
    using Action = System.Action;

    /// <summary>
    /// The progress bar services
    /// </summary>
    public class ProgressBarServices : IProgressBarService, IProgressUi, IDisposable
    {
        /// <summary>
        /// The UIP host window
        /// </summary>
        private Lazy<IUipHostWindow> _uipHostWindow;

        /// <summary>
        /// The _progress UI
        /// </summary>
        private IProgressUi _progressUi;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressBarServices"/> class.
        /// </summary>
        /// <param name="uipHostWindow">The uip host window.</param>
        public ProgressBarServices(Lazy<IUipHostWindow> uipHostWindow)
        {
            // The host window is lazy, so building this service does not create the window.
            this._uipHostWindow = uipHostWindow;
        }

        /// <summary>
        /// Shows the progress method for progress ui.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="cancelCallback">The cancel callback.</param>
        public void ShowProgress(string message, CancelEventHandler cancelCallback)
        {
            // Reading Value here creates the host window on first use.
            var uipHost = this._uipHostWindow.Value;
            uipHost.InvokeAction(() =>
            {
                // _progressUi is assigned only inside the invoked action. Update and End do
                // nothing until it is set.
                this._progressUi = uipHost.ShowProgress(message, cancelCallback);
            });
         }

        /// <summary>
        /// Updates the progress method for progress ui.
        /// </summary>
        /// <param name="progressInfo">The progress info.</param>
        public void UpdateProgress(ProgressInfo progressInfo)
        {
            // Updates arriving before ShowProgress, or after EndProgress, are ignored.
            if (this._progressUi != null)
            {
                // PostAction queues the update without waiting, so callers are not blocked by the
                // UI thread.
                var progressUi = this._progressUi;
                this._uipHostWindow.Value.PostAction(() =>
                {
                    if (this._progressUi == progressUi)
                    {
                        progressUi.UpdateProgress(progressInfo);
                    }
                });
            }
        }

        /// <summary>
        /// Ends the progress method for progress ui.
        /// </summary>
        /// <param name="progressInfo">The progress info.</param>
        public void EndProgress(ProgressInfo progressInfo)
        {
            if (this._progressUi != null)
            {
                // Ending and disposing run through InvokeAction on the window, so the progress UI
                // is released before the field is cleared.
                this._uipHostWindow.Value.InvokeAction(() =>
                {
                    this._progressUi.EndProgress(progressInfo);
                    ((IDisposable)this._progressUi).Dispose();
                    this._progressUi = null;
                });
            }

            // Clearing the field makes a repeated EndProgress, or a later Dispose, skip the
            // already disposed progress UI.
            this._progressUi = null;
        }
        
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Finalization is suppressed because the managed progress UI is released here.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }        

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only a progress UI that is still open is disposed.
                if (this._progressUi != null)
                {
                    ((IDisposable)this._progressUi).Dispose();
                }
            }
        }
    }
}
