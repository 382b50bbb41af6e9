using Fdi.Frame;
using System;
using System.Globalization;

namespace Fdi.Dtm.Ui
{
    /// <summary>
    /// Represents a DTM user interface function.
    /// </summary>
    [System.CLSCompliant(false)]
    public interface IDtmUiFunction
    {
        /// <summary>
        /// Gets or sets the host-specific label for the DTM's standard GUI functionality.
        /// </summary>
        /// <value>
        /// The host-specific label for the DTM's standard GUI functionality.
        /// </value>
        string SystemGuiLabel { get; set; }

        /// <summary>
        /// Gets or sets the level of the last event that was raised.
        /// </summary>
        /// <value>
        /// The level of the last event that was raised.
        /// </value>
        /// <remarks>
        /// This property gets or sets the last event that was raised without any previous event being raised.
        /// If more than one event is raised at the same time, then it gets the last one.
        /// </remarks>
        TraceEventTypes TraceLevel { get; set; }

        /// <summary>
        /// Gets an object that provides functionality typically associated with a
        /// Standard Tool Bar.
        /// </summary>
        /// <value>
        /// An object that provides functionality typically associated with a
        /// Standard Tool Bar.
        /// </value>
        IStandardActions StandardActions { get; }

        /// <summary>
        /// Gets an object that allows an application to provide its own menu behavior at place of the standard menu behavior.
        /// </summary>
        /// <value>
        /// An object that allows an application to provide its own menu behavior at place of the standard menu behavior.
        /// </value>
        IApplicationSpecificActions CustomActions { get; }

        /// <summary>
        /// Initializes the UI function.
        /// </summary>
        /// <param name="deviceAccess">The instance of a class that provides access to a DTM.</param>
        /// <param name="frame">The instance of a class that provides access to the services of the Frame.</param>
        /// <param name="closeMeRequestCallback">The delegate that must be invoked when the user interface must be terminated.</param>
        /// <param name="context">The instance of a class that can keep application-specific data associated with a specific user interface function.</param>
        /// <param name="currentCountry">The country on which the application is currently running.</param>
        /// <param name="currentCulture">The culture used by the application host.</param>
        void Init(Fdi.DeviceAccess.IDeviceAccess deviceAccess, IFrame frame,
            CloseMeRequestHandler closeMeRequestCallback, Context context,
            RegionInfo currentCountry, CultureInfo currentCulture);

	    /// <summary>
        /// Request close a function object
        /// </summary>
        /// <param name="progress">this progress method should be used by DTMs to report<br />
        ///  progress to the Frameapplication</param>
        /// <param name="callback">Method to be called when Close is done</param>
        /// <param name="asyncState">User-defined state passed to the callback</param>
        System.IAsyncResult BeginClose(ProgressCallback progress, System.AsyncCallback callback, object asyncState);

        /// <summary>
        /// Request Close
        /// </summary>
        /// <param name="asyncResult">The result returned by BeginClose</param>
        void EndClose(System.IAsyncResult asyncResult);
    }

    /// <summary>
    /// Represents the method that will be called when a progress information must be reported.
    /// </summary>
    /// <param name="progressInfo">An instance of a <see cref="ProgressInfo"/> class that represents the progress information.</param>
    public delegate void ProgressCallback(ProgressInfo progressInfo);
}
