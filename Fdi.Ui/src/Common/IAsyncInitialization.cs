using System;

namespace Fdi.Ui.Common
{
    /// <summary>
    /// Initialization that completes asynchronously.
    /// </summary>
    internal interface IAsyncInitialization
    {
        /// <summary>
        /// Run initialization operations asynchronously.
        /// </summary>
        /// <param name="continuation">Delegate method called when initialization complete.</param>
        void Initialize( Action<Exception> continuation );
    }
}
