using Fdi.Frame;
using Fdi.Frame.DefaultApplication;
using System;

namespace Fdi.Ui
{
    /// <summary>
    /// Provides methods to create windows for a device to present a device HMI.
    /// </summary>
    public interface IDefaultUipManagerClientSite
	{

        /// <summary>
        /// Initiates an asynchronous call to recover the local URL of the UIP that corresponds to
        /// a given function and context information.
        /// </summary>
        /// <param name="functionId">Function ID to recover the corresponding UIP Package URL.</param>
        /// <param name="label">Label of the invoker, used for construction the context information.</param>
        /// <param name="help">Help of the invoker, used for construction the context information.</param>
        /// <param name="asyncCallback">Async callback</param>
        /// <param name="asyncState">Status of the async operation</param>
        /// <returns>An asynchronous request</returns>
        IAsyncResult BeginGetUipStartupInfo(Guid functionId, string label, string help, AsyncCallback asyncCallback, object asyncState);

        /// <summary>
        /// Completes the asynchronous call to recover the local URL of the UIP that corresponds to
        /// a given function and context information.
        /// </summary>
        /// <param name="asyncResult">The object with the result of the get operation.</param>
        /// <returns>
        /// When started successfully, will return a string containing the non file URL.
        /// If not, will return <see langword="null"/>.
        /// </returns>
        UipStartupInfo EndGetUipStartupInfo(IAsyncResult asyncResult);

        /// <summary>
        /// Gets the OpenDefaultApplication service object for this device
        /// </summary>
        IOpenDefaultApplication OpenDefaultApplication { get; }

        /// <summary>
        /// Gets the AuditTrail service object for this device
        /// </summary>
        IAuditTrail AuditTrail { get; }

        /// <summary>
        /// Gets the Trace service object for this device
        /// </summary>
        ITrace Trace { get; }

        /// <summary>
        /// Gets the version of the client site, to check for interoperable versions
        /// </summary>
        Version Version { get; }
    }
}
