using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;

using Fdi.Frame;
using Fdi.Dtm.Ui;
using Fdi.Ui.Common;
using Fdi.Ui.View;
using Fdi.Ui.ViewModel;


using WFIwin32Window = System.Windows.Forms.IWin32Window;

namespace Fdi.Ui
{
    /// <summary>
    /// Interface to support a UIP manager that can create an UIP host as a window.
    /// </summary>
    public interface IUipManager
    {
        /// <summary>
        /// Asynchronously create an UIP, and return without waiting for the creation to complete.
        /// </summary>
        /// <param name="functionId">
        /// Identifier of a DTM UI to be displayed.
        /// </param>
        /// <param name="label">
        /// Label of the DTM UI to be displayed.    
        /// </param>
        /// <param name="context">
        /// Context exchanged between DTM and UIP (when executed).
        /// </param>
        /// <param name="traceLevel">
        /// Trace level traced by UIP (and vendor DTM).
        /// </param>
        /// <param name="currentCountry">
        /// Country info specified by UIP host.
        /// </param>
        /// <param name="currentCulture">
        /// Culture info specified by UIP host.
        /// </param>
        /// <param name="asyncCallback"></param>
        /// <param name="asyncState"></param>
        /// <returns></returns>
        IAsyncResult BeginOpenDtmUi( Guid functionId, string label, string help, Context context, TraceEventTypes traceLevel,
            RegionInfo currentCountry, CultureInfo currentCulture, AsyncCallback asyncCallback, object asyncState );
        /// <summary>
        /// Completes BeginOpenDtmUi and returns the info of the created UIP.
        /// </summary>
        IUipInfo EndOpenDtmUi( IAsyncResult asyncResult );

        /// <summary>
        /// Same parameters as BeginOpenDtmUi, but opens the UI modally; the End call returns no
        /// IUipInfo.
        /// </summary>
        IAsyncResult BeginOpenDtmUiModal( Guid functionId, string label, string help, Context context, TraceEventTypes traceLevel,
            RegionInfo currentCountry, CultureInfo currentCulture, AsyncCallback asyncCallback, object asyncState );
        /// <summary>
        /// Completes BeginOpenDtmUiModal.
        /// </summary>
        void EndOpenDtmUiModal( IAsyncResult asyncResult );

        /// <summary>
        /// Closes the UIP identified by invokeId; the invokeId comes from its IUipInfo.
        /// </summary>
        IAsyncResult BeginCloseDtmUi( InvokeId invokeId, AsyncCallback asyncCallback, object asyncState );
        /// <summary>
        /// Completes BeginCloseDtmUi.
        /// </summary>
        void EndCloseDtmUi( IAsyncResult asyncResult );


        /// <summary>
        /// Event raised when UIP host is created.
        /// </summary>
        event EventHandler<UipCreatedEventArgs> UipCreated;

        // UipProxy could crash due to various reasons in which communication with UIP is irrecoverable.
        // When this happens, UipProxy invokes this event handler. 
        event UnhandledExceptionEventHandler UnhandledException;
    }
}
